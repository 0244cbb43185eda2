/*
 * Tracks whether this object has been discovered, storing a 0/1 flag in ASS under "Discovered_"
 * plus the object's name. An undiscovered object hides its DMMapIcon and gets a trigger sphere of
 * discoveryRadius. When the Stoner or a player-driven traffic car enters that sphere, the icon is
 * shown, an alert names it, the trigger is removed and the flag is saved.
 */
using UnityEngine;
using dalreno;
using PixelCrushers.DialogueSystem;
using DMM;

public class Discoverable : MonoBehaviour
{
	public float discoveryRadius = 4f;
	int discovered = 0;

	SphereCollider trigger;

	void Start()
	{
		discovered = Singleton<ASS>.Instance.GetInt("Discovered_" + name, 0);
		if (discovered == 1)
		{
			OnDiscovered();
		}
		else
		{
			OnUndiscovered();
		}
	}

	void OnDiscovered()
	{
		DMMapIcon icon = GetComponent<DMMapIcon>();
		icon.enabled = true;

		if (trigger != null)
		{
			Destroy(trigger);
		}
	}

	void OnUndiscovered()
	{
		DMMapIcon icon = GetComponent<DMMapIcon>();
		icon.enabled = false;

		trigger = gameObject.AddComponent<SphereCollider>();
		trigger.radius = discoveryRadius;
		trigger.isTrigger = true;
	}

	void OnTriggerEnter(Collider other)
	{
		// For a TrafficCar collider, the AwesomeController is expected three parents up.
		if (other.tag == "Stoner" || (other.tag == "TrafficCar" && other.transform.parent.parent.parent.GetComponent<AwesomeController>().playerControlled))
		{
			OnDiscovered();
			DialogueManager.ShowAlert("Discovered " + GetComponent<DMMapIcon>().iconName + "!");
			//Notify user

			discovered = 1;
			OnSave();
		}
	}

	void OnSave()
	{
		Singleton<ASS>.Instance.SetInt("Discovered_" + name, discovered);
	}
}
