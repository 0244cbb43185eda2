/*
 * Drives the player's NPC on top of the gangster behaviour. At Start it loads the saved position
 * and health, and it keeps skill-based stats in sync through the Skillz upgrade event. Every
 * health change goes through the Health setter, which updates the damage effect, the health bar
 * and the low-health vision. Drowning runs as a coroutine that drains health until death, and
 * OnDie ends the game and turns off control; ResetPlayer turns control back on and saves the new
 * state.
 */
using UnityEngine;
using System.Collections;
using PixelCrushers.DialogueSystem;
using DarkTonic.MasterAudio;

/**
 * This class influences not only player, but also Crew members.
 */
public class NPCPlayer : NPCGangster {
	ThirdPersonController controller;
	StonerController stoner;
	SphereCollider walkCollider;
	Floater floater;
	bool isDrowning;
	public override void Awake() {
		base.Awake();
		stoner = GetComponent<StonerController>();
		controller = GetComponent<ThirdPersonController>();
		walkCollider = GetComponent<SphereCollider>();
	}
	/// <summary>
	/// Skill stats are applied before the saved health is loaded, and AmIDead runs straight after
	/// so that loading with no health left still takes the death path.
	/// </summary>
	public virtual void Start() {
		SetupSkillz();
		Skillz.Instance.onSkillUpgraded += SetupSkillz;
		Init(ASS.Instance.Get<Vector3>("playerPos", transform.position));
		DialogueLua.SetVariable("IsDead", false);
		Health = ASS.Instance.GetFloat("playerHealth", settings.health);
		AmIDead();
	}
	public override void Init(Vector3 position) {
		base.Init(position);
		walkCollider.enabled = true;
	}
	/**
	 * called after coming out of Limbo.
	 */
	public void ResetPlayer(Vector3 position) {
		stoner.enabled = true;
		controller.enabled = true;
		Init(position);
		SetDead(false);
		// Saving health and position right away means a later load starts at the reset spot, not
		// where the player died.
		OnSave();
		SavePosition();
		isDrowning = false;
		rigid.velocity = Vector3.zero;
		if (floater != null) {
			// Its tweens would carry the player back to where he drowned.
			LeanTween.cancel(gameObject);
			Destroy(floater);
		}
	}
	/**
	 * unsubscribe event from Skillz
	 */
	void OnDestroy() {
		Skillz.Instance.onSkillUpgraded -= SetupSkillz;
	}
	public virtual void Update() {
		// Adds 0.1 health per second, but only while remainingHealth is below half of max; with
		// health 100, regeneration stops at 50.
		if (!IsDead && settings.remainingHealth < settings.health * 0.5f) {
			Health += Time.deltaTime * 0.1f;
		}
	}
	public void Drown() {
		// Only ResetPlayer clears isDrowning, so a second drowning can't start until the player
		// has been reset.
		if (!IsDead && !isDrowning) {
			StartCoroutine("DrownRoutine");
		}
	}
	IEnumerator DrownRoutine() {
		MasterAudio.PlaySound3DAtTransformAndForget("waterDive", transform);
		if (stoner.input.mode == InputR.Mode.Walking) {
			// The floater is only added on foot; Init sets the depth it floats at.
			floater = gameObject.AddComponent<Floater>();
			floater.amplitude = 0.2f;
			floater.Init(-1.5f);
		}
		anim.SetTrigger("Drown");
		isDrowning = true;
		stoner.enabled = false;
		// Drains 20 health per second, so a player at 100 health dies after about five seconds.
		while (!IsDead) {
			yield return new WaitForEndOfFrame();
			Health -= 20 * Time.deltaTime;
			if (AmIDead()) {
				anim.SetBool("FaceDown", true);
				OnDie();
			}
		}
		// After death the floater is re-inited at a shallower depth, so the body floats up.
		if (floater != null) {
			floater.Init(-0.1f);
		}
	}
	void SetupSkillz() {
		settings.health = Skillz.Instance.GetSkillValue(Skillz.SkillType.Health);
		UI.Instance.infoUI.UpdateHealth(settings.health, settings.remainingHealth);
		settings.combat = Skillz.Instance.GetSkillValue(Skillz.SkillType.Combat);
		settings.speed = Skillz.Instance.GetSkillValue(Skillz.SkillType.Speed);
		controller.m_MoveSpeedMultiplier = settings.speed;
	}
	public override float Health {
		get {
			return base.Health;
		}
		set {
			// Only a drop shows the damage effect, scaled by the share of health lost: setting 30
			// out of 100 shows 0.7.
			if (base.Health > value) {
				FXManager.Instance.ShowDamage(1f - value / settings.health);
			}
			base.Health = value;
			UI.Instance.infoUI.UpdateHealth(settings.health, settings.remainingHealth);
			if (Health < 10f) {
				FXManager.Instance.ShowCircleVision(true);
			} else {
				FXManager.Instance.ShowCircleVision(false);
			}
		}
	}
	public override void IncurDamage(NPC attacker, float damage) {
		base.IncurDamage(attacker, damage);
		// if in a dialogue, stop the conversation.
		if (DialogueManager.IsConversationActive) {
			DialogueManager.StopConversation();
		}
	}
	public override void OnDie() {
		// GameOver is called before base.OnDie. The lines after it stop the attack, the input and
		// the walk collider, which Init and ResetPlayer turn back on.
		if (dead) { return; }
		GameStateManager.Instance.GameOver();
		base.OnDie();
		stoner.AttackEnd();
		stoner.enabled = false;
		weapon.attack = false;
		walkCollider.enabled = false;
	}
	public void OnSave() {
		ASS.Instance.SetFloat("playerHealth", Health);
	}
	public void SavePosition() {
		ASS.Instance.Set<Vector3>("playerPos", transform.position);
	}
	public override NPC CurrentTarget { get { return combat.targetNPC; } }
	public bool IsDealing {
		get { return anim.GetBool("Dealing"); }
		set { anim.SetBool("Dealing", value);}
	}
	public override void SetDead(bool dead) {
		// Copies the dead flag into the dialogue Lua variable IsDead, which Start sets to false.
		DialogueLua.SetVariable("IsDead", dead);
		base.SetDead(dead);
	}
	// player must not be rotated!!!
	public override void AfterDeathRoutine() {
	}
	public override void GotHitCar(NPC attacker, Vector3 impulse) {
		base.GotHitCar(attacker, impulse);
	}
}
