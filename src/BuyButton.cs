using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The market's buy button. Setup puts it back in the plain "buy for cash" state, lets the item
/// change what differs (SetBuyText) and points the click at the item.
/// </summary>
public class BuyButton : MonoBehaviour
{
	public Text actionText, priceText;
	public GameObject required, price;
	public Button button;
	public Image currencyImage;
	public Sprite cashSprite;

	public void Setup(MarketItem item)
	{
		// Items only hide or lock what they need, so the defaults come back for every item shown.
		required.SetActive(false);
		price.SetActive(true);
		button.interactable = true;
		priceText.text = item.price.ToString();
		currencyImage.sprite = cashSprite;

		item.SetBuyText(this);

		// One listener at a time: the item shown last gets the click.
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(item.OnClick);
	}
}
