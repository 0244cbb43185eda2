/*
 * Forwards each SaveManager save event as an OnSave message to this GameObject's components, or
 * also to its children when broadcast is set.
 */
using UnityEngine;
using dalreno;

public class AutoSave : MonoBehaviour 
{
	public bool broadcast;

	void Start()
	{
		Singleton<SaveManager>.Instance.onSave += new SaveManager.OnSave(Save);
	}
	
	void OnDestroy()
	{
		Singleton<SaveManager>.Instance.onSave -= new SaveManager.OnSave(Save);
	}
	
	void Save()
	{
		if(!broadcast)
		{
			gameObject.SendMessage ("OnSave", SendMessageOptions.DontRequireReceiver);
		}else
		{
			gameObject.BroadcastMessage ("OnSave", SendMessageOptions.DontRequireReceiver);
		}
	}
}
