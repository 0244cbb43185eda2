using UnityEngine;

/// <summary>
/// Drops pickups in the world: the prefab of the asked type (or the first one, retyped) is placed
/// with the amount the player gets on touching it.
/// </summary>
public class PickupManager : dalreno.Singleton<PickupManager>
{
	public PickupObject[] pickups;

	public void Spawn(Vector3 position, PickupObject.Type type, int amount)
	{
		PickupObject prefab = null;
		foreach (PickupObject p in pickups)
		{
			if (p.type == type)
			{
				prefab = p;
				break;
			}
		}
		if (prefab == null && pickups.Length > 0)
		{
			prefab = pickups[0];
		}
		if (prefab == null)
		{
			Debug.LogWarning("PickupManager has no pickup prefab for " + type);
			return;
		}

		GameObject o = Instantiate(prefab.gameObject, position, Quaternion.identity);
		PickupObject pickup = o.GetComponent<PickupObject>();
		pickup.type = type;
		pickup.amount = amount;
	}
}
