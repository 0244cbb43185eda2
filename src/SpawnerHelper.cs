/*
 * Keeps two trigger spheres centred on a followed target and turns their trigger events into
 * spawner messages sent to the colliding object. Init supplies the target and the manager passed
 * along with the start messages, and SetTriggerDistance sizes both spheres.
 */
using UnityEngine;

public class SpawnerHelper : MonoBehaviour {
    public SphereCollider enableTrigger;
    public SphereCollider disableTrigger;

    Transform follow;
    SpawnerManager manager;

    public void Init(SpawnerManager sm, Transform target) {

        follow = target;
        manager = sm;
    }

    public void SetTriggerDistance(float enableDist, float disableDist) {
        enableTrigger.radius = enableDist;
        disableTrigger.radius = disableDist;
    }

    void Update() {

        if (follow != null) {
            transform.position = follow.position;
        }
    }

    /// <summary>
    /// Entering Enable starts spawning and entering Disable stops it, and exits do the reverse. So
    /// with enableDist above disableDist, an object spawns only while it is in the ring between the
    /// two spheres. Other trigger names are ignored.
    /// </summary>
    public void TriggerEnter(string triggerName, Collider collider) {

        switch (triggerName) {
            case "Enable":
                collider.gameObject.SendMessage("StartSpawning", manager, SendMessageOptions.DontRequireReceiver);
            break;
            case "Disable":
                collider.gameObject.SendMessage("StopSpawning", SendMessageOptions.DontRequireReceiver);
            break;
        }
    }

    public void TriggerExit(string triggerName, Collider collider) {


        switch (triggerName) {
            case "Enable":
                collider.gameObject.SendMessage("StopSpawning", SendMessageOptions.DontRequireReceiver);
            break;
            case "Disable":
                collider.gameObject.SendMessage("StartSpawningDelayed", manager, SendMessageOptions.DontRequireReceiver);
            break;
        }
    }
}
