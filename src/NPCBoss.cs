/*
 * Makes a gangster boss that can be sent to a destination through AI memory and that comes back to
 * life. After death it waits out reviveTime. It then waits until the player is out of range, hides
 * itself, and polls until its spawn point is also out of range before running Init there.
 */
using UnityEngine;
using System.Collections;
using PixelCrushers.DialogueSystem;
using System.Collections.Generic;
using PathologicalGames;
using DarkTonic.MasterAudio;

public class NPCBoss : NPCGangster
{
	[HideInInspector]
	public Transform destination;
	[HideInInspector]
	public GameObject dependant;

	public bool reviveOnDie = true;
	public float reviveTime = 15f;

	private Vector3 origPos;
	private Vector3 origRot;

	private NPCSDN sdn;

	public override void Awake()
	{
		base.Awake();
		
		// Spawn position and rotation are kept for TryReset, which respawns the boss where it
		// first stood.
		origPos = transform.position;
		origRot = transform.rotation.eulerAngles;
	}

	public void OnUseQuest()
	{
		BroadcastMessage("OnUse", Manager.Instance.stoner.transform, SendMessageOptions.DontRequireReceiver);
	}
	
	public void GoToPosition(Vector3 destination, GameObject dependant)
	{
		ShowMapIcon(true, true);
		aiRig.AI.WorkingMemory.SetItem<Vector3>("destination", destination);
		aiRig.AI.WorkingMemory.SetItem<GameObject>("dependant", dependant);
	}

	public void OnConversationStart(Transform actor)
	{
		MissionManager.Instance.bossName = usable.GetName();
	}

	/// <summary>
	/// Replaces the base despawn, so a boss is never despawned here; with reviveOnDie false it
	/// stays where it fell.
	/// </summary>
	public override void AfterDeathRoutine()
	{
		if (reviveOnDie) {
			StartCoroutine("ReviveRoutine");
		}
	}

	IEnumerator ReviveRoutine()
	{
		sdn = GetComponent< NPCSDN >();
		if (sdn != null) {
			sdn.Disable();
		}

		yield return new WaitForSeconds(reviveTime);
		// Keeps the body in place, checking every 2.11 s, while it is within NPC distance of the
		// player.
		while (QualityManager.Instance.IsWithinDistance(transform.position, QualityManager.Instance.CurrentQuality.npcDistance)) {
			yield return new WaitForSeconds(2.11f);
		}

		// Polling is scheduled before the object is deactivated.
		InvokeRepeating("TryReset", 0f, 1.66f);
		gameObject.SetActive(false);
	}

	void TryReset()
	{
		if (!QualityManager.Instance.IsWithinDistance(origPos, QualityManager.Instance.CurrentQuality.npcDistance)) {
			Init(origPos);
			transform.rotation = Quaternion.Euler(origRot);
			gameObject.SetActive(true);

			if (sdn != null) {
				sdn.Init();
			}
			
			CancelInvoke("TryReset");
		} 
	}
}
