using UnityEngine;
using System.Collections;

public class Combat : MonoBehaviour 
{
    [HideInInspector]
    public NPC npc;

    public LayerMask targetLayers;

    public LayerMask ignoreLayers;

    public bool attack;

    public VisualTargetSystem aimAt;

    public Transform target;
    public NPC targetNPC;

    private bool switchingWeapons;
    private WeaponInventory inventory;
    private Transform thisTrans;
    private Transform camTrans;

    public void SetWeapon(Weapon weapon)
    {
        npc.weapon = weapon;
    }

	void Awake () 
    {
        // Blocks Update from acting until Start has equipped the first weapon.
        switchingWeapons = true;
        npc = GetComponent<NPC>();
        thisTrans = transform;
        // Needs a camera tagged MainCamera when this awakes.
        camTrans = Camera.main.transform;
	}

    void Start()
    {
        //GetWeapon
        inventory = WeaponInventory.Instance;

        if (npc != null &&
           inventory != null)
        {
            SetWeapon(inventory.GetNextWeapon(npc));
        }
        switchingWeapons = false;
    }

    void Update()
    {
        // Skips all attack logic while a switch is in progress or no weapon is held.
        if (!switchingWeapons && npc.weapon != null)
		{	
            if (attack)
            {   
                //Get Target
                Target();

                //AimAtTarget
                npc.weapon.StartAttack();
            }
            else
            {
                // Not attacking clears the aim target and the attack flag every frame.
                aimAt.Follow(transform, null, npc.weapon, false);
                target = null;
                npc.weapon.EndAttack();
            }
        }
    }

    public void SwitchWeapon()
    {
        switchingWeapons = true;
        Weapon nextWeapon = inventory.GetNextWeapon(npc);
        
        //same weapon
        if (nextWeapon == npc.weapon)
        {   
            switchingWeapons = false;
            return;
        }

        //hide weapon
        npc.weapon.Remove();

        //get new weapon
        SetWeapon(nextWeapon);

        //force setup.
        npc.weapon.Setup(npc);

        switchingWeapons = false;
    }

    /// <summary>
    /// Fades the current weapon's animation layer out before removing it.
    /// </summary>
    IEnumerator SwitchWeaponRoutine()
    {
        switchingWeapons = true;
        Weapon nextWeapon = inventory.GetNextWeapon(npc);

        //same weapon
        if (nextWeapon == npc.weapon)
        {
            switchingWeapons = false;
            yield break;
        }

        //hide weapon
        while (npc.weapon.LayerWeight > 0)
        {
            npc.weapon.LayerWeight -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        npc.weapon.Remove();

        //get new weapon
        SetWeapon(nextWeapon);

        switchingWeapons = false;
    }

    void Target()
    {
        //first set target if null
        if(target == null)
        {
            target = GetTarget(npc.weapon.maxRange);
        }
        else if (!IsTargetValid(target))
        {
            target = GetTarget(npc.weapon.maxRange);
        }

        //this should only run when targets change
        if (target != aimAt.target || !aimAt.uiTransform.gameObject.activeInHierarchy)
        {
            aimAt.Follow(thisTrans, target, npc.weapon, true);
            npc.ik.solvers.aim.target = aimAt.targetTransform;
            npc.ik.solvers.lookAt.target = aimAt.targetTransform;
        }
    }
    
    public void SpookPedestrians()
    {
        //get all local objects.
        Collider[] cols = null;
         // Uses optimalRange, not maxRange, as the radius.
         cols = Physics.OverlapSphere(thisTrans.position, npc.weapon.optimalRange, targetLayers);

        //make pedestrians scared.
        for (int i = 0; i < cols.Length; i++)
        {
            NPCCustomer c = cols[i].GetComponent<NPCCustomer>();
            if(c != null)
            {
                c.Frighten(npc);
            }
        }
    }

    /// <summary>
    /// Chooses the visible target nearest to the view direction, within 120 degrees; NPC hits must
    /// be alive and of another gang.
    /// </summary>
    Transform GetTarget(float radius)
    {
        Transform t = null;
        targetNPC = null;
        float min = 99999;
        float angleMin = 99999;

        //get all local objects.
        Collider[] cols = null;

         cols = Physics.OverlapSphere(thisTrans.position, radius, targetLayers);

        //check each object for distance and angle.
        for(int i=0; i<cols.Length; i++)
        {
            //check angle
            Vector3 dir = cols[i].transform.position - thisTrans.position;
            float angle = 0;

            //if with firing then get angle relative to mobile camera view.
            if (npc.weapon.melee)
            {
                angle = Vector3.Angle(thisTrans.forward, dir);
            }
            else
            {
                angle = Vector3.Angle(camTrans.forward, dir);
            }

            if(angle < 120f)
            {
                float sqrDist = UT.SqrDistance(thisTrans.position, cols[i].transform.position);

                // A candidate replaces the best if its angle is smaller or if its squared distance
                // is more than 100 smaller.
                if(angle < angleMin ||
                    sqrDist + 100 < min)
                {
                    //linecast to make sure we actually see the target.
                    RaycastHit hit;
                    // Casts from one unit above both points so ground contact does not block line
                    // of sight.
                    if (!Physics.Linecast(thisTrans.position + Vector3.up, cols[i].transform.position + Vector3.up, out hit, ignoreLayers))
                    {
                        NPC n = cols[i].GetComponent<NPC>();
                        if (n != null)
                        {
                            //check if we are targetting an enemy
                            if ( !n.IsDead && n.settings.ownGangName != npc.settings.ownGangName)
                            {
                                targetNPC = n;
                                t = cols[i].transform;
                                angleMin = angle;
                                min = sqrDist;
                            }
                        }
                        else
                        {
                            //found target.
                            t = cols[i].transform;
                            angleMin = angle;
                            min = sqrDist;
                        }
                    }
                }
            }
        }

        return t;
    }

    bool IsTargetValid(Transform target)
    {
        Vector3 dir = target.position - thisTrans.position;
        float angle = Vector3.Angle(camTrans.forward, dir);
        float sqrDist = UT.SqrDistance(thisTrans.position, target.position);

        // Ranged targets need to be within 120 degrees of the camera; any target closer than 5
        // (a squared distance under 25) passes.
        if ((angle < 120f && !npc.weapon.melee) || sqrDist < 25f)
        {
            // Compares the squared distance with the square of maxRange, e.g. maxRange 20 allows
            // squared distances under 400.
            if(sqrDist < UT.Sqr(npc.weapon.maxRange))
            {
                return true;
            }
        }

        return false;
    }
}
