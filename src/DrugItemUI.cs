/*
 * Shows one drug's icon and count. Consume uses one dose through DrugInventory, then has the
 * parent list rebuild, which replaces this row.
 */
using UnityEngine;
using UnityEngine.UI;
using dalreno;

public class DrugItemUI : MonoBehaviour
{
	public Image icon;
	public Text quantity;
	DrugItem drug;

	DrugInventoryUI ui;

	public void Init(DrugInventoryUI ui, DrugItem drugItem)
	{
		this.ui = ui;
		drug = drugItem;
		icon.sprite = drugItem.icon;
		quantity.text = drugItem.owned.ToString();
	}

	public void Consume()
	{
		Singleton<DrugInventory>.Instance.ConsumeDrug(drug.drugName);
		ui.UpdateUI();
	}
}
