/*
 * When a collider not tagged Stoner enters, disables its StonerController if it has one and, if
 * disableIcons is set, destroys its DMMapIcon components.
 */
using UnityEngine;
using DMM;
public class DisableControllerTrigger : MonoBehaviour {
	public bool disableIcons;
	void OnTriggerEnter(Collider other) {
		if (other.tag != ("Stoner")) {

			StonerController sc = other.GetComponent<StonerController>();
			if (sc != null) sc.EnableController(false);

			if (disableIcons) {
				DMMapIcon[] mi = other.gameObject.GetComponentsInChildren<DMMapIcon>();
				foreach (DMMapIcon d in mi) {
					Destroy(d);
				}
			}
		}
	}
}
