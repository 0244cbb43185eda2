/*
 * Gives every listed NPC the same gang when the chosen event fires, such as at Start or when the
 * player enters the trigger, by writing gangName into each NPC's settings.
 */
using UnityEngine;

[AddComponentMenu("WL/SetGangNPC")]
public class SetGang : MonoBehaviour
{
	public enum Init
	{
		OnAwake,
		OnDestroy,
		OnTriggerEnter,
		OnTriggerExit,
		OnMessage
	}

	public GanglandManager.GangName gangName;
	public Init initialize = Init.OnAwake;
	public NPC[] npcs;
	
	void Start ()
	{
		if (initialize == Init.OnAwake)
		{
			Process ();
		}
	}
	
	void OnTriggerEnter (Collider other)
	{
		if (initialize == Init.OnTriggerEnter && other.GetComponent<NPCPlayer> () != null) 
		{
			Process ();
		}
	}
	
	void OnTriggerExit (Collider other)
	{
		if (initialize == Init.OnTriggerExit && other.GetComponent<NPCPlayer> () != null) 
		{
			Process ();
		}
	}
	
	void OnDestroy ()
	{
		if (initialize == Init.OnDestroy) 
		{
			Process ();
		}
	}
	
	public void Process ()
	{
		foreach (NPC npc in npcs)
		{
			// Each call overwrites the gang, and an empty array changes nothing.
			npc.settings.ownGangName = gangName;
		}
	}
}
