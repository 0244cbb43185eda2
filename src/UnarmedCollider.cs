/*
 * Builds the box collider for an unarmed hit and passes its contacts to the WeaponUnarmed set
 * through SetWeapon. Setup ignores collisions with the owner's body collider and leaves the box
 * disabled, so it hits nothing until something enables it. Contacts are dropped until both the NPC
 * and the weapon are set.
 */
using UnityEngine;

public class UnarmedCollider : MonoBehaviour {
	public BoxCollider collider;
	Rigidbody rigid;
	NPC npc;
	WeaponUnarmed weapon;
	public UnarmedCollider Setup(NPC thisNPC, Vector3 center, Vector3 size, bool isTrigger) {
		npc = thisNPC;
		gameObject.layer = 25;

		collider = gameObject.AddComponent<BoxCollider>();
		collider.center = center;
		collider.size = size;
		collider.isTrigger = isTrigger;
		Physics.IgnoreCollision(npc.bodyCollider, collider);
		collider.enabled = false;
		tag = "Melee";
		// Returning this allows Setup to be chained onto AddComponent.
		return this;
	}
	
	public void SetWeapon(WeaponUnarmed weapon) {
		this.weapon = weapon;
	}
	void OnCollisionEnter(Collision collision) {
		if (npc == null || weapon == null) {
			return;
		}
		weapon.OnCollisionEnter(collision);
	}
	void OnTriggerEnter(Collider other) {
		if (npc == null || weapon == null) {
			return;
		}
		weapon.OnTriggerEnter(other);
	}
}
