/*
 * Plays playSound at this object on collisions whose relative speed exceeds velocity, skipping any
 * hit while the last sound it started is still playing.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class SoundOnImpact : MonoBehaviour {
    public float velocity = 5.0f;
    public string playSound;

    PlaySoundResult sound;

    void OnCollisionEnter(Collision collision) {

        if (collision.relativeVelocity.magnitude > velocity) {

            if (sound == null || !sound.ActingVariation.IsPlaying)
                sound = MasterAudio.PlaySound3DAtTransform(playSound, transform);
        }
    }
}
