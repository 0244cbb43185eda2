/*
 * Places an NPC at a waypoint or sends it there when the chosen event fires. SetPosition re-inits
 * the NPC at the waypoint and copies the waypoint's rotation, while MoveTo asks a boss NPC to walk
 * there.
 */
using UnityEngine;

[AddComponentMenu("WL/MoveNPC")]
public class MoveNPC : MonoBehaviour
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
		SetPosition,
		MoveTo
	}

	public Init initialize = Init.OnAwake;
	public Type type = Type.MoveTo;

	public NPC npc;
	public Transform targetWaypoint;
	public bool waitForPlayer = false;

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
		switch (type) {
		case Type.SetPosition:
			SetPosition ();
			break;
		case Type.MoveTo:
			SetWaypoint ();
			break;
		}    
	}

	private void SetPosition ()
	{
		if (npc != null) {
			npc.Init (targetWaypoint.position);
			npc.gameObject.transform.rotation = targetWaypoint.rotation;  
		}
	}

	private void SetWaypoint ()
	{
		if (npc != null) {
			// MoveTo acts only on an NPCBoss; any other NPC type stays where it is.
			NPCBoss boss = npc as NPCBoss;
			if (boss != null) {
				if (waitForPlayer) {
					// With waitForPlayer set, the player object from QualityManager is passed as
					// the second argument; otherwise null is passed.
					boss.GoTo (targetWaypoint.gameObject, dalreno.Singleton<QualityManager>.Instance.Player.gameObject);
				} else {
					boss.GoTo (targetWaypoint.gameObject, null);
				}
			}
		}
	}
}
