/*
 * Holds the state and damage handling shared by NPCs and the player character. Awake caches
 * components. Init places a spawned character, restores full health and rewrites, through
 * ResetAIMemory, the RAIN working-memory keys the AI reads. Melee, gunshot, car and explosion hits
 * lead to IncurDamage or a direct Health change. IncurDamage may knock the character down and then
 * either makes it flee or records the attacker. Health lives in settings.remainingHealth, and
 * AmIDead runs OnDie once, which stops AI and navigation and starts the after-death routine.
 * Pooled AI rigs are taken from AIPool in Init and handed back on despawn or destroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using PixelCrushers.DialogueSystem;

using RootMotion;

using RootMotion.FinalIK;
using PathologicalGames;
using DarkTonic.MasterAudio;
using RAIN.Core;
using RAIN.Entities;

[RequireComponent(typeof(Body))]
public class NPC : MonoBehaviour
{
	[Serializable]
	public enum AIType
	{
		CustomerAI,
		GangsterAI,
		DealerAI,
		BossAI,
		PoliceAI,
		HookerAI
	}

	public AIType aiType;
	public NPCSettings settings;

	[HideInInspector]
	public AIRig aiRig;
	[HideInInspector]
	public EntityRig entityRig;

	[HideInInspector]
	public Animator anim;
	[HideInInspector]
	public NavMeshAgent agent;
	[HideInInspector]
	public BarkStarter bark;
	[HideInInspector]
	public Usable usable;
	[HideInInspector]
	public DMM.DMMapIcon mapIcon;
	[HideInInspector]
	public CapsuleCollider bodyCollider;
	[HideInInspector]
	public UnarmedCollider[] unarmedColliders;
	[HideInInspector]
	public BipedIK ik;
	[HideInInspector]
	public Combat combat;
	[HideInInspector]
	public Weapon weapon;
	[HideInInspector]
	public Body body;

	[HideInInspector]
	public bool dead;
	[HideInInspector]
	public Rigidbody rigid;
	
	public bool isPlayer;
	public bool useAIPool;

	private string aiName;
	/// <summary>
	/// Window in seconds of real time (Time.realtimeSinceStartup, so time scale does not affect it)
	/// within which GotHit adds successive hits into comboDamage.
	/// </summary>
	private float comboTimeout = 1.3f;
	
	/// <summary>
	/// Crew members recorded through SetCollisionAttacker-free SetCrewAttacker; GetTarget prunes
	/// dead entries and picks the closest living one.
	/// </summary>
	private List<NPC> attackerList = new List<NPC>();

	private GameObject currentTarget;
	private float lastHitTime;
	private float comboDamage;

	private bool isDown;

	public NPC attacker;

	private PathologicalGames.SpawnPool pool;

	private Transform blood;

	/// <summary>
	/// Map icon flags captured in Awake and restored by Init, so a respawned character shows its
	/// icon as it did at spawn time, not as HideIcon left it.
	/// </summary>
	private bool visibleOnDisable;
	private bool enabledOnSpawn;

	public virtual void Awake()
	{
		aiName = aiType.ToString();
		
		body = GetComponent<Body>();
		anim = GetComponent<Animator>();
		agent = GetComponent<NavMeshAgent>();
		rigid = GetComponent<Rigidbody>();
		bodyCollider = GetComponent<CapsuleCollider>();

		// With useAIPool the rig is fetched later in Init, so child rigs are looked up only for
		// characters that own theirs.
		if (!useAIPool) {
			aiRig = gameObject.GetComponentInChildren< AIRig >();
			entityRig = gameObject.GetComponentInChildren< EntityRig >();
		}

		mapIcon = gameObject.GetComponent<DMM.DMMapIcon>();
		if (mapIcon) {
			mapIcon.rotateWithMap = false;
			mapIcon.scaleWithZoom = false;
			visibleOnDisable = mapIcon.visibleOnDisable;
			enabledOnSpawn = mapIcon.enabled;
		}

		ik = GetComponent<BipedIK>();
		combat = GetComponent<Combat>();

		if (!isPlayer) {
			GetComponent<SetupBody>().Setup(this);
		}

		if (body) {
			gameObject.AddComponent<Barkable>();
		}
		bark = gameObject.GetComponent<BarkStarter>();
		
		usable = GetComponent<Usable>();
	}
	
	public virtual void Start()
	{
		ResetAIMemory();
	}

	public virtual void Init(Vector3 position)
	{
		StopAllCoroutines();

		// A pooled character gets a rig only when it has none; OnDespawned nulls aiRig, so every
		// new life after a despawn draws a fresh rig from AIPool.
		if (useAIPool) {
			if (aiRig == null) {
				aiRig = AIPool.Instance.GetAI(transform, aiName);
			}

			entityRig = aiRig.gameObject.GetComponent<EntityRig>();
		}

		if (entityRig) {
			entityRig.Entity.Form = gameObject;
			entityRig.Entity.IsActive = true;
		}

		// The agent is off while the transform moves and is switched back on afterwards, so it
		// starts from the new position rather than the old one.
		if (agent != null) {
			agent.enabled = false;
		}

		transform.position = position;
		if (agent != null) {
			agent.enabled = true;
		}
		
		if (mapIcon != null) {
			mapIcon.visibleOnDisable = visibleOnDisable;
			mapIcon.enabled = enabledOnSpawn;
		}

		// Assigning through the Health setter refills remainingHealth to settings.health and also
		// clears the blood trail and wounded layer weight from the previous life.
		Health = settings.health;
		ResetAIMemory();
		
		// Undoes what SetCollider and KnockDown did on death, so a reused body collides, falls and
		// animates again.
		bodyCollider.enabled = true;
		rigid.useGravity = true;
		rigid.isKinematic = false;
		anim.SetBool("FaceDown", false);

		isDown = false;
	}

	private void ResetAIMemory()
	{
		// Without a rig there is no working memory to reset; pooled characters reach this in Start
		// before Init has fetched their rig.
		if (aiRig == null) {
			return;
		}

		aiRig.AI.WorkingMemory.SetItem<string> ("waypointNetwork", settings.waypointNetwork);
		aiRig.AI.WorkingMemory.SetItem<float> ("moveSpeed", settings.speed);

		
		aiRig.AI.WorkingMemory.RemoveItem("targetPath");
		aiRig.AI.WorkingMemory.RemoveItem("attacker");
		aiRig.AI.WorkingMemory.RemoveItem("target");
		aiRig.AI.WorkingMemory.RemoveItem("pointOfInterest");
		aiRig.AI.WorkingMemory.RemoveItem("personOfInterest");
		aiRig.AI.WorkingMemory.RemoveItem("followTarget");
		
		aiRig.AI.WorkingMemory.SetItem<bool>("down", false);
		aiRig.AI.WorkingMemory.SetItem<bool>("flee", false);
		
		if (weapon != null) {
			// Aim grows with weapon speed and the per-NPC aim setting: targetSpeed 0.5 with
			// settings.aim 2 gives 0.5 × 30 × 2 = 30.
			aiRig.AI.WorkingMemory.SetItem<float> ("aim", weapon.targetSpeed * 30f * settings.aim);
			aiRig.AI.WorkingMemory.SetItem<float> ("range", weapon.optimalRange - 1f);
		}
		
		aiRig.AI.WorkingMemory.SetItem<bool>("Reset", true);

		SetDead(false);
		SetAttacker(null);
		aiRig.AI.IsActive = true;
	}
	
	public virtual void OnSpawned (SpawnPool pool)
	{
		this.pool = pool;
	}
	
	/// <summary>
	/// Runs when the pool takes the object back: physics and navigation stop, a pooled rig goes
	/// back to AIPool and is dropped here, and any blood trail returns to ParticleManager.
	/// </summary>
	public virtual void OnDespawned()
	{
		rigid.isKinematic = true;
		if (agent != null) {
			agent.enabled = false;
		}
		if (aiRig != null && useAIPool) {
			aiRig.AI.IsActive = false;
			aiRig.transform.parent = AIPool.Instance.aiPool.transform;
			AIPool.Instance.aiPool.Despawn(aiRig.transform);
			aiRig = null;
		}

		if (blood != null) {
			ParticleManager.Instance.DespawnFX(blood);
			blood = null;
		}
	}

	void OnDestroy()
	{
		if (aiRig != null && useAIPool) {
			aiRig.AI.IsActive = false;
			aiRig.transform.parent = AIPool.Instance.aiPool.transform;
			AIPool.Instance.aiPool.Despawn(aiRig.transform);
		}

		if (blood != null) {
			ParticleManager.Instance.DespawnFX(blood);
			blood = null;
		}
	}

	public virtual NPC CurrentTarget
	{
		get
		{
			// Needs a non-null aiRig; the target is whatever GameObject the AI last stored as
			// "personOfInterest".
			GameObject target = aiRig.AI.WorkingMemory.GetItem<GameObject>("personOfInterest");
			
			if (target != null) {
				return target.GetComponent< NPC >();
			}
			return null;
		}
	}

	public virtual void Attack()
	{
	}
	
	public virtual bool IsPissed()
	{
		return false;
	}

	public virtual void GotHit(NPC attacker, Vector3 position, float damage)
	{
		// Hits from an attacker who is knocked down, and all hits on an invincible character, are
		// ignored.
		if (!attacker.IsDown && !settings.invincible) {
			if (IsDown) {
				damage *= 0.25f;
			}

			// Combo example: two hits of 20 within 1.3 s give comboDamage 40, above the NPC
			// threshold of 30, so the character is knocked down for 1 to 3 s and the combo
			// restarts at 0; a player needs more than 50.
			if ((Time.realtimeSinceStartup - lastHitTime) < comboTimeout) {
				comboDamage += damage;
			} else {
				comboDamage = damage;
			}

			var dmgThresh = 30f;
			if (isPlayer) {
				dmgThresh = 50f;
			}

			if (comboDamage > dmgThresh) { 
				KnockDown(UnityEngine.Random.Range(1f, 3f));
				comboDamage = 0f;
			}

			IncurDamage(attacker, damage);
			lastHitTime = Time.realtimeSinceStartup;
		}
	}

	public virtual void OnShot(NPC attacker, float damage)
	{
		if (settings.invincible) {
			return;
		}

		IncurDamage(attacker, damage);
	}

	public virtual void GotHitCar(NPC attacker, Vector3 impulse)
	{
		if (settings.invincible) {
			return;
		}

		// Damage scales with the impulse against body mass: an impulse of magnitude 800 on a 80 kg
		// body gives 10.
		float damage = impulse.magnitude / rigid.mass;

		KnockDown(UnityEngine.Random.Range (0f, 1.5f));
		IncurDamage(attacker, damage);
	}

	public void OnExplosion(float damage)
	{
		if (isPlayer) {
			FXManager.Instance.ExplosionShake();
		}
		if (settings.invincible) {
			return;
		}

		// Blasts above 30 bypass IncurDamage, so there is no gang check, hit reaction, flee or
		// attacker change; the knockdown lasts damage / 10 seconds, e.g. 50 damage gives 5 s.
		if (damage > 30f) {
			Health -= damage;
			KnockDown(damage / 10f);
		} else {
			IncurDamage(null, damage);
		}
	}
	
	private void KnockDown(float time)
	{
		// AmIDead also runs OnDie when health is below zero, so a knockdown from a killing blow
		// becomes the death instead.
		if (AmIDead() || IsDown) {
			return;
		}
		
		isDown = true;
		anim.SetBool("Out", true);
		if (aiRig != null) {
			agent.enabled = false;
			aiRig.AI.WorkingMemory.SetItem<bool>("down", true);
		} else if (isPlayer) {
			Manager.Instance.stoner.EnableController(false);
		}
		// The timeout is started by name so that StopCoroutine by the same name can cancel a
		// previous run.
		StopCoroutine("KnockDownTimeout");
		StartCoroutine("KnockDownTimeout", time);
	}
	
	private IEnumerator KnockDownTimeout(float time)
	{
		yield return new WaitForSeconds(time);
		// After the set time it also waits until the body is at or below height 1.0, then until
		// the animator has left any state tagged "Down" on layer 0, before control comes back.
		while (transform.position.y > 1.0f) {
			yield return new WaitForSeconds(0.1f);
		}

		anim.SetBool("Out", false);
		
		while (anim.GetCurrentAnimatorStateInfo(0).IsTag("Down")) { 
			yield return new WaitForSeconds(0.1f);
		}
		
		if (aiRig != null) {
			agent.enabled = true;
			aiRig.AI.WorkingMemory.SetItem<bool>("down", false);
		} else if (isPlayer) {
			Manager.Instance.stoner.EnableController(true);
		}
		isDown = false;
	}

	public bool IsDown
	{
		get {
			return isDown;
		}
	}
	
	public virtual void IncurDamage(NPC attacker, float damage)
	{
		if (attacker != null) {
			// Members of the same named gang do no damage to each other; characters with gang NONE
			// can always be hurt.
			if (attacker.settings.ownGangName == settings.ownGangName && settings.ownGangName != GanglandManager.GangName.NONE) {
				return;
			}
		}

		Health -= damage;

		// Death is checked first, so a blow that kills while (or by) knocking down still runs OnDie.
		if (!AmIDead() && !IsDown) {
			if (!anim.GetCurrentAnimatorStateInfo(0).IsTag("Hit")) {
				anim.SetTrigger("IsHit");
			}
		}

		OnAttacked();

		// Unarmed, non-aggressive or badly hurt characters flee; a null attacker, as from
		// OnExplosion, is passed on as is.
		if (weapon == null || !settings.aggressive || settings.remainingHealth < settings.fleeHealth) {
			Flee(attacker);
		} else {
			SetAttacker(attacker);
		}
	}

	public virtual void SetAttacker(NPC attacker)
	{
		this.attacker = attacker;

		// When the attacker is null or invisible and a rig exists, the field is cleared too and
		// the AI's "isAttacked" and "pointOfInterest" are reset.
		if (attacker == null || attacker.settings.invisible) {
			attacker = null;
		}

		if (aiRig == null) {
			return;
		}

		if (attacker != null) {
			aiRig.AI.WorkingMemory.SetItem<bool>("isAttacked", true);
			// Stores the attacker's position at this moment, not a reference, so the AI goes to
			// where the hit came from.
			aiRig.AI.WorkingMemory.SetItem<Vector3>("pointOfInterest", attacker.transform.position);
		} else {
			this.attacker = attacker;
			aiRig.AI.WorkingMemory.SetItem<bool>("isAttacked", false);
			aiRig.AI.WorkingMemory.RemoveItem("pointOfInterest");
		}
	}
	
	public void SetCrewAttacker(NPC attacker)
	{
		if (!attackerList.Contains(attacker)) {
			attackerList.Add(attacker);
		}
	}

	public NPC GetTarget(NPC npc)
	{
		// Priority: the direct attacker if alive, then the AI's current target if alive, then the
		// living crew attacker nearest to npc.
		if (attacker != null && !attacker.IsDead) {
			return attacker;
		}

		if (CurrentTarget != null && !CurrentTarget.GetComponent< NPC >().IsDead) {
			return CurrentTarget;
		}

		if (attackerList.Count > 0) {
			NPC closestAttacker = null;
			float closestAttackerSqrDistance = -1;

			// Walking backwards lets dead entries be removed without skipping the next one; if all
			// entries are dead the list is emptied and null is returned.
			for (int i = (attackerList.Count - 1); i >= 0; i--) {
				if (!attackerList[i].IsDead) {
					if (closestAttacker == null) {
						closestAttacker = attackerList[i];
						closestAttackerSqrDistance = UT.SqrDistance(attackerList[i].transform.position, npc.transform.position);
					} else {
						float sqrDistance = UT.SqrDistance(attackerList[i].transform.position, npc.transform.position);
						if (sqrDistance < closestAttackerSqrDistance) {
							closestAttacker = attackerList[i];
							closestAttackerSqrDistance = sqrDistance;
						}
					}
				} else {
					attackerList.Remove(attackerList[i]);
				}
			}
			return closestAttacker;
		}
		
		return null;
	}

	public virtual void OnAttacked()
	{
	}

	public void Flee(NPC attacker)
	{
		if (aiRig == null) {
			return;
		}
		
		// The scream plays only on the change into fleeing and only while health is above zero, so
		// repeated hits do not scream again.
		if (!aiRig.AI.WorkingMemory.GetItem<bool>("flee") && Health > 0f) {
			if (settings.isMale) {
				MasterAudio.PlaySound3DAtTransformAndForget("maleScream", transform);
			} else {
				MasterAudio.PlaySound3DAtTransformAndForget("femaleScream", transform);
			}
		}
		
		aiRig.AI.WorkingMemory.SetItem<bool>("flee", true);
		aiRig.AI.WorkingMemory.RemoveItem("pointOfInterest");
		if (attacker != null) {
			aiRig.AI.WorkingMemory.SetItem<GameObject>("attacker", attacker.gameObject);
		}
	}

	public void Kill()
	{
		if (!AmIDead()) {
			// Any negative value counts as dead, since IsDead tests Health < 0; the second AmIDead
			// call runs OnDie.
			Health = -10f;
			AmIDead();
		}
	}

	public bool AmIDead()
	{
		// Has a side effect: a dead character runs OnDie here, which its dead flag limits to one
		// pass per life.
		if (IsDead) {
			OnDie();
			return true;
		}

		return false;
	}

	public virtual float Health
	{
		get {
			return settings.remainingHealth;
		}
		
		set
		{
			settings.remainingHealth = value;

			// Only the upper bound is clamped, so remainingHealth can go negative, which is what
			// IsDead tests.
			if (settings.remainingHealth > settings.health) {
				settings.remainingHealth = settings.health;
			}
			
			SetBloodTrail();
			SetLayerWeight();
		}
	}

	private void SetBloodTrail()
	{
		float healthRatio = settings.remainingHealth / settings.health;
		// Below 30 % of full health a trail is attached to the body; above 30 % it is removed; at
		// exactly 30 % the current state stays.
		if (blood == null && healthRatio < 0.3f) {
			blood = ParticleManager.Instance.SpawnFX("bloodTrail", transform.position + (Vector3.up * 0.02f), transform.rotation, transform);
			blood.localScale = Vector3.one;
		} else if (blood != null && healthRatio > 0.3f) {
			ParticleManager.Instance.DespawnFX(blood);
			blood = null;
		}

	}

	private void SetLayerWeight()
	{
		// Layer 1 weight rises with lost health: 40 of 100 left gives 0.6; 90 left gives 0.1,
		// raised to nothing below 0.2 so it becomes 0; any value past 0.85 is capped.
		float weight = 1f - (settings.remainingHealth / settings.health);
		if (weight < 0.2f) {
			weight = 0f;
		} else if (weight > 0.85f) {
			weight = 0.85f;
		}

		if (anim != null && anim.layerCount > 1) {
			anim.SetLayerWeight(1, weight);
		}
	}
	
	public virtual bool IsDead
	{
		get
		{
			// Exactly zero health still counts as alive.
			return Health < 0f;
		}
	}

	public virtual void OnDie()
	{
		if (!dead) {
			EnableMelee(false);

			if (entityRig) {
				entityRig.Entity.IsActive = false;
			}
			if (aiRig != null) {
				aiRig.AI.IsActive = false;
			}
			if (agent != null) {
				agent.enabled = false;
			}

			SetDead(true);
			HideIcon();

			// DeadMessage reaches components on this GameObject; no receiver is required.
			SendMessage("DeadMessage", SendMessageOptions.DontRequireReceiver);

			StartCoroutine("SetCollider");
		
			AfterDeathRoutine();
		}
	}

	private IEnumerator SetCollider()
	{
		// Checks once a second until speed drops to 1 or below, then freezes the body and turns
		// off its collider so the corpse no longer blocks others.
		while (rigid.velocity.sqrMagnitude > 1f) {
			yield return new WaitForSeconds(1.0f);
		}
		rigid.useGravity = false;
		rigid.isKinematic = true;
		bodyCollider.enabled = false;

		yield return null;
	}

	public virtual void SetDead(bool dead)
	{
		this.dead = dead;

		if (aiRig != null) {
			aiRig.AI.WorkingMemory.SetItem<bool>("dead", dead);
		}

		// Facing is picked at random once per life; Init resets FaceDown to false for the next
		// one.
		if (!anim.GetBool("FaceDown")) {
			anim.SetBool("FaceDown", (UnityEngine.Random.Range(0f, 1f) > 0.5f));
		}

		anim.SetBool("Out", false);
		anim.SetBool("IsDead", dead);

		if (weapon != null) {
			weapon.EndAttack();
		}
		
		if (settings.isMale && dead) {
			MasterAudio.PlaySound3DAtTransformAndForget("hitMale", transform, 1f, null, 0.3f);
		}
	}

	public virtual void AfterDeathRoutine()
	{
		StartCoroutine("DespawnRoutine");
	}

	IEnumerator DespawnRoutine()
	{
		// Every 0.1 s, once the body is outside half of the quality setting's NPC distance, it
		// goes back to its pool or, if it was not pooled, is destroyed.
		while (gameObject != null && gameObject.activeInHierarchy) {
			if (!QualityManager.Instance.IsWithinDistance(transform.position, QualityManager.Instance.CurrentQuality.npcDistance * 0.5f)) {
				if (pool != null) {
					pool.Despawn(transform);
				} else {
					Destroy(gameObject);
				}
			}

			yield return new WaitForSeconds(0.1f);
		}
	}

	public void EnableMelee(bool isEnable)
	{
		if (weapon != null && unarmedColliders != null) {
			for (int i = 0; i < unarmedColliders.Length; i++) {
				if (unarmedColliders[i] != null) {
					unarmedColliders[i].collider.enabled = isEnable;
				}
			}
		}
	}

	public void Bark()
	{
		DialogueLua.SetVariable("NegativeBark", IsPissed());
		
		if (bark != null) {
			bark.TryBark(transform);
		}
	}

	public void ShowMapIcon(bool enabled, bool visibleOffMap)
	{
		if (mapIcon) { 
			mapIcon.visibleOffMap = visibleOffMap;
			mapIcon.enabled = enabled;
		}
	}

	public void ShowIcon(string visibleOnDisable)
	{
		if (mapIcon) { 
			// Only the exact lowercase string "true" enables off-map visibility; the value is kept
			// so Init restores it after a respawn.
			this.visibleOnDisable = visibleOnDisable.Equals("true");
			mapIcon.visibleOnDisable = this.visibleOnDisable;
			mapIcon.enabled = true;
		}
	}

	public void HideIcon()
	{
		if (mapIcon) {
			mapIcon.visibleOnDisable = false;
			mapIcon.enabled = false;
		}
	}

	private void EnableWeaponCollider (int no) 
	{
		if (weapon != null && weapon.melee) {
			// -1 enables the weapon's own collider and 0 to 3 pick one unarmed collider; other
			// values do nothing, and only melee weapons react.
			switch (no) {
			case -1: weapon.EnableCollider (true); break;
			case 0: unarmedColliders[0].collider.enabled = true; break;
			case 1: unarmedColliders[1].collider.enabled = true; break;
			case 2: unarmedColliders[2].collider.enabled = true; break;
			case 3: unarmedColliders[3].collider.enabled = true; break;
			}
		}
	}
	
	private void DisableWeaponCollider () 
	{
		if (weapon != null && weapon.melee) {
			EnableMelee(false);
			weapon.EnableCollider (false);
		}
	}
	
	// -- Collision -----
	
	void OnCollisionEnter (Collision col)
	{
		ProcessCollision(col);
	}
	
	private void ProcessCollision (Collision col) 
	{
		if (weapon == null) {
			return;
		}
		
		// The whole collision is passed to the weapon once when any contact involves one of this
		// body's colliders tagged "Melee".
		for (int i = 0; i < col.contacts.Length; ++i) {
			if (col.contacts[i].thisCollider.tag == "Melee") {
				weapon.OnCollisionEnter(col);
				break;
			}
		}
	}
}
