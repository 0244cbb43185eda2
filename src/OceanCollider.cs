/*
 * Sets inWater on a ThirdPersonController while its collider overlaps this trigger and clears it
 * on exit; other colliders are ignored.
 */
using UnityEngine;

public class OceanCollider : MonoBehaviour {
	void OnTriggerEnter (Collider other)
	{
		ThirdPersonController tpc = other.GetComponent<ThirdPersonController> ();
		if (tpc != null) {
			tpc.inWater = true;
		}
	}
	
	void OnTriggerExit (Collider other)
	{
		ThirdPersonController tpc = other.GetComponent<ThirdPersonController> ();
		if (tpc != null) {
			tpc.inWater = false;
		}
	}
}
