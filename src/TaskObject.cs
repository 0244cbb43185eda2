/*
 * Retires a game object, either after a delay or once the player leaves a given range. When an
 * AwesomeDespawner on the same object supplies a spawnPool, the object is despawned through that
 * pool; otherwise it is destroyed, or just deactivated when destroy is false.
 */
using UnityEngine;
using PathologicalGames;
using System.Collections;

public class TaskObject : MonoBehaviour {
    SpawnPool pool;
    bool iDestroy;

    void Awake() {

        AwesomeDespawner awesome = GetComponent<AwesomeDespawner>();

        if (awesome != null)
            pool = awesome.spawnPool;
    }

    public void DisableInSeconds(float seconds, bool destroy) {

        if (destroy) {

            if (pool == null)
                Destroy(gameObject, seconds);
            else
                pool.Despawn(transform);
        }
        else {

            Invoke("Deactivate", seconds);
        }
    }

    public void DisableOutOfRange(float distance, bool destroy) {

        iDestroy = destroy;
        StartCoroutine("CheckDistance", distance);
    }

    /// <summary>
    /// Checks the player's distance once a second; after acting, the component removes itself so
    /// nothing keeps polling.
    /// </summary>
    IEnumerator CheckDistance(float distance) {

        Transform player = Manager.Instance.stoner.transform;

        while (Vector3.Distance(player.position, transform.position) < distance) {

            yield return new WaitForSeconds(1);
        }

        if (iDestroy) {

            if (pool == null)
                Destroy(gameObject);
            else
                pool.Despawn(transform);
        }
        else {

            Deactivate();
        }

        Destroy(this);
    }

    void Deactivate() {

        gameObject.SetActive(false);
    }
}
