using UnityEngine;
using dalreno;

public class DrugInventoryUI : MonoBehaviour {
	public DrugItemUI dIU;

	public void UpdateUI ()
	{
		// Destroy waits until frame end, so old rows briefly coexist with the new ones.
		DrugItemUI[] boms = GetComponentsInChildren<DrugItemUI>();
		for (int i = 0; i < boms.Length; i++)
		{
			Destroy(boms[i].gameObject);
		}
		for (int i = 0; i < Singleton<DrugInventory>.Instance.drugInventory.Length; i++)
		{
			// Only drugs with a positive count get a row.
			if (Singleton<DrugInventory>.Instance.drugInventory[i].owned > 0)
			{
				DrugItemUI obj = Instantiate(dIU);
				obj.Init(this, Singleton<DrugInventory>.Instance.drugInventory[i]);
				obj.transform.SetParent(transform, false);
			}
		}
	}
	void Start ()
	{
		UpdateUI();
	}

	void OnEnable () {
		UpdateUI();
	}
}
