using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One entry of the market's item list, cloned from MarketUI.buttonPrefab for each shown item.
/// </summary>
public class MarketButton : MonoBehaviour
{
	public Image icon;
	public Text title;

	public void Init(MarketUI market, MarketItem item, int index)
	{
		icon.sprite = item.icon;
		title.text = item.title;

		// Wired here, since each button is a fresh clone; index is the item's place in the full
		// inventory array.
		GetComponent<Button>().onClick.AddListener(() => market.ItemClicked(index));
	}
}
