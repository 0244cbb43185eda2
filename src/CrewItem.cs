/*
 * Runs the market entry for a crew member. A purchase charges the price and passes the item to
 * CrewInventory.HireCrew, which spawns the NPC and sets owned. Once hired, the button is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using dalreno;

/// <summary>
/// Stats are read from the spawned NPC's settings; while npc is unset (never hired) they come from the
/// crew prefab's.
/// </summary>
public class CrewItem : MarketItem
{
	[Header("ITEM DATA")]
	public GameObject crewPrefab;
	public NPCHired npc;
	public float followDistance;

	public override void SetupStatBars(MarketUI market)
	{
		NPCSettings settings = (npc != null ? npc : crewPrefab.GetComponent<NPCHired>()).settings;
		market.itemStatUI[0].gameObject.SetActive(true);
		// The combat setting divided by 10, rounded up.
		market.itemStatUI[0].Init("DAMAGE", Mathf.CeilToInt(settings.combat / 10));

        market.itemStatUI[1].gameObject.SetActive(true);
		// Health is offset by 50, so health 90 shows (90 − 50) / 10 = 4.
		market.itemStatUI[1].Init("HEALTH", Mathf.CeilToInt((settings.health - 50) / 10));

        market.itemStatUI[2].gameObject.SetActive(true);
		// Speed 0.5 shows 4.
		market.itemStatUI[2].Init("SPEED", Mathf.CeilToInt(settings.speed * 8));
	}

	public override void SetBuyText(BuyButton buyButton)
	{
		if(owned > 0)
		{
			buyButton.actionText.text = "HIRED";
			buyButton.required.SetActive(false);
			buyButton.price.SetActive(false);
			buyButton.button.interactable = false;
		}
		else
		{
			buyButton.actionText.text = "HIRE NOW!";
		}
	}

	public override void OnClick()
	{
		// owned is not set here; SetBoss sets it once the NPC has spawned.
		if(owned <= 0)
		{
			if(price > Singleton<WL>.Instance.Cash)
			{
				Singleton<UI>.Instance.popupUI.OutOfCashMessage();
			}
			else
			{
				MasterAudio.PlaySound("newTask");
				Singleton<WL>.Instance.Cash -= price;
				Singleton<CrewInventory>.Instance.HireCrew(this);
			}
		}

		base.OnClick();
	}
}
