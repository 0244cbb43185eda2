/*
 * After the given number of seconds of scaled frame time, activates and deactivates the listed
 * objects.
 */
using UnityEngine;
using System.Collections;

public class OnTimerActivate : MonoBehaviour {

	public float time;

	public GameObject[] activateObjects;
	public GameObject[] deactivateObjects;
	void Start ()
	{
		StartCoroutine ("Timer");
	}
	IEnumerator Timer ()
	{
		// Counts down once per frame and consumes the time field; zero or less switches the
		// objects immediately, from Start.
		while (time > 0) {
			time -= Time.deltaTime;
			yield return null;
		}
		ActivateDeactivate ();
	}
	void ActivateDeactivate ()
	{
		foreach (GameObject activate in activateObjects) {
			activate.SetActive (true);
		}
		foreach (GameObject deactivate in deactivateObjects) {
			deactivate.SetActive (false);
		}
	}
}
