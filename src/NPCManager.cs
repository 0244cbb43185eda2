/*
 * Holds arrays of downtown and hood NPC prefabs assigned in the inspector.
 */
using UnityEngine;

public class NPCManager : dalreno.Singleton<NPCManager> 
{
	public GameObject[] downtownNPC;
	public GameObject[] hoodNPC;

	void Start()
	{
		GetDownloadableContent();
	}

	private void GetDownloadableContent()
	{
	}  

	void Update()
	{
		
	}
}
