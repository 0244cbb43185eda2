// Stand-in for RAIN AI: AIRig with its AI (a real key/value WorkingMemory, Motor, Kinematic, IsActive),
// EntityRig, MoveLookTarget, NavigationManager, and waypoint sets (WaypointRig, WaypointSet, Waypoint)
// with their graph (NavigationGraphNode, VectorPathNode). No behaviour trees: the AI does nothing by itself.
using System;
using System.Collections.Generic;
using UnityEngine;
using RAIN.Memory;
using RAIN.Motion;
using RAIN.Navigation.Graph;
using RAIN.Navigation.Waypoints;

namespace RAIN.Core
{
	public class AIRig : MonoBehaviour
	{
		// Not serialized: each rig (and each clone of a pooled rig) has its own AI and memory.
		AI ai;
		public AI AI => ai ?? (ai = new AI(this));
	}

	public class AI
	{
		public bool IsActive = true;
		public readonly WorkingMemory WorkingMemory = new WorkingMemory();
		public readonly Motor Motor = new Motor();
		public readonly Kinematic Kinematic;

		public AI(AIRig rig)
		{
			Kinematic = new Kinematic(rig);
		}
	}
}

namespace RAIN.Memory
{
	/// <summary>Named items with the type they were set as; a missing item reads as default.</summary>
	public class WorkingMemory
	{
		readonly Dictionary<string, KeyValuePair<Type, object>> items = new Dictionary<string, KeyValuePair<Type, object>>();

		public void SetItem<T>(string name, T value) { items[name] = new KeyValuePair<Type, object>(typeof(T), value); }
		public T GetItem<T>(string name) => items.TryGetValue(name, out KeyValuePair<Type, object> p) && p.Value is T t ? t : default(T);
		public bool ItemExists(string name) => items.ContainsKey(name);
		public Type GetItemType(string name) => items.TryGetValue(name, out KeyValuePair<Type, object> p) ? p.Key : null;
		public void RemoveItem(string name) { items.Remove(name); }
	}
}

namespace RAIN.Motion
{
	public class Motor
	{
		public float Speed = 1f;
		public float CloseEnoughDistance = 0.1f;
	}

	public class Kinematic
	{
		readonly Component body;
		public Kinematic(Component body) { this.body = body; }
		public Vector3 Position => body != null ? body.transform.position : Vector3.zero;
	}

	public class MoveLookTarget
	{
		public Vector3 VectorTarget;
		public float CloseEnoughDistance;
		public Vector3 Position => VectorTarget;
	}
}

namespace RAIN.Entities
{
	public class EntityRig : MonoBehaviour
	{
		Entity entity;
		public Entity Entity => entity ?? (entity = new Entity());
	}

	public class Entity
	{
		public GameObject Form;
		public bool IsActive = true;
	}
}

namespace RAIN.Navigation
{
	public class NavigationManager
	{
		public static readonly NavigationManager Instance = new NavigationManager();

		/// <summary>The set of the active WaypointRig whose object has this name, or null.</summary>
		public WaypointSet GetWaypointSet(string name)
		{
			foreach (WaypointRig rig in UnityEngine.Object.FindObjectsOfType<WaypointRig>())
				if (rig.name == name) return rig.WaypointSet;
			return null;
		}
	}
}

namespace RAIN.Navigation.Graph
{
	/// <summary>The graph of a waypoint set: node i is waypoint i, its out edges its connections.</summary>
	public class NavigationGraph
	{
		readonly WaypointSet set;
		public NavigationGraph(WaypointSet set) { this.set = set; }
		public NavigationGraphNode GetNode(int index) => new VectorPathNode(set, index);
	}

	public class NavigationGraphEdge
	{
		public NavigationGraphNode ToNode;
	}

	public abstract class NavigationGraphNode
	{
		public abstract int OutEdgeCount { get; }
		public abstract NavigationGraphEdge EdgeOut(int index);
	}

	public class VectorPathNode : NavigationGraphNode
	{
		readonly WaypointSet set;
		public readonly int NodeIndex;
		public VectorPathNode(WaypointSet set, int index) { this.set = set; NodeIndex = index; }
		public override int OutEdgeCount => set.Waypoints[NodeIndex].connections.Count;
		public override NavigationGraphEdge EdgeOut(int index) => new NavigationGraphEdge { ToNode = new VectorPathNode(set, set.Waypoints[NodeIndex].connections[index]) };
	}
}

namespace RAIN.Navigation.Waypoints
{
	public class WaypointRig : MonoBehaviour
	{
		[SerializeField] WaypointSet waypointSet = new WaypointSet();
		public WaypointSet WaypointSet => waypointSet;
	}

	/// <summary>The scene's waypoints (world positions); a network links them through each one's connections.</summary>
	[Serializable]
	public class WaypointSet
	{
		public List<Waypoint> Waypoints = new List<Waypoint>();
		public NavigationGraph Graph => new NavigationGraph(this);

		public int GetClosestWaypointIndex(Vector3 position)
		{
			int best = -1;
			float bestD = float.MaxValue;
			for (int i = 0; i < Waypoints.Count; i++)
			{
				float d = (Waypoints[i].position - position).sqrMagnitude;
				if (d < bestD) { bestD = d; best = i; }
			}
			return best;
		}
	}

	[Serializable]
	public class Waypoint
	{
		public Vector3 position;
		public float range = 1f;
		/// <summary>Indices of the waypoints this one leads to.</summary>
		public List<int> connections = new List<int>();
		public Vector3 Position => position;
	}
}
