/*
 * In Awake, moves this object under parent while keeping its world pose, then optionally
 * deactivates it.
 */
using UnityEngine;

public class ParentTo : MonoBehaviour {

	public Transform parent;
	public bool disableOnAwake;
	void Awake ()
	{
		transform.SetParent(parent,true);
		if (disableOnAwake)
			gameObject.SetActive(false);
	}
}
