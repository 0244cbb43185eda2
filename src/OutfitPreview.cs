/*
 * Applies an outfit's texture to every skinned mesh under body and shows only the accessories
 * whose names match the outfit's.
 */
using UnityEngine;

public class OutfitPreview : MonoBehaviour {

	public GameObject body;
	public GameObject[] accessories;
	public GameObject briefcase,phone,blunt;

	OutfitItem outfit;

	// Use this for initialization
	void Start () {
		// If no outfit has been previewed before Start, shows the inventory's current outfit.
		if (outfit == null) {
			PreviewOutfit(OutfitInventory.Instance.outfit);
		}

	}
	
	public void PreviewOutfit (OutfitItem outfit)
	{
		if (outfit == null)
			return;

		this.outfit = outfit;
		SkinnedMeshRenderer[] meshes = body.GetComponentsInChildren<SkinnedMeshRenderer> ();
		foreach (var mesh in meshes) {
			mesh.material.mainTexture = outfit.texture;
		}
		//turn off any accessories
		foreach (var obj in accessories) {
			// Hiding all of them first stops accessories from a previous outfit staying visible.
			obj.SetActive(false);	
		}
		if (outfit.accessories != null) {
			foreach (var accessory in outfit.accessories) {
				foreach (var obj in accessories) {
					if (accessory.name == obj.name) {
						obj.SetActive(true);
					}
				}
			}
		}
	}
}
