using System;
using UnityEngine;

[AddComponentMenu("WL/HandleObjects")]
public class HandleObjects : MonoBehaviour
{
	public enum Init
	{
		OnAwake,
		OnDestroy,
		OnTriggerEnter,
		OnTriggerExit,
		OnMessage
	}

	public enum Type
	{
		Enable,
		Disable,
		Destroy
	}

	public Init initialize = Init.OnAwake;
	public Type type = Type.Enable;

	public float delay = 0f;
	public GameObject[] objects;

	public string[] names;

	void Start ()
	{
		if (initialize == Init.OnAwake) {
			Process ();
		}
	}

	void OnTriggerEnter (Collider other)
	{
		if (initialize == Init.OnTriggerEnter && other.GetComponent<NPCPlayer> () != null) {
			Process ();
		}
	}

	void OnTriggerExit (Collider other)
	{
		if (initialize == Init.OnTriggerExit && other.GetComponent<NPCPlayer> () != null) {
			Process ();
		}
	}

	void OnDestroy ()
	{
		if (initialize == Init.OnDestroy) {
			Process ();
		}
	}

	/// <summary>
	/// Each call schedules through Invoke, so firing twice within the delay acts twice.
	/// </summary>
	void Process ()
	{
		switch (type) {
		case Type.Enable:
			Invoke ("EnableObj", delay);
			break;
		case Type.Disable:
			Invoke ("DisableObj", delay);
			break;
		case Type.Destroy:
			Invoke ("DestroyObj", delay);
			break;
		}
	}

	void EnableObj ()
	{
		// Null entries in objects are skipped.
		for (int i = 0; i < objects.Length; i++) {
			if (objects [i] != null) {
				objects [i].SetActive (true);
			} 
		}
	}

	void DisableObj ()
	{
		for (int i = 0; i < objects.Length; i++) {
			if (objects [i] != null) {
				objects [i].SetActive (false);
			} 
		}
	}

	void DestroyObj ()
	{
		for (int i = 0; i < objects.Length; i++) {
			if (objects [i] != null) {
				Destroy (objects [i]);
			} 
		}

		// Lookup by name only happens when destroying, and GameObject.Find finds active objects
		// only.
		for (int i = 0; i < names.Length; i++) {
			if (names [i] != null) {
				GameObject obj = GameObject.Find (names [i]);
				if (obj != null) {
					Destroy (obj);
				}
			} 
		}
	}
}
