/*
 * Tracks hireable crew. Start reads each member's saved two-int array under "Crew_" plus the
 * prefab name, holding owned and health, and respawns those marked hired. HireCrew spawns the NPC
 * in a coroutine, has it follow the player a frame later, and saves. OnSave rewrites every entry's
 * array.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using dalreno;

public class CrewInventory : Singleton<CrewInventory>
{
	public CrewItem[] crewInventory;

	private void Start()
	{
		foreach(CrewItem c in crewInventory)
		{
			// The default new int[2] makes crew with no saved data unhired, with health 0.
			int[] hireDetails = Singleton<ASS>.Instance.GetArray<int>("Crew_" + c.crewPrefab.name, new int[2]);

			c.owned = hireDetails[0];

			if(c.owned > 0)
			{
				HireCrew(c);
				// Works directly after HireCrew because StartCoroutine runs SetBoss up to its
				// first yield at once, so npc is already set.
				c.npc.Health = hireDetails[1];
			}
		}
	}

	public void HireCrew(CrewItem crewItem)
	{
		StartCoroutine("SetBoss", crewItem);
	}

	private IEnumerator SetBoss(CrewItem crewItem)
	{
		GameObject crewObj = Instantiate(crewItem.crewPrefab);
		crewObj.name = crewItem.crewPrefab.name;
		crewObj.SetActive(true);
		
		NPCHired crewNPC = crewObj.GetComponent<NPCHired>();
		
		if(crewNPC != null)
		{
			crewNPC.Init(crewItem.transform.position);

			crewItem.npc = crewNPC;
			crewItem.owned = 1;

			// Following is ordered only after the end of the frame.
			yield return new WaitForEndOfFrame();
			crewNPC.FollowLeader(NPCGangster.FollowType.Protect, Singleton<Manager>.Instance.stoner.gameObject , crewItem.followDistance);

			OnSave();
		}
	}

	public void CrewDead(CrewItem crewItem)
	{
		foreach(CrewItem c in crewInventory)
		{
			// Entries are matched by prefab name, so every entry sharing that name is reset.
			if(c.crewPrefab.name == crewItem.crewPrefab.name)
			{
				c.owned = 0;
			}
		}

		OnSave();
	}

	public void OnSave()
	{
		for (int i = 0; i < crewInventory.Length; i++)
		{
			CrewItem item = crewInventory[i];
			// Health is saved as 0 when no NPC exists.
			int[] info = new int[]{item.owned, 0};

			if(item.npc != null)
			{
				info[1] = (int)item.npc.Health;
			}

			Singleton<ASS>.Instance.SetIntArray("Crew_" + item.crewPrefab.name, info);
		}
	}

	public void OnGangChanged()
	{
		GanglandManager.GangName ownGang = Singleton<Manager>.Instance.stoner.PlayerNPC.settings.ownGangName;

		foreach(CrewItem c in crewInventory)
		{
			if(c.npc != null)
			{
				c.npc.settings.ownGangName = ownGang;
			}
		}
	}
}
