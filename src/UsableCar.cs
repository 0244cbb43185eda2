using System;
using UnityEngine;
using DMM;
using dalreno;

/// <summary>
/// The use action of a car, beside its Usable: a car for sale opens its dealership page, an owned
/// car seats the player, and a traffic car is taken when the Carjack skill reaches its class.
/// </summary>
public class UsableCar : MonoBehaviour
{
	[HideInInspector]
	public bool forSale;
	[HideInInspector]
	public bool owned;

	private AwesomeController controller;
	private CarItem carItem;

	void Awake()
	{
		controller = GetComponentInParent<AwesomeController>();
		carItem = GetComponentInParent<CarItem>();
	}

	public void ShowOnMap(bool show)
	{
		DMMapIcon mapIcon = GetComponentInParent<DMMapIcon>();
		if (mapIcon != null)
		{
			mapIcon.enabled = show;
		}
	}

	/// <summary>
	/// target is the user sent by the usable broadcast; the player is used if it has no controller.
	/// </summary>
	public void OnUse(Transform target)
	{
		StonerController stoner = target != null ? target.GetComponentInParent<StonerController>() : null;
		if (stoner == null)
		{
			stoner = Singleton<Manager>.Instance.stoner;
		}
		if (stoner.input.mode == InputR.Mode.Driving)
		{
			return;
		}

		if (owned)
		{
			stoner.EnterCar(controller);
		}
		else if (forSale)
		{
			// The car's page in the car market (market 3) is its index in the car inventory.
			int index = Array.IndexOf(Singleton<CarInventory>.Instance.carInventory, carItem);
			if (index >= 0)
			{
				Singleton<UI>.Instance.ShowMarket(3, index);
			}
		}
		else
		{
			// Carjack level n takes traffic cars up to class n.
			int carClass = controller.car != null ? controller.car.carClass : 0;
			if (Skillz.Instance.GetSkillLevel(Skillz.SkillType.Carjack) >= carClass)
			{
				stoner.EnterCar(controller);
			}
			else
			{
				Singleton<UI>.Instance.ShowThought("I need Carjack level " + carClass + " to take this ride.");
			}
		}
	}
}
