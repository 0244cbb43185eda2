// Stand-in for Final IK (RootMotion, RootMotion.FinalIK): BipedReferences (the bone transforms) and
// BipedIK with its aim, look-at and left-hand solvers as plain fields. No solving is done.
using System;
using UnityEngine;

namespace RootMotion
{
	[Serializable]
	public class BipedReferences
	{
		public Transform head, leftHand, rightHand, leftFoot, rightFoot;
	}
}

namespace RootMotion.FinalIK
{
	[Serializable]
	public class IKSolver
	{
		public float IKPositionWeight;
		public Transform target;
		public Transform transform;
	}

	[Serializable]
	public class BipedIKSolvers
	{
		public IKSolver aim = new IKSolver();
		public IKSolver lookAt = new IKSolver();
		public IKSolver leftHand = new IKSolver();
	}

	public class BipedIK : MonoBehaviour
	{
		public BipedIKSolvers solvers = new BipedIKSolvers();
	}
}
