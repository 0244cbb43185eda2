/*
 * Swaps in a weapon when the player touches this pickup. If the held weapon has the same name,
 * only its bullets are topped up. Otherwise the held weapon is removed, and this pickup's weapon
 * moves to the player's right hand and is marked temporary.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;
using DarkTonic.MasterAudio;

/**
 * no longer in use. WeaponInventory.AddWeapon(bool temporary) used instead for pickups.
 */
public class PickupTemp : MonoBehaviour {
	public WeaponGunBase weapon;
	public bool disableOnPickup;
	public int ammo = 30;
	void Start() {
		Transform[] transforms = GetComponentsInChildren<Transform>();
		if (transforms.Length > 1) { // first child w/ mesh.
			LeanTween.rotateAround(transforms[1].gameObject, Vector3.up, 360f, 5f).setRepeat(-1);
		}
	}
	void OnTriggerEnter(Collider other) {
		if (other.tag == "Stoner" && !Manager.Instance.stoner.PlayerNPC.IsDead) {
			PickUp();
		}
	}
	void PickUp() {
		MasterAudio.PlaySound3DAtTransformAndForget("pickup", transform);
		Transform[] transforms = GetComponentsInChildren<Transform>();
		if (transforms.Length > 1) { // first child w/ mesh.
			// Stops the spin that Start set going on the first child.
			LeanTween.cancel(transforms[1].gameObject);
		}
		NPC npc = Manager.Instance.stoner.PlayerNPC;
		// Weapons are matched by object name, not by reference.
		if (npc.weapon.name == weapon.name) {
			npc.weapon.remainingBullets += ammo;
		} else {
			npc.weapon.Remove();
			weapon.transform.SetParent(npc.body.references.rightHand);
			weapon.Setup(npc);
			weapon.remainingBullets = ammo;
			weapon.temporary = true;
			npc.weapon = weapon;
		}
		WeaponInventory.Instance.UpdateUI();
		if (disableOnPickup) {
			gameObject.SetActive(false);
		} else {
			Destroy(gameObject);
		}
	}
}
