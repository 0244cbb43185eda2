/*
 * Drives an NPC's unarmed melee combat. Setup binds the NPC's hand and foot colliders to this
 * weapon, creating four when none exist. While the attack flag is set and the NPC is not down,
 * Update faces the target and starts AttackRoutine once the animator layer is weighted up. The
 * routine fires one attack trigger every 1/hitsPerSecond seconds, waiting out Attack-tagged
 * states. Collisions count only while the routine runs, and each swing registers at most one hit.
 * When attack clears, the layer weight fades out.
 */
using UnityEngine;
using System.Collections;

public class WeaponUnarmed : Weapon
{
	[Header("Fighting Properties")]
	public int fightLevel = 2;
	public float fightSpeed = 1f;
	/// <summary>
	/// The pause after each trigger is 1/hitsPerSecond, so the default of 2 gives 0.5 s.
	/// </summary>
	public float hitsPerSecond = 2f; // attacks in x second
	/// <summary>
	/// Layer weight applied when an attack starts; Attack needs the weight above fightWeight - 0.1,
	/// which is 0.6 here.
	/// </summary>
	private float fightWeight = 0.7f;

	public string hitFX;

    private bool attacking;
    /// <summary>
    /// Cleared at each swing and set by the first counted contact, so a swing registers at most one
    /// hit.
    /// </summary>
    private bool hit;
    private DarkTonic.MasterAudio.PlaySoundResult sound;
	/// <summary>
	/// Set when the routine starts while the NPC moves faster than 0.7, and used up by the next
	/// swing if fightLevel is above 2.
	/// </summary>
	private bool hook;
	private bool attackRunning;
	private DarkTonic.MasterAudio.PlaySoundResult soundResult;

	public override void  Setup (NPC npc)
	{
		base.Setup (npc);
		// Runs before the loop so that newly created colliders also get this weapon assigned.
		InitSetup ();
		foreach (UnarmedCollider col in npc.unarmedColliders) 
			col.SetWeapon (this);
		npc.anim.SetFloat ("FightSpeed", fightSpeed);
        if (npc.ik != null)
        {
            npc.ik.solvers.aim.IKPositionWeight = 0f;
            npc.ik.solvers.lookAt.IKPositionWeight = 0f;
        }
    }

    private void InitSetup()
	{
		if (npc.body != null)
		{
			if (npc.unarmedColliders.Length < 1 && npc.body.references.leftHand != null)
			{
				// Indices 0 and 1 are the hands and 2 and 3 are the feet, each with its own offset
				// and size.
				npc.unarmedColliders = new UnarmedCollider[4];
				// Position unarmed colliders
				npc.unarmedColliders[0] = npc.body.references.leftHand.gameObject.AddComponent<UnarmedCollider>().Setup(npc, new Vector3(0.2f, 0f, 0f), new Vector3(.8f, .3f, .3f), false);
				npc.unarmedColliders[1] = npc.body.references.rightHand.gameObject.AddComponent<UnarmedCollider>().Setup(npc, new Vector3(-0.2f, 0f, 0f), new Vector3(.8f, .3f, .3f), false);
				npc.unarmedColliders[2] = npc.body.references.leftFoot.gameObject.AddComponent<UnarmedCollider>().Setup(npc, new Vector3(0f, 0.05f, 0f), new Vector3(.2f, .2f, .2f), false);
				npc.unarmedColliders[3] = npc.body.references.rightFoot.gameObject.AddComponent<UnarmedCollider>().Setup(npc, new Vector3(0f, -0.05f, -0f), new Vector3(.2f, .2f, .2f), false);
			}
		}
	}

    private void Update()
    {
        if (npc == null || !isActive) return;
        if (attack && !npc.IsDown)
        {
            AutoAimPlayer();
            if (!attacking)
            {
                // Cancels any pending fade-out tween so that it does not pull the weight back down
                // after it is raised.
                LeanTween.cancel(gameObject);
                SetLayerWeight(fightWeight);
                // If the weight check in Attack fails, attacking stays false and Update retries on
                // the next frame.
                Attack();
            }
        }
        else if (attacking)
        {
            attacking = false;
            // Fades from the current weight to 0 over 0.5 s after a 1 s delay; a new attack
            // cancels this at the top of the branch.
            LeanTween.value(gameObject, SetLayerWeight, npc.anim.GetLayerWeight(animLayer), 0f, 0.5f).setDelay(1f);
        }
    }

