/*
 * Runs the onSave listeners and then Play.Instance.SaveGame, on a timer started in Start, on
 * demand, or after a delay.
 */
using UnityEngine;
using System.Collections;
using DarkTonic.MasterAudio;

public class SaveManager : dalreno.Singleton<SaveManager> 
{
	public float autoSaveFrequency = 15.0f; // in secs

	public delegate void OnSave();
	public OnSave onSave;	

	// Use this for initialization
	void Start () 
	{
		StartCoroutine ("AutoSave");
	}

	

	IEnumerator AutoSave()
	{
		while(gameObject.activeInHierarchy)
		{
			yield return new WaitForSeconds(autoSaveFrequency);
			Save();
		}
	}
	
	public void Save () 
	{
		// Cancels any pending SaveDelayed call so a direct save is not followed by a second one.
		CancelInvoke();
		
		if(onSave != null)
		{
			onSave ();
		}
		
		Play.Instance.SaveGame ();  
	}
	
	public void SaveDelayed(float delay)
	{
		CancelInvoke();
		Invoke("Save", delay);
	}
}
