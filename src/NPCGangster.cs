using UnityEngine;
using System;
using System.Linq;
using PathologicalGames;
using DarkTonic.MasterAudio;
using PixelCrushers.DialogueSystem;
using VacuumShaders.CurvedWorld;

/// <summary>
/// Gangster NPC that can follow, protect, lead or attack another object, ignores hits from its own
/// gang, and feeds gang hatred and kill counts.
/// </summary>
public class NPCGangster : NPC {
	[HideInInspector]
	public NPC leaderNPC;
	/**
	 * Type sets how the follower will follower "follow" and "follower"
	 * By leader , I do not mean in gang sense, but in this class.
	 */
	public FollowType type;
	public float followDistance;
	public GameObject followTarget;
	public bool selfInit;
	GangSpawner gangSpawner;
	NPC lastAttacker;
	
	public override void Awake() {
		base.Awake();
		if (selfInit) {
			Init(transform.position);
		}
	}
	/**
	 * Do for most of the NPCs actually. It registers this to GangSpawner.
	 * GangSpawner keeps count of the number of NPCs. And iof the number falls below a certain number, it will spawn NPCs
	 */
	public void Init(GangSpawner spawner, Vector3 position, string network) {
		this.gangSpawner = spawner;
		// Registration happens before Init so the spawner counts this gangster even if Init
		// positions or activates it.
		gangSpawner.RegisterGangster(this);
		settings.waypointNetwork = network;
		Init(position);
	}
	/**
	 * Puts up a map icon and/or paints a path on the map for the npc to go to the destination.
	 * Make it follow the target.
	 */
	public void GoTo(GameObject destination, GameObject dependant) {
		// The path on the map is drawn only when there is a destination; the icon itself is always
		// shown.
		ShowMapIcon(true, destination != null);
		aiRig.AI.WorkingMemory.SetItem<GameObject>("followTarget", destination);
		aiRig.AI.WorkingMemory.SetItem<GameObject>("dependant", dependant);
		// Lead mode means this NPC walks to the destination while the dependant follows it.
		aiRig.AI.WorkingMemory.SetItem<string>("type", FollowType.Lead.ToString());
	}
	/**
	 * Puts NPCS into the same type own gang and will always follow their leader around.
	 */
	public void FollowLeader(FollowType type, GameObject leader, float distance = 2f) {
		// The AI memory and the fields are set before the null check, so passing a null leader
		// still stores the type and distance but clears leaderNPC.
		followTarget = leader;
		aiRig.AI.WorkingMemory.SetItem<GameObject>("followTarget", leader);
		aiRig.AI.WorkingMemory.SetItem<string>("type", type.ToString());
		aiRig.AI.WorkingMemory.SetItem<float>("followDistance", distance);
		this.type = type;
		if (leader == null) {
			leaderNPC = null;
			return;
		}
		leaderNPC = leader.GetComponent<NPC>();
		// assumed to be ONLY gangsters. Can't have a normal commuter follower her as the leader.
		if (leaderNPC != null && type != FollowType.Attack) {
			// Following or protecting adopts the leader's gang, so later hits from that gang are
			// ignored; Attack keeps the NPC's own gang.
			settings.ownGangName = leaderNPC.settings.ownGangName;
			// only show mapicon if player.
			if (leaderNPC.isPlayer) {
				ShowMapIcon(true, true);
				if (type == FollowType.Protect) {
					// Only Protect followers of the player join the crew; OnDie removes them under
					// the same conditions.
					WeaponInventory.Instance.AddToCrew(this);
				}
			}
		}
	}
	/**
	 * Cancels previously set "FollowLeader"
	 */
	public void CancelFollow() {
		followTarget = null;
		leaderNPC = null;
		// Only followTarget is cleared from AI memory; type and followDistance stay as they were.
		aiRig.AI.WorkingMemory.RemoveItem("followTarget");
	}
	public void RestoreHealth() {
		Health = settings.health;
	}
	public override void OnDespawned() {
		base.OnDespawned();
		// gangster spawner, so that it can call respawn for gangsters.
		if (gangSpawner != null) {
			gangSpawner.UnRegisterGangster(this);
		}
	}
	public override void GotHit(NPC attacker, Vector3 position, float damage) {
		// only the rival gang will attack.
		if (settings.ownGangName != attacker.settings.ownGangName) {
			base.GotHit(attacker, position, damage);
		}
	}
	public override void OnShot(NPC attacker, float damage) {
		// only the rival gang will attack.
		if (settings.ownGangName != attacker.settings.ownGangName) {
			base.OnShot(attacker, damage);
		}
	}
	public override void GotHitCar(NPC attacker, Vector3 impulse) {
		base.GotHitCar(attacker, impulse);
		// gangsters
		if (attacker != null) {
			lastAttacker = attacker;
			// My gang's hatred was raised in IncurDamage, which base.GotHitCar runs.
		}
		// Tells the leader who attacked its follower so the crew can respond.
		if (leaderNPC != null && attacker != null) {
			leaderNPC.SetCrewAttacker(attacker);
		}
		// send message to the gang matrix. 1 - matrix fires multiple events for one frame. dumb
		if (usable != null && usable.enabled && attacker != null && attacker.isPlayer) {
			SendMessage("AttackedByPlayer", usable, SendMessageOptions.DontRequireReceiver);
		}
	}
	public override void IncurDamage(NPC attacker, float damage) {
		// Hatred is recorded before base damage runs, so it is already counted if this hit kills.
		if (attacker != null) {
			lastAttacker = attacker;
			// increase hatred from my gang
			settings.OwnGang.IncreaseHatred(attacker);
		}

		base.IncurDamage(attacker, damage);

		if (leaderNPC != null && attacker != null) {
			leaderNPC.SetCrewAttacker(attacker);
		}

		// send message to the gang matrix. 1 - matrix fires multiple events for one frame. dumb
		if (usable != null && usable.enabled && attacker != null && attacker.isPlayer) {
			SendMessage("AttackedByPlayer", usable, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public override void OnDie() {
		// AmIDead calls this again on each later hit: the death counts once.
		if (dead) { return; }
		// kills super rep with my gang
		if (attacker != null && attacker.isPlayer) {
			settings.OwnGang.IncreaseMurdererHatred(attacker);
		}
		if (leaderNPC != null && leaderNPC.isPlayer && type == FollowType.Protect) {
			WeaponInventory.Instance.RemoveFromCrew(this);
		}
		base.OnDie();
		// The kill is counted when the last attacker is in the player's gang, so crew kills count
		// too, not only the player's.
		if (lastAttacker != null &&
		    lastAttacker.settings.ownGangName == Manager.Instance.stoner.PlayerNPC.settings.ownGangName) {
			// The Lua variable and the KILL task are both advanced by one per death; a gangster
			// with an OnDieTrigger is counted in Lua there.
			if (GetComponent<OnDieTrigger>() == null) DialogueLua.SetVariable("GangstersKilled", DialogueLua.GetVariable("GangstersKilled").AsInt + 1);
            TaskManager.Instance.UpdateTask(Task.Track.KILL, 1, settings.ownGangName);
		}
	}
	/**
	 * Self explanatory.
	 */
	public enum FollowType {
		Attack = 0,
		Protect = 1,
		Follow = 2,
		Find = 3,
		Lead = 4
	}
}
