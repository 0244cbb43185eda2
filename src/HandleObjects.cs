/*
 * Enables, disables or destroys a list of GameObjects when the chosen event fires, with an
 * optional delay. Start, the trigger callbacks and OnDestroy all go to Process. Process schedules
 * one of the three action methods by name through Invoke, except in the OnDestroy case, where it
 * calls the method directly. Destroying can also reach extra objects that are looked up by name.
 */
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

	/// <summary>
	/// Only DestroyObj reads these names; enabling and disabling ignore them.
	/// </summary>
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
	/// Each call schedules through Invoke, so firing twice within the delay acts twice. On destroy
	/// the action runs at once, without the delay: a component being destroyed runs no Invoke.
	/// </summary>
	void Process ()
	{
		switch (type) {
		case Type.Enable:
			if (initialize == Init.OnDestroy) {
				EnableObj ();
			} else {
				Invoke ("EnableObj", delay);
			}
			break;
		case Type.Disable:
			if (initialize == Init.OnDestroy) {
				DisableObj ();
			} else {
				Invoke ("DisableObj", delay);
			}
			break;
		case Type.Destroy:
			if (initialize == Init.OnDestroy) {
				DestroyObj ();
			} else {
				Invoke ("DestroyObj", delay);
			}
			break;
		}
	}

	void EnableObj ()
	{
		// Null entries are skipped, and so are objects already destroyed, because Unity compares a
		// destroyed object equal to null.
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

		for (int i = 0; i < names.Length; i++) {
			if (names [i] != null) {
				// GameObject.Find returns only active objects, so an inactive object with this
				// name is left alone. If several objects share the name, only the first one found
				// is destroyed.
				GameObject obj = GameObject.Find (names [i]);
				if (obj != null) {
					Destroy (obj);
				}
			} 
		}
	}
}
