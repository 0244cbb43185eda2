/*
 * Runs a pooled police cruiser. On spawn it registers with PoliceManager and starts DetectRoutine,
 * which checks every 0.25 to 0.5 s for a visible player who is attacking or wanted, near and
 * ahead. ChaseRoutine can be started by that check, a fast hit from the player's car, OnUse, or
 * the player shooting at it. It turns on the siren, the flare and ChaseAI, waits until the player
 * is close and slow or on foot, then stops the car and spawns an officer beside it. Every starter
 * checks the chase flag first; OnDespawned and DestroyMessage undo the flare and ChaseAI.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;
using DarkTonic.MasterAudio;
using dalreno;

public class CruiserAI : MonoBehaviour {
    bool chase = false;
    AwesomeController controller;
    AwesomeDespawner despawner;
    ChaseAI chaseAI;
    Transform thisTransform;
    SpawnPool pool;
    Transform flare;
    bool jumpOut = false;

    void Awake() {
        thisTransform = transform;
        controller = GetComponent<AwesomeController>();
        chaseAI = GetComponent<ChaseAI>();
        despawner = GetComponent<AwesomeDespawner>();
    }

	// Use this for initialization
	void Start () {
        
	}

    /// <summary>
    /// Returns the cruiser to the pool it came from, or destroys it if it was never pooled.
    /// </summary>
    public void ForceDespawn() {
        if (pool != null)
            pool.Despawn(transform);
        else Destroy(gameObject);
    }

    /// <summary>
    /// Ends any detection or chase. It hands the car back to the despawner and returns the flare to
    /// the lighting pool.
    /// </summary>
    public void DestroyMessage() {
        StopAllCoroutines();
        chaseAI.enabled = false;
        despawner.EnableDespawner(true);
        if (flare != null) {
            LightingManager.Instance.pool.Despawn(flare);
            flare = null;
        }
    }

    /// <summary>
    /// Resets the chase state so a pooled cruiser starts fresh on its next spawn.
    /// </summary>
    void OnDespawned() {
        chase = false;
        if (flare != null) {
            LightingManager.Instance.pool.Despawn(flare);
            flare = null;
        }
        if(chaseAI != null)chaseAI.enabled = false;
        jumpOut = false;
        PoliceManager.Instance.UnregisterCruiser(this);
    }

    /// <summary>
    /// The pool is kept so ForceDespawn can return the cruiser to it.
    /// </summary>
    void OnSpawned(SpawnPool pool) {
        this.pool = pool;
        PoliceManager.Instance.RegisterCruiser(this);
        StartCoroutine("DetectRoutine");
    }

    IEnumerator DetectRoutine() {
        // The player NPC is read once, when the routine starts.
        NPC npc = Manager.Instance.stoner.PlayerNPC;
        Transform playerTrans = npc.transform;
        while(!chase){
            if (!npc.settings.invisible) {
                if (npc.weapon.attack || PoliceManager.Instance.curWanted >= 1) {
                    // A squared distance of 600 is about 24.5 units.
                    if (UT.SqrDistance(playerTrans.position, thisTransform.position) < 600) {
                        Vector3 direction = playerTrans.position - thisTransform.position;
                        // The direction is not normalized, so the 0.4 threshold mostly asks that
                        // the player be ahead of the cruiser.
                        if (Vector3.Dot(direction, thisTransform.forward) > 0.4f && !chase) {
                            StartCoroutine("ChaseRoutine");
                        }
                    }
                }
            }
            // The loop ends once chase is set. ChaseRoutine also stops this routine by name.
            yield return new WaitForSeconds(Random.Range(0.25f, 0.5f));
        }
    }

	void OnCollisionEnter(Collision col) {
		if (col.collider.tag == "TrafficCar") {
            // The squared speed must exceed 9, which means faster than 3 units per second.
            if (col.collider.attachedRigidbody.velocity.sqrMagnitude > 9) {
           
                AwesomeController car = col.rigidbody.gameObject.GetComponent<AwesomeController>();
                if (car != null) {
                    if (car.driver != null && car.driver.isPlayer) {
                        if(!chase)StartCoroutine("ChaseRoutine");
                    }
                }
            }
		}
	}

    public void OnUse() {
        if (!chase) {
            // Setting jumpOut first skips the chase loop, so the officer gets out right away.
            jumpOut = true;
            StartCoroutine("ChaseRoutine");
        }
    }

    public void OnShotAt(NPC attacker) {
        if (!chase && attacker.isPlayer) {
            StartCoroutine("ChaseRoutine");
        }
    }

    IEnumerator ChaseRoutine() {
        chase = true;
        StopCoroutine("DetectRoutine");
        MasterAudio.PlaySound3DFollowTransformAndForget("siren", thisTransform, 1);
        // The flare only appears above quality level 0.
        if (flare == null && QualityManager.Instance.CurrentQuality.qualityLevel > 0) {
            flare = LightingManager.Instance.pool.Spawn("SirenFlare", thisTransform.position, thisTransform.rotation,
                thisTransform);
            if (flare != null) {
                flare.SetParent(thisTransform);
                flare.localPosition = new Vector3(0, 2.5f, 0);
            }
        }
        
        GanglandManager.Instance.GetGangInfo(GanglandManager.GangName.POLICE).IncreaseHatred(Manager.Instance.stoner.PlayerNPC);
        // The traffic AI is turned off so ChaseAI alone drives the car.
        controller.ai.enabled = false;
        Transform targetTrans = Manager.Instance.stoner.transform;
        Rigidbody targetRigid = targetTrans.GetComponent<Rigidbody>();
        InputR input = Manager.Instance.stoner.input;
        chaseAI.enabled = true;
        
        chaseAI.SetTarget(Manager.Instance.stoner.transform);
        // The despawner is off during the chase so the cruiser is not removed while chasing.
        despawner.EnableDespawner(false);
        while (!jumpOut) {
            float distSqr = UT.SqrDistance(thisTransform.position, targetTrans.position);
            // The officer gets out when the cruiser is within 5 units of a driving player whose
            // car's squared speed is under 4, or within 10 units of a player on foot.
            if((distSqr < 25 && input.mode == InputR.Mode.Driving && Mathf.Abs(Manager.Instance.stoner.carController.m_rigidbody.velocity.sqrMagnitude) < 4)
            || (distSqr < 100 && input.mode == InputR.Mode.Walking))
                jumpOut = true;

            // Beyond 200 units the despawner is turned back on, but the chase loop keeps running.
            if (distSqr > 40000) {
                despawner.EnableDespawner(true);
            }

            yield return new WaitForSeconds(0.25f);
        }
        despawner.EnableDespawner(true);
        chaseAI.SetTarget(thisTransform);
        chaseAI.enabled = false;
        
        controller.Stop();
        // outside of the car

        yield return new WaitForSeconds(0.5f);
        
        // The officer is placed 3 units to the side of the cruiser that faces the player.
        Vector3 position = transform.position - transform.right * 3;
        Vector3 direction = targetTrans.position - thisTransform.position;
        if (Vector3.Dot(direction, thisTransform.right) > 0) {
            position = transform.position + transform.right * 3;
        }

        var vehicleAggro = PoliceManager.Instance.wantedLevel[1];
        Transform polTransform = PoliceManager.Instance.pool.Spawn(vehicleAggro.police[Random.Range(0, vehicleAggro.police.Length)]);
        // If no officer spawns, the routine ends with the cruiser stopped and ChaseAI off.
        if (polTransform == null) yield break;
        NPCGangster police = polTransform.GetComponent<NPCGangster>();
        if (police) {
            police.Init(position);
            // rotate to face the player forward-wise
            Vector3 lookPos = targetTrans.position - polTransform.position;
            // Zeroing y keeps the officer upright while turning to face the player.
            lookPos.y = 0;
            polTransform.rotation = Quaternion.LookRotation(lookPos);
            polTransform.GetComponent<NPCSDN>().SwitchType(NPCSDN.Type.Despawn);
        }

        yield return new WaitForSeconds(0.1f);
        
        // Only above wanted level 2 does the officer attack the player.
        if (PoliceManager.Instance.curWanted > 2) {
            police.FollowLeader(NPCGangster.FollowType.Attack, Manager.Instance.stoner.gameObject);
        }
    }
}
