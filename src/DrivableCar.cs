/*
 * Looks up a StonerController on colliders entering or leaving its trigger; on exit it also checks
 * whether InputR is outside Driving mode.
 */
using UnityEngine;
using dalreno;

public class DrivableCar : MonoBehaviour {

	void OnTriggerEnter (Collider other) {

		StonerController sc =  other.GetComponent<StonerController>();
		if (sc)
		{
		}
	}
	void OnTriggerExit (Collider other) {
		
		StonerController sc =  other.GetComponent<StonerController>();
		if (sc)
		{
			if(Singleton<InputR>.Instance.mode != InputR.Mode.Driving)
			{
			}
		}
	}

}
