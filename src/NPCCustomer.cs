/*
 * Turns a pedestrian customer into a character driven by CustomerLogic. Its Usable name follows
 * trust, each hit lowers trust, and talking is disabled once it is attacked. It flees unless it is
 * armed and aggressive against a gangless attacker, and killing it raises police heat when the
 * player does it outside a mission.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;
using PixelCrushers.DialogueSystem;
using System.Collections.Generic;

using DarkTonic.MasterAudio;

public class NPCCustomer : NPC
{
	[HideInInspector]
	public CustomerLogic customer;

	public float escapeTime = 5f;
	public float escapeDistance = 20f;
	public int maxAge = 65;
	
	private float escapeTimer;
	
	public override void Awake ()
	{
		customer = GetComponent< CustomerLogic >();

		base.Awake();
	}

	void Start()
	{
		// Each customer's speed is spread by up to 0.1 either way around the configured value.
		settings.speed = UnityEngine.Random.Range(settings.speed - 0.1f, settings.speed + 0.1f);
	}

	public void InitCustomer(Vector3 position, CustomerArea area, CustomerInfo info)
	{
		// CustomerLogic gets its info and area first; Init then calls customer.Init(this) again
		// and names the Usable from that info.
		customer.Init(this, info, area);
		Init(position);
	}

	public override void Init(Vector3 position)
	{
		if (usable != null) {
			customer.Init(this);
			usable.enabled = true;
			// A trust above zero shows the name, where the second argument is true; otherwise the
			// name is set with false, or a null name when there is no info.
			if (customer.info != null && customer.info.npcTrust > 0) {
				usable.SetName(customer.info.npcName , true);
			} else {
				usable.SetName(customer.info != null ? customer.info.npcName : null, false);
			}
		}

		base.Init(position);
	}

	public override void OnAttacked()
	{
		base.OnAttacked();
		if (usable != null) {
			usable.enabled = false;
		}
	}

	/// <summary>
	/// Each hit restarts the escape timer and lowers the customer's trust by one. The attacker is
	/// recorded before base damage runs, so OnDie knows who killed.
	/// </summary>
	public override void IncurDamage(NPC attacker, float damage)
	{
		if (attacker != null) {
			this.attacker = attacker;
		}
		base.IncurDamage(attacker, damage);
		escapeTimer = 0;
		if (customer != null && customer.info != null) {
			customer.info.npcTrust--;
		}
	}

	public void Frighten(NPC attacker)
	{
		// A customer flees when it has no weapon, is not aggressive, or the attacker belongs to
		// any gang.
		if (weapon == null || !settings.aggressive || attacker.settings.ownGangName != GanglandManager.GangName.NONE) {
			this.attacker = attacker;
			Flee(attacker);
		}
	}

	
	IEnumerator FleeTimeoutOl()
	{
		if (aiRig.AI.WorkingMemory.GetItem<bool>("flee")) {
			// UT.SqrDistance is compared with the square of escapeDistance.
			while (attacker != null && UT.SqrDistance(transform.position, attacker.transform.position) < UT.Sqr(escapeDistance) || escapeTimer < escapeTime) {
				yield return new WaitForSeconds(1f);
				escapeTimer++;	
			}

			aiRig.AI.WorkingMemory.SetItem<bool>("flee", false);
			aiRig.AI.WorkingMemory.SetItem<GameObject>("personOfInterest", null);
			aiRig.AI.WorkingMemory.SetItem<float>("moveSpeed", settings.speed);
			attacker = null;
		}
	}

	public override void OnDespawned()
	{
		// Memory is cleared before base.OnDespawned, which hands a pooled rig back and nulls
		// aiRig.
		aiRig.AI.WorkingMemory.SetItem<bool>("flee", false);
		aiRig.AI.WorkingMemory.SetItem<GameObject>("personOfInterest", null);
		aiRig.AI.WorkingMemory.SetItem<float>("moveSpeed", settings.speed);
		
		base.OnDespawned();
	}

	public override void OnDie ()
	{
		// The attacker recorded in IncurDamage decides whether police heat rises.
		if (attacker != null && attacker.isPlayer && !MissionManager.Instance.IsMissionActive()) {
			GanglandManager.Instance.GetGangInfo(GanglandManager.GangName.POLICE).IncreaseHeat();
		}

		base.OnDie ();

		if (usable != null) {
			usable.enabled = false;
		}
	}
}
