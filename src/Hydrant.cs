/*
 * Breaks a hydrant when a traffic car hits it hard enough: it becomes physical, sprays a water
 * effect with sound, and is later removed once off-screen.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class Hydrant : MonoBehaviour {

    public Rigidbody rigid;
    public float impulse = 10;
    public float destroyTime = 30;

    bool busted = false;
    Transform particles;
    PlaySoundResult sound;
    void OnCollisionEnter(Collision collision)
    {
        // The busted flag limits the break to the first qualifying hit.
        if (!busted && collision.collider.tag == "TrafficCar")
        {
            // With impulse 10, a hit of magnitude 12 breaks it and 8 does not.
            if (collision.impulse.magnitude > impulse)
            {
                busted = true;
                rigid.isKinematic = false;
                particles = dalreno.Singleton<ParticleManager>.Instance.SpawnFX("WaterFountain", transform.position, Quaternion.identity, transform.parent);
                particles.localRotation = Quaternion.Euler(new Vector3(-90, 0, 0));
                // The fountain is parented to the hydrant's parent, so it sits at that parent's
                // origin and stays put when the hydrant body falls.
                particles.localPosition = Vector3.zero;

                sound = MasterAudio.PlaySound3DFollowTransform("waterSpray", particles.transform, 1);

                StartCoroutine("DestroyRoutine");
            }
        }
    }

    IEnumerator DestroyRoutine()
    {
        yield return new WaitForSeconds(destroyTime);
        MeshRenderer mr = GetComponent<MeshRenderer>();
        // Removal waits for the mesh to leave every camera view, polling each second.
        while (mr.isVisible)
        {
            yield return new WaitForSeconds(1);
        }
        if (particles != null)
        {
            dalreno.Singleton<ParticleManager>.Instance.DespawnFX(particles);
        }
        if (sound != null)
        {
            sound.ActingVariation.Stop();
        }
        // Destroys the grandparent, so the hydrant must sit two levels below the object being
        // removed.
        Destroy(transform.parent.parent.gameObject);

    }
}
