using UnityEngine;

/// <summary>
/// This class visualize the length of the wheel collider suspension.
/// </summary>
public class ITSWheelSize : MonoBehaviour
{
	void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		// Needs a WheelCollider on this object; the sphere shows its radius.
		Gizmos.DrawWireSphere(this.transform.position, ((WheelCollider)this.transform.GetComponent(typeof(WheelCollider))).radius);
	}
}
