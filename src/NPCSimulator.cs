/*
 * Keeps distant NPCs moving while their GameObjects are switched off, using a straight-line step
 * instead of their AI. Registered MovementData entries are visited one per physics step, in a pass
 * that starts every updateFrequency seconds. An active NPC farther than npcDistance plus 20 from
 * the player is copied into its MovementData and deactivated. An inactive one walks toward
 * waypoints until it is between npcDistance and npcDistance plus 10 with no collider nearby, and
 * then it is placed and reactivated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RAIN.Navigation.Waypoints;
using RAIN.Navigation;
using RAIN.Core;
using RAIN.Navigation.Graph;
using RAIN.Motion;
using dalreno;

public class NPCSimulator : Singleton<NPCSimulator>
{
	public AIRig aiRig;
	public LayerMask colliderLayer;
	public LayerMask deathCheckLayer;
	public Transform player;
	private AI ai;
	public float updateFrequency=0.5f;

	private List<MovementData> simulationList = new List<MovementData>();

	void Awake()
	{
		player = GameObject.FindGameObjectWithTag("Player").transform;
	}
	
	public void RegisterNPC(MovementData md)
	{
		simulationList.Add(md);
	}
	public void UnregisterNPC(MovementData md)
	{
		simulationList.Remove(md);
	}

	void Start()
	{
		ai = aiRig.AI;
		StartCoroutine("SimulationRoutine");
	}

	IEnumerator SimulationRoutine()
	{
		while(true)
		{
			yield return new WaitForSeconds(updateFrequency);

			// Count is re-read on every step, so NPCs registered or unregistered between yields
			// are seen in the same pass, and the fixed-update yield spreads one pass across
			// physics steps.
			int i=0;while(i<simulationList.Count)
			{
				Simulate(simulationList[i]);
				yield return new WaitForFixedUpdate();
				i++;
			}
		}
	}
	
	void Simulate(MovementData md)
	{

		if(md.transform.gameObject.activeInHierarchy)
		{
			IsSimulate(md);
		}
		else
		{
			if(IsRelease(md)){

			}else
			{
				SimulateMovement(md);
			}
		}
	}
	
	void SimulateMovement(MovementData md)
	{
		// A zero target means none is set; a new target is also chosen once the NPC is within
		// closeEnough of the current one.
		if(md.targetPosition==Vector3.zero || UT.SqrDistance(md.currentPosition,md.targetPosition) < UT.Sqr(md.closeEnough))
		{
			md.targetPosition = GetWaypoint(md);
		}

		// Until a waypoint resolves, the NPC stays put rather than heading for the origin.
		if(md.targetPosition!=Vector3.zero)
			md.currentPosition = Vector3.MoveTowards(md.currentPosition, md.targetPosition, md.movementSpeed);
		md.transform.position = md.currentPosition;

	}

	void IsSimulate(MovementData md)
	{
		if(UT.SqrDistance(md.transform.position,player.position) > UT.Sqr(Singleton<QualityManager>.Instance.CurrentQuality.npcDistance + 20f))
		{
			md.currentPosition = md.transform.position;
			// MoveTowards advances this many units per simulation step; for example, motor speed 2
			// with updateFrequency 0.5 gives 2 × 2.5 = 5 units.
			md.movementSpeed = md.npcSimulate.aiRig.AI.Motor.Speed * (2f+updateFrequency);
			md.closeEnough = md.npcSimulate.aiRig.AI.Motor.CloseEnoughDistance;
			md.transform.gameObject.SetActive(false);
		}

	}

	bool IsRelease(MovementData md)
	{
		float d=UT.SqrDistance(md.currentPosition,player.position);
		// With npcDistance 50, release happens only between 50 and 60 units from the player. An
		// inactive NPC that is already closer than 50 is not released and keeps simulating.
		if(d<UT.Sqr(Singleton<QualityManager>.Instance.CurrentQuality.npcDistance + 10f) && d>UT.Sqr(Singleton<QualityManager>.Instance.CurrentQuality.npcDistance) && IsClear(md))
		{
			md.transform.position = md.currentPosition;

			// Waypoint state and the AI's targetPath memory are cleared, so both the AI and any
			// later simulation choose a fresh route.
			md.currentWaypoint=-1;
			md.lastWaypoint=-1;
			md.targetPosition = Vector3.zero;
			md.npcSimulate.aiRig.AI.WorkingMemory.RemoveItem("targetPath");
			md.transform.gameObject.SetActive(true);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Release is refused while any collider on colliderLayer lies within 1 unit of the point where
	/// the NPC would appear.
	/// </summary>
	bool IsClear(MovementData md)
	{
		Collider[] colliders = Physics.OverlapSphere(md.currentPosition, 1f,colliderLayer);
		return colliders.Length==0;
	}
	
	public Vector3 GetWaypoint(MovementData md)
	{
	
		// The network name is resolved through this simulator's own AI working memory, not through
		// the NPC's memory.
		WaypointSet waypointSet = GetWaypointSetFromExpression(md);
		if (waypointSet == null)
		{
			return Vector3.zero;
		}

	
		if (waypointSet != md.lastWaypointSet)
		{
			md.lastWaypoint = -1;
			md.currentWaypoint = -1;
			md.lastWaypointSet = waypointSet;
		}
		
	
		// The first call on a set starts at the waypoint nearest the NPC's simulated position.
		if (md.currentWaypoint == -1)
		{
		
		
			md.currentWaypoint = waypointSet.GetClosestWaypointIndex(md.currentPosition);
			
			if (md.currentWaypoint < 0)
			{
			
			
				return Vector3.zero;
			}
			
		
			md.moveTarget.VectorTarget = waypointSet.Waypoints[md.currentWaypoint].position;
			md.moveTarget.CloseEnoughDistance = Mathf.Max(waypointSet.Waypoints[md.currentWaypoint].range,md.closeEnough);
						
			return md.moveTarget.Position;
		}
		else if(md.patrol)
		{
			// Patrol mode walks the set in index order, advancing only when the NPC is within
			// closeEnough and wrapping to 0 after the last waypoint.
			if(waypointSet.Waypoints.Count>0 && UT.SqrDistance(md.currentPosition,waypointSet.Waypoints[md.currentWaypoint].Position) < UT.Sqr(md.closeEnough))
			{
				md.currentWaypoint++;
				if(md.currentWaypoint >= waypointSet.Waypoints.Count)
				{
					md.currentWaypoint = 0;
				}
			}
			
		}
		else
		{
		
		
			NavigationGraphNode currentNode = waypointSet.Graph.GetNode(md.currentWaypoint);
			if (currentNode.OutEdgeCount > 0)
			{
			
			
				// Candidates are the distinct out-neighbours other than the waypoint just left.
				// When the only exit leads back, the first edge is taken anyway.
				List<int> candidateList = new List<int>();
				for (int i = 0; i < currentNode.OutEdgeCount; ++i)
				{
				
				
					int nodeIndex = ((VectorPathNode)currentNode.EdgeOut(i).ToNode).NodeIndex;
					if (nodeIndex != md.lastWaypoint && !candidateList.Contains(nodeIndex))
					{
					
					
						candidateList.Add(nodeIndex);
					}
				}
				
			
				md.lastWaypoint = md.currentWaypoint;
				if (candidateList.Count == 0)
				{
				
				
					md.currentWaypoint = ((VectorPathNode)currentNode.EdgeOut(0).ToNode).NodeIndex;
				}
				else
				{
				
				
					md.currentWaypoint = candidateList[Random.Range(0, candidateList.Count)];
				}
			}
	
		
		}
		
	
		md.moveTarget.VectorTarget = waypointSet.Waypoints[md.currentWaypoint].position;
		md.moveTarget.CloseEnoughDistance = Mathf.Max(waypointSet.Waypoints[md.currentWaypoint].range,md.closeEnough);
				
		return md.moveTarget.Position;
	}
	
	/// <summary>
	/// A name held in working memory is resolved by the type of the stored item. A WaypointRig
	/// gives its set, a WaypointSet is used directly, a GameObject gives the set of a WaypointRig
	/// in its children, and any other type is read as a set name. A name not held in memory is
	/// looked up as a set name itself, and a null name gives null.
	/// </summary>
	private WaypointSet GetWaypointSetFromExpression(MovementData md)
	{

		WaypointSet waypointNetworkSet = null;
		if (md.waypointNetwork != null)
		{
			string ex = md.waypointNetwork;

			if (ai.WorkingMemory.ItemExists(ex))
			{
				System.Type itemType = ai.WorkingMemory.GetItemType(ex);
				
			
				if ((itemType == typeof(WaypointRig)) || (itemType.IsSubclassOf(typeof(WaypointRig))))
				{
				
					WaypointRig item = ai.WorkingMemory.GetItem<WaypointRig>(ex);
					if (item != null)
					{
						waypointNetworkSet = item.WaypointSet;
					}
				}
				else if ((itemType == typeof(WaypointSet)) || (itemType.IsSubclassOf(typeof(WaypointSet))))
				{
					waypointNetworkSet = ai.WorkingMemory.GetItem<WaypointSet>(ex);
				}
				else if (itemType == typeof(GameObject))
				{
				
					GameObject item = ai.WorkingMemory.GetItem<GameObject>(ex);
					if (item != null)
					{
					
						WaypointRig rig = item.GetComponentInChildren<WaypointRig>();
						if (rig != null)
						{
							waypointNetworkSet = rig.WaypointSet;
						}
					}
				}
				else
				{
					string waypointSetName = ai.WorkingMemory.GetItem<string>(ex);
					if (!string.IsNullOrEmpty(waypointSetName))
					{
						waypointNetworkSet = NavigationManager.Instance.GetWaypointSet(waypointSetName);
					}
				}
			}
			else if (!string.IsNullOrEmpty(ex))
			{
				waypointNetworkSet = NavigationManager.Instance.GetWaypointSet(ex);
			}
		}
		return waypointNetworkSet;
	}
}