	private void Attack()
	{
		if (npc.anim.GetLayerWeight (animLayer) > fightWeight - 0.1f)
		{
			// Stopping by name first keeps two routines from firing triggers in parallel.
			StopCoroutine("AttackRoutine");
            attacking = true;
			StartCoroutine ("AttackRoutine");
		}
	}

	// Face player
	private void AutoAimPlayer ()
	{
		if (npc.isPlayer && npc.combat != null && npc.combat.target != null)
		{
			Vector3 pos = npc.combat.target.position;
			pos.y = npc.transform.position.y;
			npc.transform.LookAt (pos);
		}
	}

	IEnumerator AttackRoutine ()
	{
		// A combat value above 11 raises fightLevel to 3, which adds Kick and enables the hook;
		// above 20 the animation also speeds up to 1.2. fightLevel is not lowered again here.
		if (npc.settings.combat > 11f)
		{
			fightLevel = 3;
			if (npc.settings.combat > 20f)
				npc.anim.SetFloat ("FightSpeed", 1.2f);
		}
		if (npc.rigid.velocity.magnitude > .7f)
			hook = true;
		this.attackRunning = true;
		while (attack)
		{
			// Polls every 10 ms so that a new trigger is not fired while an Attack-tagged state is
			// still playing.
			while (npc.anim.GetCurrentAnimatorStateInfo(animLayer).IsTag("Attack"))
				yield return new WaitForSeconds (.01f);
			AttackAction ();
			yield return new WaitForSeconds (1f / hitsPerSecond);
		}
		// With this false, Hit ignores all collisions.
		this.attackRunning = false;
	}

    private void AttackAction()
    {
        // Stops the previous swing's sound before the next one starts.
        if (sound != null)
            sound.ActingVariation.Stop(false);
        if (npc.isPlayer)
        {
            sound = DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform("meleeAttack", npc.transform);
        }
        hit = false;
        if (hook && fightLevel > 2)
        {
            npc.anim.SetTrigger("Hook");
            hook = false;
        }
        else if (npc.CurrentTarget != null && npc.CurrentTarget.IsDown)
        {
            npc.anim.SetTrigger("Kick");
        }
        else
        {
            // With fightLevel 2, the result is only 0 or 1, so a right or left punch.
            switch (Random.Range(0, fightLevel))
            {
                case 0:
                    npc.anim.SetTrigger("PunchRight");
                    break;
                case 1:
                    npc.anim.SetTrigger("PunchLeft");
                    break;
                case 2:
                    npc.anim.SetTrigger("Kick");
                    break;
                case 3:
                    npc.anim.SetTrigger("Hook");
                    break;
            }
        }
    }

    public override void OnCollisionEnter (Collision collision)
	{
		Hit (collision);
	}

	public void OnTriggerEnter (Collider other)
	{
	}

	private void Hit (Collision col)
	{
		// Skips contacts after the swing's first counted hit and any contact outside the attack
		// routine.
		if (hit || !attackRunning)
			return;
		GameObject go = col.gameObject;
		if (go.tag == "TrafficCar")
		{
			CarDamage carDmg = go.transform.GetComponent<CarDamage>();
			if (carDmg != null)
			{
				npc.EnableMelee (false);
				if (soundResult == null || soundResult.SoundPlayed)
					sound = DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform (hitFX, npc.transform);
				// Cars take half of maxDamage.
				carDmg.OnShot(npc, maxDamage * 0.5f);
				hit = true;
			}
		}
		else
		{
			NPC target = go.GetComponent<NPC>();
			if (target != null && target != npc && target.settings.ownGangName != npc.settings.ownGangName)
			{
				npc.EnableMelee (false);
				if (soundResult == null || soundResult.SoundPlayed)
					sound = DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform (hitFX, npc.transform);
				// Only NPCs of a different gang are damaged, by combat multiplied by dCombat; the
				// blood effect is placed at the first contact point and faces along its normal.
				target.GotHit (npc, col.contacts[0].point, npc.settings.combat * npc.settings.dCombat);
				dalreno.Singleton<ParticleManager>.Instance.SpawnFX("bloodSpatterHit", col.contacts[0].point, Quaternion.FromToRotation (Vector3.forward, col.contacts[0].normal), null, 2f);
				hit = true;
			}
			else if (npc != target)
			{
				if (soundResult == null || soundResult.SoundPlayed)
					sound = DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransform (hitFX, npc.transform);
				hit = true;
			}
		}
	}
}
