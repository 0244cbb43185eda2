/*
 * Holds the wearable outfits. Start loads each outfit's owned flag from "Outfit_" plus its ID,
 * matches textures by name, and wears the saved outfit, or the first one if none is saved.
 * SetOutfit swaps accessories, applies the texture to every skinned mesh under dude, saves
 * ownership and the current choice, then sets the player's gang and passes it on to the crew.
 * While enabled, SetOutfit and SetGang can be called from dialogue Lua.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;
using dalreno;

public class OutfitInventory : Singleton<OutfitInventory>
{
	public GameObject dude;
	public OutfitItem[] outfits;
	public Texture[] textures;

	[HideInInspector]
	public OutfitItem outfit;

	private GanglandManager.GangName prevGang;

	private void OnEnable()
	{
		Lua.RegisterFunction("SetOutfit", this, typeof(OutfitInventory).GetMethod("SetOutfit"));
		Lua.RegisterFunction("SetGang", this, typeof(OutfitInventory).GetMethod("SetGang"));
	}

	private void OnDisable()
	{
		Lua.UnregisterFunction("SetOutfit");
		Lua.UnregisterFunction("SetGang");
	}

	private void Start()
	{
		foreach(OutfitItem o in outfits)
		{
			o.owned = Singleton<ASS>.Instance.GetInt("Outfit_" + o.ID, 0);

			for (int i = 0; i < textures.Length; i++)
			{
				if(textures[i].name == o.ID)
				{
					o.texture = textures[i];
				}
			}
		}

		// The saved outfit ID is read with the first outfit's ID as the default.
		SetOutfit(Singleton<ASS>.Instance.GetString("Outfit", outfits[0].ID));
	}

	private OutfitItem GetOutfit(string id)
	{
		for (int i = 0; i < outfits.Length; i++)
		{
			if(outfits[i].ID == id)
			{
				return outfits[i];
			}
		}
		return null;
	}

	public void SetGang(string gangName)
	{
		if(string.IsNullOrEmpty(gangName))
		{
			// An empty or null name reverts the player to the current outfit's gang.
			Singleton<Manager>.Instance.stoner.PlayerNPC.settings.ownGangName = outfit.gangName;
		}
		else
		{
			foreach(Gang g in Singleton<GanglandManager>.Instance.gangs)
			{
				// Gangs are matched by the enum's string form; a name with no match leaves the
				// gang unchanged.
				if(g.gangName.ToString() == gangName)
				{
					Singleton<Manager>.Instance.stoner.PlayerNPC.settings.ownGangName = g.gangName;
				}
			}
		}
	}

	public void SetOutfit(string id)
	{
		OutfitItem o = GetOutfit(id);

		// An unknown ID, or an outfit with no texture, is ignored and the current outfit stays.
		if(o == null || o.texture == null)
		{
			return;
		}

		if(outfit != null)
		{
			// The previous outfit's accessories are hidden before the new ones are shown.
			EnableACC(outfit, false);
		}

		outfit = o;
		EnableACC(outfit, true);

		SkinnedMeshRenderer[] all = dude.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach(SkinnedMeshRenderer s in all)
		{
			s.material.mainTexture = outfit.texture;
		}

		// Wearing an outfit also marks it owned and saves that, so buying needs no separate
		// ownership step.
		outfit.owned = 1;
		Singleton<ASS>.Instance.SetInt("Outfit_" + outfit.ID, 1);
		Singleton<ASS>.Instance.SetString("Outfit", outfit.ID);

		Singleton<Manager>.Instance.stoner.PlayerNPC.settings.ownGangName = outfit.gangName;
		Singleton<CrewInventory>.Instance.OnGangChanged();
	}

	private void EnableACC(OutfitItem fit, bool enable)
	{
		foreach(GameObject g in fit.accessories)
		{
			g.SetActive(enable);
		}
	}

	public void RemoveInventory()
	{
		// Outfits with gang NONE are never marked unowned here.
		if(outfit != null && outfit.gangName != GanglandManager.GangName.NONE)
		{
			outfit.owned = 0;
			Singleton<ASS>.Instance.SetInt("Outfit_" + outfit.ID, outfit.owned);
		}
	}

	public void RestoreInventory()
	{
		if(outfit.gangName != GanglandManager.GangName.NONE)
		{
			outfit.owned = 1;
			Singleton<ASS>.Instance.SetInt("Outfit_" + outfit.ID, outfit.owned);
		}
	}

	public void CheckOutfit()
	{
		// Falls back to the first outfit when the worn one is no longer owned, for example after
		// RemoveInventory.
		if(outfit != null && outfit.owned < 1)
		{
			SetOutfit(outfits[0].ID);
		}
	}
}
