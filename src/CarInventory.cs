/*
 * Keeps the list of car items and stores each one's owned value in the ASS singleton under the key
 * "Car_" plus the item's preview prefab name. Start loads those values and each car's own data,
 * and CarDestroyed clears ownership, then writes every item back through OnSave.
 */
using UnityEngine;

public class CarInventory : dalreno.Singleton<CarInventory>
{
	public CarItem[] carInventory;

	public int gasPrice = 300;
    public int towPrice = 500;

	public int paintPrice = 200;
	
	void Start ()
    {
		foreach (CarItem item in carInventory)
        {
			item.owned = dalreno.Singleton<ASS>.Instance.GetInt("Car_" + item.previewPrefab.name, 0);
			item.carController.car.LoadData();
		}
	}
	
	public void CarDestroyed(CarItem carItem)
    {
		carItem.owned = 0;

		foreach (CarItem item in carInventory)
        {
			// Items are matched by prefab name because that name is the save key, so every item
			// sharing it is cleared and none of them reloads as owned.
			if (item.previewPrefab.name == carItem.previewPrefab.name)
            {
				carItem.owned = 0;
				item.owned = 0;
			}
		}

		OnSave();
	}
	
	public void OnSave()
    {
		for (int i = 0; i < carInventory.Length; i++)
        {
			CarItem tempItem = carInventory[i];
			dalreno.Singleton<ASS>.Instance.SetInt("Car_" + tempItem.previewPrefab.name, tempItem.owned);			
		}
	}
}
