using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using dalreno;

/// <summary>
/// Police response to the player's heat. The wanted level is the police gang's hatred for the
/// player, as the police wanted bar shows it; each level lists the officers sent and how many.
/// </summary>
public class PoliceManager : Singleton<PoliceManager>
{
	[Serializable]
	public class WantedLevel
	{
		public GameObject[] police;
		public int maxPolice = 2;
	}

	public string poolName = "Police";
	public SpawnPool pool;
	/// <summary>
	/// Indexed by wanted level; entry 0 (no heat) sends nobody.
	/// </summary>
	public WantedLevel[] wantedLevel;
	public float followDistance = 2f;

	private List<CruiserAI> cruisers = new List<CruiserAI>();
	private List<Transform> swat = new List<Transform>();

	void Awake()
	{
		if (pool == null && !PoolManager.Pools.TryGetValue(poolName, out pool))
		{
			pool = PoolManager.Pools.Create(poolName);
		}
	}

	public int curWanted
	{
		get
		{
			Gang police = Singleton<GanglandManager>.Instance.GetGangInfo(GanglandManager.GangName.POLICE);
			return police != null ? Mathf.FloorToInt(police.GetHatredForPlayer()) : 0;
		}
	}

	public void RegisterCruiser(CruiserAI cruiser)
	{
		if (!cruisers.Contains(cruiser))
		{
			cruisers.Add(cruiser);
		}
	}

	public void UnregisterCruiser(CruiserAI cruiser)
	{
		cruisers.Remove(cruiser);
	}

	/// <summary>
	/// Sends an officer from the current wanted level after the player, while that level's count
	/// allows (the pool's count holds every officer out).
	/// </summary>
	public bool SpawnPolice(Vector3 position)
	{
		int level = Mathf.Min(curWanted, wantedLevel.Length - 1);
		if (level < 1 || wantedLevel[level].police.Length == 0 || pool.Count >= wantedLevel[level].maxPolice)
		{
			return false;
		}

		GameObject[] police = wantedLevel[level].police;
		Transform t = pool.Spawn(police[UnityEngine.Random.Range(0, police.Length)]);
		if (t == null)
		{
			return false;
		}
		NPCGangster officer = t.GetComponent<NPCGangster>();
		if (officer == null)
		{
			pool.Despawn(t);
			return false;
		}

		officer.Init(position);
		StartCoroutine(Pursue(officer));
		if (!swat.Contains(t))
		{
			swat.Add(t);
		}
		return true;
	}

	/// <summary>
	/// Sets the officer after the player a frame on, once a new officer's Start has reset its AI
	/// memory.
	/// </summary>
	IEnumerator Pursue(NPCGangster officer)
	{
		yield return null;
		officer.FollowLeader(NPCGangster.FollowType.Attack, Singleton<Manager>.Instance.stoner.gameObject, followDistance);
	}

	/// <summary>
	/// Ends the pursuit after the player's death: the officers sent for the heat and the police
	/// cars go back to their pools.
	/// </summary>
	public void DespawnSWAT()
	{
		foreach (Transform t in swat)
		{
			if (t != null && t.gameObject.activeSelf)
			{
				pool.Despawn(t);
			}
		}
		swat.Clear();

		foreach (CruiserAI cruiser in cruisers.ToArray())
		{
			if (cruiser != null)
			{
				cruiser.ForceDespawn();
			}
		}
	}
}
