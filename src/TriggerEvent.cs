/*
 * Forwards trigger enter and exit events to a SpawnerHelper, along with this object's name.
 */
using UnityEngine;

public class TriggerEvent : MonoBehaviour 
{
	public SpawnerHelper helper;

	void OnTriggerEnter(Collider collider)
	{
		if(helper != null)
		{
			helper.TriggerEnter(name, collider);
		}
	}

	void OnTriggerStay(Collider collider)
	{
	}

	void OnTriggerExit(Collider collider)
	{
		if(helper != null)
		{
			helper.TriggerExit(name, collider);
		}
	}
}
