/*
 * Spawns gangsters at random waypoints of this object's WaypointRig once the player's WL level
 * reaches level. Start finds or creates the named SpawnPool and starts SpawnRoutine, and each
 * level-up restarts it. The routine spawns groups at unused waypoints until totalNumber gangsters
 * are registered or every waypoint has been used, then clears the used set and waits respawnTime.
 * The count only changes through RegisterGangster and UnRegisterGangster.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RAIN.Navigation.Waypoints;
using dalreno;

public class GangSpawner : MonoBehaviour
{
    public string poolName;
    public GameObject[] npcs;
    public int level;
    [HideInInspector]
    public Transform player;
    public int totalNumber = 10;
    public int groupSize = 1;
    public float respawnTime = 5;
    private WaypointRig wayRig;
    private PathologicalGames.SpawnPool npcPool;
    private IList<Waypoint> waypoints;
    private List<int> usedWaypoints = new List<int>();
    private List<NPCGangster> gangsterList = new List<NPCGangster>();
    private Waypoint lastWaypoint;
    /// <summary>
    /// True until the first fill completes, letting those spawns skip the count and distance
    /// checks.
    /// </summary>
    private bool preSpawn = true;
    
    void OnEnable()
    {
        Singleton<WL>.Instance.onLevelUp += SpawnGangsters;
    }
    
    void OnDisable()
    {
        Singleton<WL>.Instance.onLevelUp -= SpawnGangsters;
    }
    
    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
        PathologicalGames.PoolManager.Pools.TryGetValue(poolName, out npcPool);
        if (npcPool == null)
        {
            npcPool = PathologicalGames.PoolManager.Pools.Create(poolName);            
        }
        wayRig = this.GetComponent<WaypointRig>();
        waypoints = wayRig.WaypointSet.Waypoints;
        SpawnGangsters(Singleton<WL>.Instance.Level);
    }
    
    void SpawnGangsters(int curLevel)
    {
        if (npcs.Length > 0 && curLevel >= level)
        {
            StopCoroutine("SpawnRoutine");
            StartCoroutine("SpawnRoutine");
        }
    }
    
    IEnumerator SpawnRoutine()
    {
        while (true)
        {
            // Capping by waypoint count keeps GetSpawnPosition's reroll loop from spinning
            // forever; failed spawns still use up waypoints, so the loop ends.
            while (gangsterList.Count < totalNumber && usedWaypoints.Count < waypoints.Count)
            {
                GetSpawnPosition();
                Vector3 startPos = lastWaypoint.Position;
                for (int i = 0; i < groupSize; i++)
                {
                    SpawnAt(startPos);
                    yield return new WaitForSeconds(0.05f);
                    // Group members line up one unit apart along world forward.
                    startPos += Vector3.forward;
                }
            }
            preSpawn = false;
            usedWaypoints.Clear();
            yield return new WaitForSeconds(respawnTime);
        }
    }
    
    void GetSpawnPosition()
    {
        // Rerolls until it finds an unused index; the caller guarantees one exists.
        int i = Random.Range(0, waypoints.Count);
        while (usedWaypoints.Contains(i))
        {
            i = Random.Range(0, waypoints.Count);
        }
        usedWaypoints.Add(i);
        lastWaypoint = waypoints[i];
    }
    
    public void SpawnAt(Vector3 position)
    {
        // Reads as (count < totalNumber && far enough) || preSpawn; with npcDistance 60, the point
        // must lie outside the 50-unit range.
        if (gangsterList.Count < totalNumber && !Singleton<QualityManager>.Instance.IsWithinDistance(position, Singleton<QualityManager>.Instance.CurrentQuality.npcDistance - 10) || preSpawn)
        {
            Transform n = npcPool.Spawn(npcs[Random.Range(0, npcs.Length)]);
            n.GetComponent<NPCGangster>().Init(this, position, this.name);
            n.GetComponent<NPCSDN>().InitSim(position, this.name);
        }
    }
    
    public void RegisterGangster(NPCGangster gangster)
    {
        gangsterList.Add(gangster);
    }
    
    public void UnRegisterGangster(NPCGangster gangster)
    {
        gangsterList.Remove(gangster);
    }
}
