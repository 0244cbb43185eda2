/*
 * Handles an item the player collects by walking into its trigger. At Start it sets a spinning
 * display going: a copy of the weapon prefab for weapon pickups, or else the first child. The
 * pickup only happens while the player is alive; it applies the effect for its type, then is
 * either disabled or destroyed.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;
using DarkTonic.MasterAudio;

public class PickupObject : MonoBehaviour {
	public Type type;
	public int amount;
	public Weapon weapon;
	public bool disableOnPickup;

	void Start() {
		if (type == Type.Weapon) {
			GameObject o = Instantiate(weapon.gameObject, transform.position + Vector3.up * 0.2f,
			                       Quaternion.Euler(new Vector3(-90, 0, 0)));
			o.transform.SetParent(transform);
			LeanTween.rotateAround(o, Vector3.up, 360f, 5f).setRepeat(-1);
		} else {
			Transform[] transforms = GetComponentsInChildren<Transform>();
			// GetComponentsInChildren puts this object's own transform at index 0, so index 1 is
			// the first child.
			if (transforms.Length > 1) { // first child w/ mesh.
				LeanTween.rotateAround(transforms[1].gameObject, Vector3.up, 360f, 5f).setRepeat(-1);
			}
		}
	}
	/// <summary>
	/// Sets the weapon and ammo after creation; the spinning copy is only made for a weapon pickup
	/// whose weapon is not null.
	/// </summary>
	public void Init(Weapon weapon, int ammo) {
		this.weapon = weapon;
		this.amount = ammo;
		if (type == Type.Weapon && weapon != null) {
			GameObject o = Instantiate(weapon.gameObject, transform.position + Vector3.up * 0.2f,
				Quaternion.Euler(new Vector3(-90, 0, 0)));
			o.transform.SetParent(transform);
			LeanTween.rotateAround(o, Vector3.up, 360f, 5f).setRepeat(-1);
		}
	}
	void OnTriggerEnter(Collider other) {
		if (other.tag == "Stoner" && !Manager.Instance.stoner.PlayerNPC.IsDead) {
			PickUp();
		}
	}
	void PickUp() {
		switch (type) {
		case Type.Cash:
			WL.Instance.Cash += amount;
			// Besides adding the cash, it adds the amount to the dialogue variable CashMade.
			DialogueLua.SetVariable("CashMade", DialogueLua.GetVariable("CashMade").AsInt + amount);
			MasterAudio.PlaySound3DAtTransformAndForget("pickup", transform);
			break;
		case Type.Weed:
			WL.Instance.Weed += amount;
			MasterAudio.PlaySound3DAtTransformAndForget("pickup", transform);
			break;
		// Ice and Checkpoint pickups only play a sound before being removed.
		case Type.Ice:
			MasterAudio.PlaySound3DAtTransformAndForget("pickup", transform);
			break;
		case Type.Health:
			MasterAudio.PlaySound3DAtTransformAndForget("pickup", transform);
			DrugInventory.Instance.AddDrug("Pills", amount);
			break;
		case Type.Weapon:
			MasterAudio.PlaySound3DAtTransformAndForget("pickup", transform);
			// Ammo given is the larger of the magazine size and amount: with a 30-round magazine,
			// an amount of 12 gives 30 and 45 gives 45. For melee it is just amount.
			int maxAmmo = 0;
			if (!weapon.melee) {
				maxAmmo = ((WeaponGunBase)weapon).magazineCapacity;
			}
			if (amount > maxAmmo) {
				maxAmmo = amount;
			}
			WeaponInventory.Instance.AddWeapon(weapon.name, 1, maxAmmo);
			break;
		case Type.Ammo:
			MasterAudio.PlaySound3DAtTransformAndForget("pickup", transform);
			// A count of 0 adds ammo to the weapon without adding another copy of it.
			WeaponInventory.Instance.AddWeapon(weapon.name, 0, amount);
			break;
		case Type.LevelUp:
			WL.Instance.Level += amount;
			MasterAudio.PlaySound3DAtTransformAndForget("pickup", transform);
			break;
		case Type.Checkpoint:
			MasterAudio.PlaySound3DAtTransformAndForget("ice", transform);
			break;
		}
		if (disableOnPickup) {
			gameObject.SetActive(false);
		} else {
			Destroy(gameObject);
		}
	}
	public enum Type {
		Cash,
		Weed,
		Ice,
		Health,
		Weapon,
		Ammo,
		LevelUp,
		Checkpoint
	}
}
