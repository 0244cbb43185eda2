/*
 * Spawns NPCs at given positions, trying police first, then a customer from customerArea, then a
 * random regular NPC from a named spawn pool. QualityManager pushes quality changes here, and they
 * set the regular-NPC cap and the helper's trigger distances. AddDLC appends more prefabs and
 * rebuilds the name lookup.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;
using System.Linq;

public class SpawnerManager : dalreno.Singleton<SpawnerManager> 
{
	public string poolName;
	public GameObject[] npcs;
	public Dictionary<string, GameObject> npcDic;
	
	[HideInInspector]
	public Transform player;

	public SpawnerHelper helper;

	private NPCSpawner[] spawners;

	public SpawnPool npcPool;
	
	float npcDistance;

	public CustomerArea customerArea;

	/// <summary>
	/// Upper bound on maxNPCs: with npcMaxCount 20 and maxActiveNPC 10, QualityChanged sets maxNPCs
	/// to 10.
	/// </summary>
	public int maxActiveNPC = 10; 
	int maxNPCs = 5;

	void Awake()
	{
		CreateDic();
		CreatePrefabPools(npcs);
	}

	public void AddDLC(GameObject[] npcs)
	{
		CreatePrefabPools (npcs);
		this.npcs = this.npcs.Concat (npcs).ToArray ();
		CreateDic ();
	}

	public void CreateDic()
	{
		npcDic = new Dictionary<string, GameObject>();
		// Add throws on a repeated prefab name, including a DLC prefab named like an existing one.
		foreach (GameObject npc in npcs)
			npcDic.Add (npc.name, npc);
	}
	
	void Start()
	{
		spawners = gameObject.GetComponentsInChildren<NPCSpawner>();
		player = Manager.Instance.stoner.player;
		helper.Init(this, player);

		QualityChanged();
	}

	void CreatePrefabPools(GameObject[] npcs)
	{
		if(npcPool == null)
		{
			npcPool = PoolManager.Pools.Create(poolName);
		}
	}

	public void QualityChanged()
	{
		maxNPCs = QualityManager.Instance.CurrentQuality.npcMaxCount;
		if(maxNPCs > maxActiveNPC)
		{
			maxNPCs = maxActiveNPC;
		}
		// The helper gets the NPC distance and half of it; with npcDistance 80 these are 80 and
		// 40.
		helper.SetTriggerDistance(QualityManager.Instance.CurrentQuality.npcDistance, QualityManager.Instance.CurrentQuality.npcDistance * .5f);
		npcDistance = QualityManager.Instance.CurrentQuality.npcDistance;
	}

	public bool SpawnNPCAt(Vector3 position)
	{
		if(PoliceManager.Instance.SpawnPolice(position))
		{
			return true;
		}
		
		if(customerArea != null && customerArea.SpawnCustomer(position))
		{
			return true;
		}

		if(SpawnRegular(position))
		{
			return true;
		}

		return false;
	}

	public bool SpawnRegular(Vector3 position)
	{
		// Regular NPCs spawn only where there is no customerArea, and only while the pool count is
		// below maxNPCs.
		if(customerArea == null && npcPool.Count < maxNPCs)
		{
			Transform t = npcPool.Spawn(npcs[Random.Range(0, npcs.Length)]);
			if(t == null) { 
				return false; 
			}
			NPC npc = t.gameObject.GetComponent<NPC>();
			if(npc != null)
			{
				npc.Init(position);
				return true;
			}
			else
			{
				// A spawned object without an NPC component goes straight back to the pool, and
				// the call reports failure.
				DespawnNPC(t);
			}
		}

		return false;
	}
	
	public void DespawnNPC(Transform instance)
	{
		npcPool.Despawn(instance);
	}
}
