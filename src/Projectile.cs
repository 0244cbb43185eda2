/*
 * A physics projectile that explodes once when it strikes something hard enough: the collision
 * starts a coroutine that plays the sound and effect, damages and pushes everything in range, then
 * hides the mesh and leaves the object in place for a while before removal. The m_Exploded flag is
 * checked both on collision and in the routine, so later hits do nothing.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class Projectile : MonoBehaviour 
{
    public float health = 25;
    public float explosionRadius = 15;
    public float explosionDamage = 15;
    public float explosionForce = 10000;

    public float detonationImpactVelocity;

    public MeshRenderer m_Renderer;
    public GameObject explosionFX;

    bool m_Exploded;

    void OnCollisionEnter(Collision col)
    {
        if (!m_Exploded && col.contacts.Length>0)
        {
            // Only the part of the relative velocity along the first contact normal counts, e.g.
            // 10 units per second striking at 60 degrees from the normal gives 5, so glancing hits
            // detonate less readily.
            float impactVelocity = Vector3.Project(col.relativeVelocity, col.contacts[0].normal).magnitude;
            if (impactVelocity > detonationImpactVelocity)
            {
                StartCoroutine("ExplodeRoutine");
            }
        }
    }

    IEnumerator ExplodeRoutine()
    {
        if(!m_Exploded)
        {
            m_Exploded = true;

            //explode
            MasterAudio.PlaySound3DAtTransformAndForget("explosion", transform);
            Destroy(Instantiate(explosionFX, transform.position, Quaternion.identity), 10);
            CauseDamage();

            m_Renderer.enabled = false;
            // Emission is cut rather than the particles destroyed, so trails already in the air
            // can finish before the object is removed after 15 seconds.
            ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem particle in particles)
            {
                particle.emissionRate = 0;
            }

            Destroy(gameObject, 15);
            yield return null;
        }
    }

    void CauseDamage()
    {
        Collider[] cols = Physics.OverlapSphere(transform.position, explosionRadius, Manager.Instance.targetLayers);

        foreach (Collider col in cols)
        {
            // Each collider gets its own message, so an object with several colliders in range
            // receives several hits; distance is measured to the collider's transform, not its
            // surface.
            col.gameObject.SendMessageUpwards("OnExplosion", GetDamage(explosionDamage, col.transform), SendMessageOptions.DontRequireReceiver);
            if (col.attachedRigidbody != null)
                col.attachedRigidbody.AddExplosionForce(explosionForce, transform.position, explosionRadius * 1.5f);
        }
    }

    float GetDamage(float maxDamage, Transform targetTrans)
    {
        float dist = Vector3.Distance(transform.position, targetTrans.position);
        // Damage falls linearly to zero at the radius, e.g. radius 15 at distance 5 gives two
        // thirds of the maximum, and stays zero beyond it.
        float portion = 1f - (dist / explosionRadius);
        return Mathf.Max(0f, maxDamage*portion);
    }
}
