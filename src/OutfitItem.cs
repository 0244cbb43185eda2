/*
 * Runs an outfit's market entry. Its ID is the texture name, which links it to OutfitInventory and
 * the save keys. An owned outfit shows WORN (disabled) or WEAR IT. Buying charges the price and
 * wears the outfit at once through SetOutfit, which also marks it owned. Wearing is refused while
 * the player's x position is above 100.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using dalreno;

public class OutfitItem : MarketItem
{
	[Header("ITEM DATA")]
	public GameObject[] accessories;
	public Texture texture;
	public GanglandManager.GangName gangName;

	private MarketUI market;

	public string ID
	{
		get
		{
			// Throws if texture is unassigned, so every outfit needs one.
			return texture.name;
		}
	}

	public override void SetupStatBars(MarketUI market)
	{
		// The base call hides all stat bars; this entry only changes the title.
		base.SetupStatBars(market);
		market.title.text = title + " ATTIRE";
	}

	public override void SetBuyText(BuyButton buyButton)
	{
		if(owned > 0)
		{
			if(Singleton<OutfitInventory>.Instance.outfit == this)
			{
				buyButton.actionText.text = "WORN";
				buyButton.required.SetActive(false);
				buyButton.price.SetActive(false);
				buyButton.button.interactable = false;
			}
			else
			{
				buyButton.actionText.text = "WEAR IT";
				buyButton.required.SetActive(false);
				buyButton.price.SetActive(false);
				buyButton.button.interactable = true;
			}
		}
		else
		{
			buyButton.actionText.text = "BUY NOW!";
		}
	}

	public override void Setup3DPreview(MarketUI market)
	{
		base.Setup3DPreview(market);

		this.market = market;

		// Expects an Animator under the preview anchor.
		market.anchor.GetComponentInChildren<Animator>().SetTrigger("IDLE");

		OutfitPreview outfitPreview = market.anchor.GetComponentInChildren<OutfitPreview>();
		if(outfitPreview != null)
		{
			outfitPreview.PreviewOutfit(this);
			outfitPreview.blunt.SetActive(true);
		}
	}

	public override void OnClick()
	{
		if(owned > 0)
		{
			// Positions with x above 100 are treated as the hood, where changing is refused.
			if(Singleton<Manager>.Instance.stoner.transform.position.x > 100)
			{
				MasterAudio.PlaySound("error");
				Singleton<UI>.Instance.popupUI.Show("CANT CHANGE IN THE HOOD!", "Changing your outfit in the hood will blow your cover for good. Get all the way accross the bridge first!", "OK");	
			}
			else
			{
				Singleton<OutfitInventory>.Instance.SetOutfit(ID);
				MasterAudio.PlaySound("newTask");
			}
		}
		else if(price > Singleton<WL>.Instance.Cash)
		{
			Singleton<UI>.Instance.popupUI.OutOfCashMessage();
		}
		else
		{
			MasterAudio.PlaySound("newTask");
			Singleton<WL>.Instance.Cash -= price;
			Singleton<OutfitInventory>.Instance.SetOutfit(ID);
		}
		
		base.OnClick();
	}
}
