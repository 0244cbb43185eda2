/*
 * A MonoBehaviour component whose Start and Update bodies contain no code.
 */
using UnityEngine;

public class UsableSelector : MonoBehaviour {

	void Start () {
	
	}
	
	void Update () {
	
	}
}
