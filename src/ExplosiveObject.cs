/*
 * Turns a physics object into an explosive that goes off after a hard enough impact or once the
 * damage it has taken reaches its health. Both triggers start the same coroutine, which runs only
 * once. That coroutine can add a fire delay, then plays effects, pushes itself, damages and pushes
 * every collider on the target layers within the radius, and tints its materials burnt. Damage is
 * handed out through OnExplosion, so nearby explosives can set each other off in a chain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DMM;
using dalreno;

public class ExplosiveObject : MonoBehaviour
{
    public bool fireBeforeExplosion;
    public string sendMessage;
    public float detonationImpactVelocity = 10f;
    public float health = 25f;
    public float explosionRadius = 15f;

    public float explosionDamage = 15f;
    public float explosionForce = 10000f;
    public float explosionTimer = 3f;
    public GameObject explosionFX;
    public GameObject fireFX;

    private bool m_Exploded;
    private float m_Damage;
    private MeshRenderer mRenderer;
    private Rigidbody mRigid;
    private DMMapIcon icon;
    private Target target;
    private bool explodeOnCollision;

    void Start()
    {
        mRenderer = GetComponent<MeshRenderer>();
        mRigid = GetComponent<Rigidbody>();
        icon = GetComponent<DMMapIcon>();
        target = GetComponent<Target>();
    }

    void OnCollisionEnter(Collision col)
    {
        if (enabled && col.contacts.Length > 0)
        {
            // Only the part of the speed along the first contact's normal counts, so a fast
            // glancing slide can stay under the threshold.
            float impactVelocity = Vector3.Project(col.relativeVelocity, col.contacts[0].normal).magnitude;
            if (impactVelocity > detonationImpactVelocity || m_Exploded)
            {
                // A collision trigger skips the burning delay. After the object has exploded,
                // every later contact also lands here, but the routine's guard turns the restart
                // into a no-op.
                explodeOnCollision = true;

                StartCoroutine("ExplodeRoutine");
            }
        }
    }

    private IEnumerator ExplodeRoutine()
    {
        if (!m_Exploded)
        {
            // This is set before any yield, so a second start while this run waits or tints does
            // nothing.
            m_Exploded = true;

            if (fireBeforeExplosion)
            {
                GameObject fire = Instantiate(fireFX, transform.position, transform.rotation);
                fire.transform.SetParent(transform);
                fire.transform.localRotation = Quaternion.Euler(new Vector3(270f, 0f, 0f));

                // The integer overload of Random.Range is used, so the fire lasts a whole number
                // of seconds from 60 to 119.
                Destroy(fire, Random.Range(60, 120));

                // Fly burning with fire before exploding
                if (!explodeOnCollision)
                {
                    yield return new WaitForSeconds(explosionTimer);
                }
            }

            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("explosion", transform, 1f);

            Destroy(Instantiate(explosionFX, transform.position, Quaternion.identity), 10);

            mRigid.AddExplosionForce(explosionForce, transform.position + transform.right * Random.Range(-0.5f, 0.5f),
                explosionRadius * 1.5f);

            CauseDamage();

            if (!string.IsNullOrEmpty(sendMessage))
            {
                SendMessage(sendMessage, transform, SendMessageOptions.DontRequireReceiver);
            }

            // Disable components
            if (target != null)
            {
                target.enabled = false;
            }
            if (icon != null)
            {
                icon.enabled = false;
            }

            // Burnt colors for materials
            float t = 0;

            // t grows by frame time, so the loop runs for about one second. Lerping from the
            // already shifted colour each frame moves it toward the burnt colour faster than a
            // straight line.
            while (t < 1)
            {
                t += Time.deltaTime;

                foreach (Material mat in mRenderer.materials)
                {
                    mat.color = Color.Lerp(mat.color, Manager.Instance.burntColor, t);
                }

                yield return new WaitForEndOfFrame();
            }
        }
    }

    private void CauseDamage()
    {
        Collider[] hitColliders = Physics.OverlapSphere(transform.position, explosionRadius, Manager.Instance.targetLayers);

        foreach (Collider col in hitColliders)
        {
            // Each collider gets its own message, so an object with several colliders in range is
            // hit more than once. The explosive's own collider may also be found, and that damage
            // only adds to m_Damage.
            col.gameObject.SendMessageUpwards("OnExplosion", GetDamage(explosionDamage, col.transform),
                SendMessageOptions.DontRequireReceiver);

            if (col.attachedRigidbody != null)
            {
                col.attachedRigidbody.AddExplosionForce(explosionForce, transform.position, explosionRadius * 1.5f);
            }
        }
    }

    private float GetDamage(float maxDamage, Transform targetTrans)
    {
        float distance = Vector3.Distance(transform.position, targetTrans.position);
        // Damage falls off linearly, e.g. radius 15, distance 6: portion 0.6, so 9 of 15 damage;
        // none for a collider that reaches into the sphere from a centre beyond the radius.
        float portion = 1 - (distance / explosionRadius);

        return Mathf.Max(0f, maxDamage * portion);
    }

    // Explosion
    public void OnExplosion(float damage)
    {
        OnDamage(damage);
    }

    public void OnDamage(float damage)
    {
        // The total is never reset, so hits add up: with health 25, hits of 10 and then 15 set off
        // the explosion on the second.
        m_Damage += damage;

        if (m_Damage >= health)
        {
            StartCoroutine("ExplodeRoutine");
        }
    }
}
