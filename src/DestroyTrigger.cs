/*
 * Destroys this GameObject when a collider with a listed tag enters its trigger.
 */
using System.Collections.Generic;
using UnityEngine;

public class DestroyTrigger : MonoBehaviour {

	public List<string> tags;

	void OnTriggerEnter (Collider other)
	{
		if (tags.Contains(other.tag)) {
			Destroy(gameObject);
		}
	}
}
