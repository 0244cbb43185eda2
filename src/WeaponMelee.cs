/*
 * Swing weapon: while attack is held, Update turns the player toward the combat target, sets the
 * layer weight and starts AttackRoutine, which fires a random animTriggers entry at hitsPerSecond.
 * The collider starts disabled and EnableCollider switches it. Hit deals damage only while
 * AttackRoutine runs and disables the collider after the first valid contact, so each enabled
 * window lands at most once.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class WeaponMelee : Weapon
{
	#region Custom properties for weapon type
	[Header("Melee Properties")]
	public string[] animTriggers;
	public Collider collider;
	public string hitFX;

	[Header("Hand Positioning")]
	public Vector3 rightHandPosition;
	public Vector3 weaponRotation;
	public Transform aimIKTransform;
	
	private bool attacking;
	private bool hit;
	
	public float fightSpeed = 1f;
	public float hitsPerSecond = 2f;
	private float fightWeight = 0.9f;
	
	private PlaySoundResult sound;
	private bool attackRunning;
	#endregion

	public override void Setup(NPC npc)
	{
		base.Setup(npc);
		npc.EnableMelee(false);

		// IgnoreCollision is called with the collider briefly enabled, so the blade never
		// registers the wielder's own body. It is then left disabled until EnableCollider turns it
		// on.
		collider.enabled = true;
		Physics.IgnoreCollision(npc.bodyCollider, collider);
		collider.enabled = false;

		npc.anim.SetFloat("FightSpeed", fightSpeed);

		this.transform.localPosition = rightHandPosition;
		this.transform.localRotation = Quaternion.Euler(weaponRotation);

		if (npc.ik != null)
		{
			npc.ik.solvers.aim.IKPositionWeight = 0f;
			npc.ik.solvers.lookAt.IKPositionWeight = 0f;
		}
	}

	void Update () 
	{
		if (this.npc == null || !isActive)
			return;

		if(attack && !npc.IsDown)
		{
			AutoAimPlayer();
			if(!attacking)
			{
				
				LeanTween.cancel(this.gameObject);
				SetLayerWeight(fightWeight);
				Attack();
			}
		}
		else
		{
			// if we're not finished with the previous attack animation, we need
			// to cancel it.
			if(attacking)
			{
				attacking = false;



				// The fade to 0 starts after a 1 s delay and runs for 0.5 s.
				LeanTween.value(this.gameObject, SetLayerWeight, npc.anim.GetLayerWeight(animLayer), 0f, 0.5f).setDelay(1f);
			}
		}
	}

	void AutoAimPlayer()
	{
		if (npc.isPlayer && npc.combat != null && npc.combat.target != null)
		{
			Vector3 targetPos = npc.combat.target.position;
			targetPos.y = npc.transform.position.y;
			npc.transform.LookAt(targetPos);
		}
	}

	void Attack()
	{
		if(!attacking && npc.anim.GetLayerWeight(animLayer) > fightWeight - 0.1f)
		{
			StopCoroutine("AttackRoutine");
			attacking = true;
			StartCoroutine("AttackRoutine");
		}
	}

	IEnumerator AttackRoutine()

	{
		attackRunning = true;

		while(attack == true)
		{
			// if we're already in the attack animation, we give it some time to finish
			while(npc.anim.GetCurrentAnimatorStateInfo(animLayer).IsTag("Attack"))
			{
				yield return new WaitForSeconds(0.01f);
			}

			this.AttackAction();

			yield return new WaitForSeconds(1f/hitsPerSecond);

		}

		attackRunning = false;
		// The loop ends on its own once attack is false; Update does not stop it, so the collider
		// is switched off here.
		collider.enabled = false;
	}

	void AttackAction()
	{
		if (this.sound != null)
			this.sound.ActingVariation.Stop();

		if(this.npc.isPlayer)
			this.sound = MasterAudio.PlaySound3DAtTransform("meleeAttack", this.transform);

		npc.anim.SetTrigger(animTriggers[Random.Range(0, animTriggers.Length)]);
	}


	public override void EnableCollider(bool isEnable)
	{
		collider.enabled = isEnable;
	}

	public override void OnCollisionEnter(Collision collision)
	{
		Hit(collision);
	}

	void OnTriggerEnter(Collider other)
	{
	}

	void Hit(Collision col)
	{
		if(attackRunning == false)
			return;

		GameObject other = col.gameObject;

        if(other.tag == "TrafficCar")
        {
            CarDamage carDamage = other.transform.GetComponent(typeof(CarDamage)) as CarDamage;
            if(carDamage != null)
            {
                EnableCollider(false);
                MasterAudio.PlaySound3DAtTransformAndForget(this.hitFX, this.transform);
                // Cars take half of maxDamage and get no gang check.
                carDamage.OnShot(npc, maxDamage * 0.5f);
            }
        }
        else
        {

        NPC target = other.GetComponent 

                (typeof(NPC)) as NPC;

		// single hit per try
		if(target != null && target != npc && target.settings.ownGangName != npc.settings.ownGangName)
		{
				{
					EnableCollider(false);
					
					
					MasterAudio.PlaySound3DAtTransformAndForget(this.hitFX, this.transform);
					
					target.GotHit(npc, gameObject.transform.position, maxDamage);
	
					// Blood is placed at the first contact point, facing along its normal.
					ParticleManager.Instance.SpawnFX("bloodSpatterHit", col.contacts[0].point, Quaternion.FromToRotation(Vector3.forward, col.contacts[0].normal), null, 2f);
				}

		}
        }
	}
}
