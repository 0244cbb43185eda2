/*
 * Shared base for NPC weapons: Setup attaches the weapon to the NPC's right hand, shows it and,
 * for the player, registers it with the weapon inventory; Remove clears the aim and look IK
 * weights and the weapon's animator layer, hides it and destroys it if it is temporary.
 * StartAttack and EndAttack raise and lower the attack flag, and LayerWeight reads and writes the
 * animator layer given by animLayer.
 */
using UnityEngine;

public abstract class Weapon : MonoBehaviour {

    [Header("Weapon Properties")]
    public WeaponType type;
    public enum WeaponType { Unarmed, Melee, Gun, Uzi, AK, Hired, Projectile }    
    public Sprite weaponIcon;    
    public bool melee;
    public int animLayer;
    public float optimalRange;    
    public float maxRange;
    public float maxDamage;
    public float targetSpeed;   
    public bool attack;
    public bool temporary;

    public int remainingBullets = 1;

    [HideInInspector]
    public NPC npc;

    [HideInInspector]
    public bool isActive;

    public virtual void Setup(NPC npc)
    {
        this.npc = npc;
        
        // Passing false keeps the weapon's local offset, so it sits in the hand's frame instead of
        // keeping its world position.
        transform.SetParent(npc.body.references.rightHand, false);

        gameObject.SetActive(true);
        isActive = true;

        if (npc.isPlayer)
        {
            WeaponInventory.Instance.SetActiveWeapon(this);
        }
    }

    public virtual void Remove()
    {
        isActive = false;

        StopAllCoroutines();

        if (npc.ik != null)
        {
            npc.ik.solvers.aim.IKPositionWeight = 0;
            npc.ik.solvers.lookAt.IKPositionWeight = 0;
        }

        SetLayerWeight(0);

        gameObject.SetActive(false);

        if(temporary)
        {
            Destroy(gameObject);
        }
    }

    public void SetLayerWeight(float weight)
    {
        npc.anim.SetLayerWeight(animLayer, weight);
    }

    public float LayerWeight
    {
        get
        {
            return npc.anim.GetLayerWeight(animLayer);
        }

        set
        {
            npc.anim.SetLayerWeight(animLayer, value);
        }
    }

    public void StartAttack()
    {
        attack = true;
    }

    public void EndAttack()
    {
        attack = false;
    }

    public virtual void OnCollisionEnter(Collision collision)
    {

    }

    public virtual void EnableCollider(bool isEnable)
    {

    }
}
