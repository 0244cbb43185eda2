/*
 * Invokes an inspector-set UnityEvent when the chosen moment comes: at Start, on destroy, or when
 * an object with an NPCPlayer component enters or leaves this object's trigger.
 */
using UnityEngine;

[AddComponentMenu("WL/ExecuteEvent")]
public class ExecuteEvent : MonoBehaviour
{
	public enum Init
	{
		OnAwake,
		OnDestroy,
		OnTriggerEnter,
		OnTriggerExit,
		OnMessage
	}

	public Init initialize = Init.OnAwake;
	public UnityEngine.Events.UnityEvent events;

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

	public void Process ()
	{
		// A null event list does nothing, and since Process is public, other scripts can call it
		// directly.
		if (events != null) {
			events.Invoke ();
		}
	}
}
