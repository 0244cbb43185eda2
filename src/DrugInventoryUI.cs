/*
 * Rebuilds the drug list on start, on enable and on request. It destroys the existing DrugItemUI
 * rows, then creates one dIU row for each drug with a count above zero.
 */
using UnityEngine;
using dalreno;

public class DrugInventoryUI : MonoBehaviour {
	public DrugItemUI dIU;

	public void UpdateUI ()
	{
		DrugItemUI[] oldRows = GetComponentsInChildren<DrugItemUI>();
		for (int i = 0; i < oldRows.Length; i++)
		{
			Destroy(oldRows[i].gameObject);
		}
		for (int i = 0; i < Singleton<DrugInventory>.Instance.drugInventory.Length; i++)
		{
			if (Singleton<DrugInventory>.Instance.drugInventory[i].owned > 0)
			{
				DrugItemUI row = Instantiate(dIU);
				row.Init(this, Singleton<DrugInventory>.Instance.drugInventory[i]);
				// Passing false keeps the prefab's local layout rather than its world position.
				row.transform.SetParent(transform, false);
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
