/*
 * Dresses a body for its NPC: the weapon is set up for every NPC, while accessories and the
 * texture are only applied to non-players.
 */
using UnityEngine;

public class SetupBody : MonoBehaviour {
	public Texture npcTexture;
	public GameObject[] accessories;
	public GameObject weapon;
	[HideInInspector]
	public NPC npc;
	public void Setup(NPC npc) {
		this.npc = npc;
		// Combat setup runs before the player check, so the player gets a weapon too but keeps its
		// own look.
		SetupCombat(npc);
		if (npc.isPlayer) {
			return;
		}
		foreach (GameObject g in accessories) {
			g.SetActive(true);
		}
		SkinnedMeshRenderer[] renderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach (SkinnedMeshRenderer r in renderers) {
			r.material.mainTexture = npcTexture;
		}
	}
	void SetupCombat(NPC npc) {
		if (weapon != null) {
			Weapon w = Instantiate(weapon).GetComponent<Weapon>();
			w.Setup(npc);
			// The new weapon goes through the combat component if there is one; otherwise it is
			// assigned to the NPC directly.
			if (npc.combat != null) {
				npc.combat.SetWeapon(w);	
			} else {
				npc.weapon = w;
			}
		}
	}
}
