// Stand-in for the ImpactDeformable package: a hull that is told of impacts (by collisions, whose force
// counts what hit, or by a direct Impact call), records them as deformation and raises OnCrash with the
// impact force; Repair takes back a share of the deformation. No mesh is deformed.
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

	/// <summary>The force is the relative velocity, by the share of what hit: its mass against this body's, up
	/// to the whole (a car, or what does not move), so a person on foot barely dents a car.</summary>
	void OnCollisionEnter(Collision collision)
	{
		Rigidbody own = GetComponentInParent<Rigidbody>(), other = collision.rigidbody;
		float share = own != null && other != null && !other.isKinematic ? Mathf.Min(1f, other.mass / own.mass) : 1f;
		Impact(collision.relativeVelocity * share);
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
