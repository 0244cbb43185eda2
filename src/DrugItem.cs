/*
 * Runs a drug's market entry, sold one unit per click. It adds to and consumes from DrugInventory
 * by drugName, and shows the carried count in the title.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using dalreno;

public class DrugItem : MarketItem
{
	[Header("ITEM DATA")]
	public string drugName;
	/// <summary>
	/// Shown directly as the second bar value, with no scaling.
	/// </summary>
	public int trippiness;
	public Drug drug;

	public override void SetupStatBars(MarketUI market)
	{
		market.itemStatUI[0].gameObject.SetActive(true);
		// wearOffTime divided by 12, rounded up, so 60 shows 5.
		market.itemStatUI[0].Init("LONGEVITY", Mathf.CeilToInt(drug.wearOffTime / 12));

        market.itemStatUI[1].gameObject.SetActive(true);
		market.itemStatUI[1].Init("TRIPPINESS", trippiness);

        market.itemStatUI[2].gameObject.SetActive(false);

		if(owned > 0)
		{
			market.title.text = title + " [CARRYING: " + owned + "]";
		}
	}

	public override void SetBuyText(BuyButton buyButton)
	{
		buyButton.actionText.text = "BUY NOW!";
	}

	public override void OnClick()
	{
		if(price > Singleton<WL>.Instance.Cash)
		{
			Singleton<UI>.Instance.popupUI.OutOfCashMessage();
		}
		else
		{
			MasterAudio.PlaySound("newTask");
			Singleton<WL>.Instance.Cash -= price;
			Singleton<DrugInventory>.Instance.AddDrug(drugName, 1);
		}
		
		base.OnClick();
	}

	public void Consume()
	{
		Singleton<DrugInventory>.Instance.ConsumeDrug(drugName);
	}
}
