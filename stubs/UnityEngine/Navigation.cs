// Stand-in for UnityEngine's navigation (the Unity 5 API, in namespace UnityEngine): the whole world
// counts as walkable mesh. A NavMeshAgent walks its object straight toward its destination at its speed
// each frame; NavMesh.CalculatePath answers the straight line.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class NavMeshAgent : Behaviour
	{
		static readonly List<NavMeshAgent> agents = new List<NavMeshAgent>();
		static NavMeshAgent() { Engine.UpdateHooks += Walk; Engine.ResetHooks += agents.Clear; }

		public float speed = 3.5f, radius = 0.5f, height = 2f;
		public int avoidancePriority = 50;
		Vector3 target;
		bool moving;

		public NavMeshAgent() { agents.Add(this); }

		public bool SetDestination(Vector3 target)
		{
			if (!isActiveAndEnabled)
			{
				Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
				return false;
			}
			this.target = target; moving = true;
			return true;
		}

		/// <summary>Toward the destination at full speed; zero once there.</summary>
		public Vector3 desiredVelocity
		{
			get { Vector3 to = target - transform.position; return moving && to.sqrMagnitude > 1e-6f ? to.normalized * speed : Vector3.zero; }
		}

		// After Update each frame: step toward the destination and face the way walked.
		static void Walk()
		{
			agents.RemoveAll(a => a.destroyed);
			foreach (NavMeshAgent a in agents.ToList())
			{
				if (!a.moving || !a.isActiveAndEnabled || a.go.IsPrefab) continue;
				Transform t = a.transform;
				Vector3 to = a.target - t.position, flat = new Vector3(to.x, 0f, to.z);
				float step = a.speed * Time.deltaTime;
				if (to.magnitude <= step) { t.position = a.target; a.moving = false; }
				else t.position += to.normalized * step;
				if (flat.sqrMagnitude > 1e-6f) t.rotation = Quaternion.LookRotation(flat);
			}
		}
	}

	public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

	public sealed class NavMeshPath
	{
		public Vector3[] corners = new Vector3[0];
		public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
	}

	public static class NavMesh
	{
		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			path.corners = new[] { sourcePosition, targetPosition };
			path.status = NavMeshPathStatus.PathComplete;
			return true;
		}
	}
}
