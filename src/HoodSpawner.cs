/*
 * Pools NPC prefabs and caps how many may be spawned, using the quality settings. Twice a second
 * it switches child NPCSpawner components on or off by their distance to the player, handing this
 * component to each one it enables. IsSpawnMore and IsSpawnBuyer gate spawning by count and
 * distance, and SpawnNPCAt picks a random prefab.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using System.Linq;

public class HoodSpawner : MonoBehaviour {
	public string poolName;
	public GameObject[] npcs;
    public Dictionary<string, GameObject> npcDic;

	[HideInInspector]
	public Transform player;

	NPCSpawner[] spawners;
	public SpawnPool npcPool;

	float npcDistance;
	public int maxActiveNPC = 10;
	int maxNPCs = 5;

	void Awake() {
		CreateDic();
        CreatePrefabPools(npcs);
	}

    /// <summary>
    /// Pools are created for the new prefabs only, before they are merged into npcs. The name
    /// lookup is then rebuilt from the merged array.
    /// </summary>
    public void AddDLC(GameObject[] npcs)
    {
        CreatePrefabPools(npcs);
        this.npcs = this.npcs.Concat(npcs).ToArray();

        CreateDic();
    }

    /// <summary>
    /// Keys are prefab names, so two prefabs with the same name make Add throw ArgumentException.
    /// </summary>
    public void CreateDic()
    {
        npcDic = new Dictionary<string, GameObject>();
        foreach (var npc in npcs)
        {
            npcDic.Add(npc.name, npc);
        }
    }

	void Start () {
		spawners = gameObject.GetComponentsInChildren<NPCSpawner>();
		player = GameObject.FindGameObjectWithTag("Player").transform;

		QualityChanged();

        if (npcs.Length > 0)
        {
		    StartCoroutine("EnableDisableRoutine");
        }
	}

	void CreatePrefabPools( GameObject[] npcs ) {
		if( npcPool == null ) {
			npcPool = PoolManager.Pools.Create( poolName );
		}

		for( int i = 0; i < npcs.Length; i++ ) {
			PrefabPool prefabPool = new PrefabPool( npcs[i].transform );
			prefabPool.cullDespawned = true;
			// Despawned instances above the maximum NPC count are culled, two per pass, after a
			// one-second delay.
			prefabPool.cullAbove = QualityManager.Instance.maxLimits.npcMaxCount;
			prefabPool.cullDelay = 1;
			prefabPool.cullMaxPerPass = 2;

			npcPool.CreatePrefabPool( prefabPool );
		}
	}

	/// <summary>
	/// The quality count is clamped to maxActiveNPC, so a quality value of 20 with the default 10
	/// allows 10.
	/// </summary>
	public void QualityChanged() {
		maxNPCs = QualityManager.Instance.CurrentQuality.npcMaxCount;
		if( maxNPCs > this.maxActiveNPC ) maxNPCs = this.maxActiveNPC;

		npcDistance = QualityManager.Instance.CurrentQuality.npcDistance;
	}

	public bool IsSpawnMore( Vector3 position ) {
		// Refuses when the pool count exceeds maxNPCs or the point lies within half of
		// npcDistance. With npcDistance 60, that is any point closer than 30 units to the player.
		if( npcPool.Count > maxNPCs || UT.SqrDistance( player.position, position ) < UT.Sqr( npcDistance * 0.5F ) ) return false;
		return true;
	}

	public bool IsSpawnBuyer( Vector3 position ) {
		if( UT.SqrDistance( player.position, position ) < UT.Sqr( npcDistance * 0.3F ) ) return false;
		return true;
	}

	public void SpawnNPCAt( Vector3 position ) {
		if( npcPool.Count < maxNPCs ) {
            // Random.Range with int arguments excludes the upper bound, so every index drawn is
            // valid.
            Transform instance = npcPool.Spawn(npcs[Random.Range(0, npcs.Length)]);
            if (instance == null) return;   //if max capacity, null will be returned

            NPC npc = instance.gameObject.GetComponent<NPC>();
            if (npc != null)
            {
                npc.Init(position);
            }
            else
            {
                DespawnNPC(instance);
            }
        }
	}

	public void DespawnNPC( Transform instance ) {
		npcPool.Despawn( instance );
	}

	#region Routines
	/// <summary>
	/// A spawner is disabled beyond npcDistance but only re-enabled inside npcDistance minus 10.
	/// With a distance of 60, it turns off past 60 and back on under 50, so it does not flicker at
	/// the boundary.
	/// </summary>
	IEnumerator EnableDisableRoutine() {
		while( true ) {
			Vector3 playerPosition = player.transform.position;
			for( int i = 0; i < spawners.Length; i++ ) {
				float sqrDistance = UT.SqrDistance( playerPosition, spawners[i].position );

				if( spawners[i].enabled ) {
					if( sqrDistance > UT.Sqr( npcDistance ) ) {
						spawners[i].enabled = false;
					}
				} else if( sqrDistance < UT.Sqr( npcDistance - 10F ) ) {
					spawners[i].enabled = true;
					spawners[i].Enable( this );
				}
			}
			yield return new WaitForSeconds( 0.5F );
		}
	}
	#endregion
}
