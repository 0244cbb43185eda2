// Stand-in for the traffic system package: TrafficSystem (the registry of driving vehicles and the
// global speed settings), road pieces holding nodes that the scene links to each other, traffic
// lights that cycle green, yellow, red and hand themselves to cars entering their trigger, and
// intersections.
using System.Collections.Generic;
using UnityEngine;

public class TrafficSystem : MonoBehaviour
{
	public enum DriveSide { LEFT, RIGHT }
	public enum RoadType { NORMAL, CHANGE_LANE }

	public static TrafficSystem Instance;
	public float m_randVehicleVelocityMin = 5f;
	public float m_randVehicleVelocityMax = 10f;
	public float m_globalSpeedVariation = 1f;
	public float m_globalLanePosVariation = 0f;
	public List<AwesomeTrafficAI> m_vehicles = new List<AwesomeTrafficAI>();

	static TrafficSystem() { Engine.ResetHooks += () => Instance = null; }

	void Awake()
	{
		Instance = this;
	}

	public void RegisterVehicle(AwesomeTrafficAI vehicle)
	{
		if (!m_vehicles.Contains(vehicle)) m_vehicles.Add(vehicle);
	}

	public void UnRegisterVehicle(AwesomeTrafficAI vehicle)
	{
		m_vehicles.Remove(vehicle);
	}
}

/// <summary>A road piece: its nodes are the TrafficSystemNodes under it.</summary>
public class TrafficSystemPiece : MonoBehaviour
{
	public TrafficSystemNode GetRandomNode()
	{
		TrafficSystemNode[] nodes = GetComponentsInChildren<TrafficSystemNode>();
		if (nodes.Length == 0) return null;
		return nodes[Random.Range(0, nodes.Length)];
	}
}

/// <summary>A point on a lane; the scene links it to the nodes a car may drive to next.</summary>
public class TrafficSystemNode : MonoBehaviour
{
	public TrafficSystem.DriveSide m_driveSide = TrafficSystem.DriveSide.RIGHT;
	public TrafficSystem.RoadType m_roadType = TrafficSystem.RoadType.NORMAL;
	public bool m_isPrimary = true;
	public float m_speedLimit = 10f;
	public List<TrafficSystemNode> m_connectedNodes = new List<TrafficSystemNode>();
	/// <summary>Nodes in the next lane, taken with the vehicle's m_randomLaneChange chance.</summary>
	public List<TrafficSystemNode> m_connectedChangeLaneNodes = new List<TrafficSystemNode>();

	public TrafficSystemPiece Parent => GetComponentInParent<TrafficSystemPiece>();

	public float GetSpeedLimit()
	{
		return m_speedLimit;
	}

	/// <summary>A random linked node (never <paramref name="exclude"/>); a lane change when
	/// <paramref name="checkLaneChange"/> and the vehicle's chance allow it; null at a dead end.</summary>
	public TrafficSystemNode GetNextNode(AwesomeTrafficAI vehicle, bool checkLaneChange, TrafficSystemNode exclude = null)
	{
		List<TrafficSystemNode> from = m_connectedNodes;
		if (checkLaneChange && vehicle != null && Live(m_connectedChangeLaneNodes, exclude).Count > 0 && Random.value < vehicle.m_randomLaneChange)
			from = m_connectedChangeLaneNodes;
		List<TrafficSystemNode> nodes = Live(from, exclude);
		if (nodes.Count == 0) return null;
		return nodes[Random.Range(0, nodes.Count)];
	}

	static List<TrafficSystemNode> Live(List<TrafficSystemNode> nodes, TrafficSystemNode exclude)
	{
		return nodes.FindAll(n => n != null && n != exclude);
	}
}

public class TrafficSystemIntersection : MonoBehaviour
{
	public enum IntersectionSystem { SINGLE, DUAL }

	public IntersectionSystem m_intersectionSystem = IntersectionSystem.SINGLE;
}

/// <summary>A light with a trigger: cycles green, yellow, red over time and assigns itself to each car
/// that enters its trigger.</summary>
public class TrafficSystemTrafficLight : MonoBehaviour
{
	public enum Status { GREEN, YELLOW, RED }

	public Status m_status = Status.GREEN;
	public TrafficSystemIntersection m_intersection;
	public bool m_turnLeftAnytime = false;
	public bool m_ignoreCanFitAcrossIntersectionCheck = false;
	public float m_greenTime = 25f;
	public float m_yellowTime = 5f;
	public float m_redTime = 30f;
	float m_timer;

	void Awake()
	{
		if (m_intersection == null) m_intersection = GetComponentInParent<TrafficSystemIntersection>();
	}

	void Update()
	{
		m_timer += Time.deltaTime;
		float duration = m_status == Status.GREEN ? m_greenTime : m_status == Status.YELLOW ? m_yellowTime : m_redTime;
		if (m_timer < duration) return;
		m_timer -= duration;
		m_status = m_status == Status.GREEN ? Status.YELLOW : m_status == Status.YELLOW ? Status.RED : Status.GREEN;
	}

	public bool IgnoreCanFitAcrossIntersectionCheck()
	{
		return m_ignoreCanFitAcrossIntersectionCheck;
	}

	void OnTriggerEnter(Collider other)
	{
		AwesomeTrafficAI vehicle = other.GetComponentInParent<AwesomeTrafficAI>();
		if (vehicle != null) vehicle.AssignTrafficLight(this);
	}
}
