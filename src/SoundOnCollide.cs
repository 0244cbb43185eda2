/*
 * Plays playSound at this object when it hits something tagged collidesWithTag, or anything at all
 * when that tag is empty.
 */
using UnityEngine;

public class SoundOnCollide : MonoBehaviour {
    public string collidesWithTag;
    public string playSound;

    void OnCollisionEnter(Collision collision) {

        if (collision.gameObject.tag == collidesWithTag || string.IsNullOrEmpty(collidesWithTag)) {

            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget(playSound, transform);
        }
    }
}
