/*
 * Holds each NPC's tunable stats and gang membership. OwnGang looks the gang up lazily and looks
 * it up again whenever ownGangName has changed, for example after FollowLeader copies the leader's
 * gang name.
 */
using UnityEngine;
using System;
using RAIN.Core;
using RAIN.Navigation.Graph;
using RAIN.Navigation.Waypoints;

[System.Serializable]
public class NPCSettings {
	public string waypointNetwork;
	public GanglandManager.GangName ownGangName;
	[HideInInspector]
	public Gang ownGang;
	public bool isMale;
	[HideInInspector]
	public bool invincible;
	public bool invisible;
	public float health = 100f;
	public float combat = 5f;
	public float speed = 0.5f;
	public float aim = 1f;
	public float fleeHealth = 50;
	public float remainingHealth = 100f;
	public bool aggressive = true;
	[HideInInspector]
	public float dCombat = 1f;
	[HideInInspector]
	public float dHealth = 1f;
	[HideInInspector]
	public float dSpeed = 1f;
	public Gang OwnGang {
		get {
			// The cache is also refreshed when the stored gang's name no longer matches
			// ownGangName.
			if (ownGang == null || ownGang.gangName != ownGangName) {
				ownGang = GanglandManager.Instance.GetGangInfo(ownGangName);
			}
			return ownGang;
		}
	}
}
