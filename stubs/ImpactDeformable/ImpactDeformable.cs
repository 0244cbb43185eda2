// Stand-in for the ImpactDeformable package: a hull that is told of impacts (by collisions or by a
// direct Impact call), records them as deformation and raises OnCrash with the impact force; Repair
// takes back a share of the deformation. No mesh is deformed.
using UnityEngine;

public class ImpactDeformable : MonoBehaviour
{
	public delegate void CrashHandler(ImpactDeformable impactDeformable, Vector3 force);

	public event CrashHandler OnCrash;
	public float Hardness = 1f;
	public MeshFilter meshFilter;
	/// <summary>Sum of the impact forces' magnitudes not yet repaired.</summary>
	public float Deformation;

	public MeshFilter MeshFilter => meshFilter != null ? meshFilter : GetComponentInChildren<MeshFilter>();

	void OnCollisionEnter(Collision collision)
	{
		Impact(collision.relativeVelocity);
	}

	public void Impact(Vector3 force)
	{
		Deformation += force.magnitude / Hardness;
		if (OnCrash != null) OnCrash(this, force);
	}

	/// <summary>Repairs the given share (0 to 1) of the deformation.</summary>
	public void Repair(float amount)
	{
		Deformation *= 1f - Mathf.Clamp01(amount);
	}
}
