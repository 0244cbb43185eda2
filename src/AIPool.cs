using UnityEngine;
using PathologicalGames;
using RAIN.Core;

/// <summary>
/// Pooled RAIN rigs for NPCs with useAIPool: one rig prefab per NPC.AIType, named after it.
/// </summary>
public class AIPool : dalreno.Singleton<AIPool>
{
	public string poolName = "AIPool";
	public GameObject[] aiPrefabs;
	[HideInInspector]
	public SpawnPool aiPool;

	void Awake()
	{
		CreatePool();
	}

	void CreatePool()
	{
		if (aiPool == null && !PoolManager.Pools.TryGetValue(poolName, out aiPool))
		{
			aiPool = PoolManager.Pools.Create(poolName);
		}
	}

	/// <summary>
	/// Spawns the rig named aiName and parents it under the NPC; null when no prefab has that name.
	/// </summary>
	public AIRig GetAI(Transform npc, string aiName)
	{
		// An NPC that inits itself in Awake can ask before this Awake has run.
		CreatePool();
		foreach (GameObject prefab in aiPrefabs)
		{
			if (prefab.name == aiName)
			{
				Transform rig = aiPool.Spawn(prefab);
				rig.SetParent(npc, false);
				rig.localPosition = Vector3.zero;
				rig.localRotation = Quaternion.identity;
				return rig.GetComponent<AIRig>();
			}
		}
		Debug.LogError("AIPool has no AI named " + aiName);
		return null;
	}
}
