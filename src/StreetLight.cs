/*
 * Registers with the LightingManager singleton for its lifetime and can be switched through
 * TurnOnLight. A hard enough hit from a traffic car breaks it: the intact model gives way to the
 * deformed one, the light goes off, an electricity effect and sound start, and DestroyRoutine
 * later removes the object. busted keeps the break from repeating and blocks TurnOnLight
 * afterwards.
 */
using UnityEngine;
using System.Collections;

public class StreetLight : MonoBehaviour {
    public float impulse = 10;
    public float destroyTime = 30;
    public CapsuleCollider mainCollider;
    public MeshRenderer mainRenderer;
    public GameObject deformedVersion;
    public GameObject lightObject;
    public bool lightsOn = false;
    bool busted = false;
    Transform particles;

    void Awake() {

        dalreno.Singleton<LightingManager>.Instance.AddLight(this);
    }

    void OnDestroy() {

        dalreno.Singleton<LightingManager>.Instance.RemoveLight(this);
    }

    void OnCollisionEnter(Collision collision) {
        
        if (!busted) {

            if (collision.collider.tag == "TrafficCar") {

                if (collision.impulse.magnitude > impulse) {

                    // Breaking only happens above quality level 0; at level 0, hits leave the
                    // light intact.
                    if (dalreno.Singleton<QualityManager>.Instance.CurrentQuality.qualityLevel > 0) {

                        mainCollider.enabled = false;
                        mainRenderer.enabled = false;
                        busted = true;
                        deformedVersion.SetActive(true);
                        StopAllCoroutines();
                        lightObject.SetActive(false);
                        particles = dalreno.Singleton<ParticleManager>.Instance.SpawnFX("Electricity", transform.position, Quaternion.identity, transform, 0.5f);

                        if (particles != null) {

                            // Places the effect at a fixed local offset, tilted 90 degrees about
                            // x.
                            particles.localRotation = Quaternion.Euler(new Vector3(-90, 0,0));
                            particles.localPosition = new Vector3(0, 0.5f, 1.42f);
                        }

                        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("electricity", transform);
                        StartCoroutine("DestroyRoutine");
                    }
                }
            }
        }
    }

    public void TurnOnLight(bool turnOn) {

        if (busted)
            return;

        lightsOn = turnOn;
        lightObject.SetActive(turnOn);
    }

    /// <summary>
    /// After destroyTime, checks once a second and destroys the light only when none of its child
    /// MeshRenderers is seen by any camera, so it never vanishes in view.
    /// </summary>
    IEnumerator DestroyRoutine() {

        yield return new WaitForSeconds(destroyTime);

        MeshRenderer[] mr = GetComponentsInChildren<MeshRenderer>();
        bool visible = true;

        while (visible) {

            yield return new WaitForSeconds(1);

            for (int i = 0; i < mr.Length; i++) {

                if (mr[i].isVisible) {

                    visible = true;
                    break;
                }

                visible = false;
            }
        }

        Destroy(transform.gameObject);
    }
}
