/*
 * Counts selfDestructTime down each frame and destroys its GameObject once it reaches zero.
 */
using UnityEngine;

public class SelfDestruct : MonoBehaviour {

    public float selfDestructTime = 1f;

    private void Update()
    {
        selfDestructTime -= Time.deltaTime;
        if(selfDestructTime <= 0){
            Destroy(gameObject);
            return;
        }
    }

}
