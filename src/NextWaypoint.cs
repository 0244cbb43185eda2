/*
 * Chooses the next waypoint for a RAIN AI wandering a waypoint network. The walk state (the
 * current set and the current and previous waypoint) lives in this singleton, so every caller
 * shares one walk. The first call after the set changes returns the waypoint nearest the AI. Later
 * calls move to a random neighbour in the set's graph, avoiding the one just left when another
 * choice exists. Vector3.zero is returned when no set or waypoint is found.
 */
using UnityEngine;
using System.Collections.Generic;
using RAIN.Navigation.Waypoints;
using RAIN.Navigation;
using RAIN.Core;
using RAIN.Navigation.Graph;
using RAIN.Motion;
using dalreno;

public class NextWaypoint : Singleton<NextWaypoint>
{

	/// <summary>
	/// Either a working-memory variable name or a waypoint set name; GetWaypointSetFromExpression
	/// resolves it.
	/// </summary>
	public string WaypointNetwork;


	private WaypointSet lastWaypointSet;		
	private MoveLookTarget moveTarget = new MoveLookTarget();
	/// <summary>
	/// -1 means no waypoint has been chosen yet in the current set.
	/// </summary>
	private int currentWaypoint = -1;
	private int lastWaypoint = -1;

	public Vector3 GetWaypoint(AI ai)
	{
	
		WaypointSet waypointSet = GetWaypointSetFromExpression(ai);
		if (waypointSet == null)
		{
			return Vector3.zero;
		}

	
		if (waypointSet != lastWaypointSet)
		{
			lastWaypoint = -1;
			currentWaypoint = -1;
			lastWaypointSet = waypointSet;
		}
		
	
		if (currentWaypoint == -1)
		{
		
		
			currentWaypoint = waypointSet.GetClosestWaypointIndex(ai.Kinematic.Position);
			
			if (currentWaypoint < 0)
			{
			
			
				return Vector3.zero;
			}
			
		
			moveTarget.VectorTarget = waypointSet.Waypoints[currentWaypoint].position;
			moveTarget.CloseEnoughDistance = Mathf.Max(waypointSet.Waypoints[currentWaypoint].range,ai.Motor.CloseEnoughDistance);
						
			return moveTarget.Position;
		}
		
	
		// A node with no out-edges keeps the current waypoint, so the same target is returned
		// again.
		NavigationGraphNode currentNode = waypointSet.Graph.GetNode(currentWaypoint);
        if (currentNode.OutEdgeCount > 0)
        {
        
        
			// Duplicate edges to the same node count once, so each neighbour has equal odds.
			List<int> candidateList = new List<int>();
			for (int i = 0; i < currentNode.OutEdgeCount; ++i)
			{
			
			
			    int nodeIndex = ((VectorPathNode)currentNode.EdgeOut(i).ToNode).NodeIndex;
			    if (nodeIndex != lastWaypoint && !candidateList.Contains(nodeIndex))
			    {
			    
			    
			        candidateList.Add(nodeIndex);
			    }
			}
			
		
			lastWaypoint = currentWaypoint;
		    if (candidateList.Count == 0)
		    {
		    
		    
		        // A dead end whose only exit is the previous waypoint sends the AI back along it.
		        currentWaypoint = ((VectorPathNode)currentNode.EdgeOut(0).ToNode).NodeIndex;
		    }
		    else
		    {
		    
		    
		        currentWaypoint = candidateList[Random.Range(0, candidateList.Count)];
		    }
        }
        
	
		moveTarget.VectorTarget = waypointSet.Waypoints[currentWaypoint].position;
		moveTarget.CloseEnoughDistance = Mathf.Max(waypointSet.Waypoints[currentWaypoint].range,ai.Motor.CloseEnoughDistance);
				
		return moveTarget.Position;
	}
	
	/// <summary>
	/// Resolves WaypointNetwork the same way NPCSimulator does, but through the given AI's memory.
	/// </summary>
	private WaypointSet GetWaypointSetFromExpression(AI ai)
	{

		WaypointSet waypointNetworkSet = null;
		if (WaypointNetwork != null)
		{
			string ex = WaypointNetwork;
		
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
