/*
 * Runs a car's market entry. It shows gas and condition for an owned car and speed, handling and
 * durability for an unowned one, and tints the preview body with the chosen colour. SetBuyText
 * picks the button mode and OnClick acts on that stored mode, so SetBuyText must run before a
 * click. The pose captured in Awake is the dealership spot: the car returns there when bought or
 * towed, and distance from it decides whether towing is offered.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using PixelCrushers.DialogueSystem;
using dalreno;

public class CarItem : MarketItem
{
	[Header("ITEM DATA")]
	public float speed;
	public float handling;
	public float durability;
	public Color[] availableColors;

	[Header("USABLE ICONS")]
	public Sprite purchaseSprite;
	public Sprite driveSprite;

	[HideInInspector]
	public int selectedColor = -1;
	[HideInInspector]
	public AwesomeController carController;

	/// <summary>
	/// Recorded once in Awake; PositionCar restores it, and SetBuyText measures distance from it.
	/// </summary>
	private Vector3 origPos;
	private Quaternion origRot;
	private PaintRow paintRow;
	/// <summary>
	/// Written by SetBuyText and read by OnClick.
	/// </summary>
	private Mode buttonMode;
	private MeshRenderer previewRenderer;
	/// <summary>
	/// Cached from the last SetBuyText call so that SelectColor can refresh the button label.
	/// </summary>
	private BuyButton buyButton;
	private UsableCar usableCar;
	private Usable usable;

	private void Awake()
	{
		carController = GetComponent<AwesomeController>();
		origPos = transform.position;
		origRot = transform.rotation;
	}
		
	public override void SetupStatBars(MarketUI market)
	{
		if(owned > 0)
		{
			market.title.text = title + " [OWNED]";

			market.itemStatUI[0].gameObject.SetActive(true);
			market.itemStatUI[0].Init("GAS LEFT", Mathf.CeilToInt(carController.car.Gas / carController.car.gasCapacity * 10));

            market.itemStatUI[1].gameObject.SetActive(true);
			// Condition is (1 − damaged) × 10 rounded up, so damaged 0.25 gives ceil(7.5) = 8.
			market.itemStatUI[1].Init("CONDITION", Mathf.CeilToInt((1 - carController.car.damaged) * 10));

            // An owned car shows only two bars, so the third is hidden.
            market.itemStatUI[2].gameObject.SetActive(false);

		}
		else
		{
			market.itemStatUI[0].gameObject.SetActive(true);
			market.itemStatUI[0].Init("SPEED", Mathf.CeilToInt(speed));

            market.itemStatUI[1].gameObject.SetActive(true);
			market.itemStatUI[1].Init("HANDLING", Mathf.CeilToInt(handling));

            market.itemStatUI[2].gameObject.SetActive(true);
			market.itemStatUI[2].Init("DURABILITY", Mathf.CeilToInt(durability));
		}
	}

	public override void Setup3DPreview(MarketUI market)
	{
		base.Setup3DPreview(market);

		if(owned > 0)
		{
			// An owned car starts on its current paint, so SetBuyText sees no change and offers no
			// re-spray.
			selectedColor = carController.car.colorNo;
		}
		else
		{
			// An unowned car starts on index 0, which adds nothing to the price because paint cost
			// is paintPrice × index.
			selectedColor = 0;
		}

		previewRenderer = market.anchor.GetComponentInChildren<MeshRenderer>();

		// Only materials whose name contains "body" are tinted, so glass, wheels and trim keep
		// their colours.
		foreach(Material m in previewRenderer.materials)
		{
			if(m.name.Contains("body"))
			{
				m.color = availableColors[selectedColor];
			}
		}

		// The PaintRow component is looked up once and then reused.
		if(paintRow == null)
		{
			paintRow = market.colorSelectRow.GetComponent<PaintRow>();
		}

		paintRow.Setup(this);
		market.colorSelectRow.SetActive(true);
	}

	public void SelectColor(int index)
	{
		// Re-tints the preview, redraws the paint row and reprices the button; it needs
		// previewRenderer from Setup3DPreview and buyButton from an earlier SetBuyText.
		selectedColor = index;

		foreach(Material m in previewRenderer.materials)
		{
			if(m.name.Contains("body"))
			{
				m.color = availableColors[selectedColor];
			}
		}

		paintRow.Setup(this);

		SetBuyText(buyButton);
	}

	public override void SetBuyText(BuyButton buyButton)
	{
		this.buyButton = buyButton;

		if(owned > 0)
		{
			// Paint is checked first, so a changed colour shows RE-SPRAY even when the car is
			// away; TOW appears only with the current colour, and GAS otherwise.
			if(selectedColor != carController.car.colorNo)
			{
				buttonMode = Mode.PAINT;
				
				buyButton.actionText.text = "RE-SPRAY";
				// With paintPrice 50, index 3 costs 150 and index 0 costs nothing.
				buyButton.priceText.text = (Singleton<CarInventory>.Instance.paintPrice * selectedColor).ToString();
				buyButton.currencyImage.sprite = buyButton.cashSprite;
			}
			else if(Vector3.Distance(transform.position, origPos) > 3)
			{
				// Reached when the car is more than 3 units from its original position.
				buttonMode = Mode.TOW;

				buyButton.actionText.text = "TOW CAR";
				buyButton.priceText.text = Singleton<CarInventory>.Instance.towPrice.ToString();
				buyButton.currencyImage.sprite = buyButton.cashSprite;
			}
			else
			{
				buttonMode = Mode.GAS;
				
				buyButton.actionText.text = "GET GAS";
				buyButton.priceText.text = Singleton<CarInventory>.Instance.gasPrice.ToString();
				buyButton.currencyImage.sprite = buyButton.cashSprite;
			}
		}
		else
		{
			buttonMode = Mode.BUY;

			buyButton.actionText.text = "BUY NOW!";
			// Includes paint, so price 1000 with paintPrice 50 and index 2 shows 1100.
			buyButton.priceText.text = (price + Singleton<CarInventory>.Instance.paintPrice * selectedColor).ToString();
		}
	}

	public override void OnClick()
	{
		if(buttonMode == Mode.BUY)
		{
			// Checks the same total that SetBuyText displayed.
			if((price + Singleton<CarInventory>.Instance.paintPrice * selectedColor) > Singleton<WL>.Instance.Cash)
			{
				Singleton<UI>.Instance.popupUI.OutOfCashMessage();
			}
			else
			{
				MasterAudio.PlaySound("newTask");
				MasterAudio.PlaySound3DAtTransformAndForget("cashSpent", Singleton<Manager>.Instance.stoner.transform);

				// The colour is applied and saved before BuyCar marks the car owned, moves it back
				// and saves the inventory; cash is taken afterwards.
				carController.car.Repaint(selectedColor);
				carController.car.SaveData();

				BuyCar();

				Singleton<WL>.Instance.Cash -= price + Singleton<CarInventory>.Instance.paintPrice * selectedColor;
				Singleton<UI>.Instance.popupUI.Show("BOUGHT A NEW RIDE!", "Your new car has been delivered to the dealership, swing by to pick it up any time.", "GOT IT");	
			}
		}
		else if(buttonMode == Mode.GAS)
		{
			if(Singleton<CarInventory>.Instance.gasPrice > Singleton<WL>.Instance.Cash)
			{
				Singleton<UI>.Instance.popupUI.OutOfCashMessage();
			}
			else
			{
				// A full tank is refused before any cash is taken.
				if(carController.car.Gas >= carController.car.gasCapacity)
				{
					MasterAudio.PlaySound("error");
					Singleton<UI>.Instance.popupUI.Show("GAS TANK FULL!", "Your tank is already full. Come back after you've done a drive by or two!", "OK");	
				}
				else
				{
					MasterAudio.PlaySound("newTask");
					MasterAudio.PlaySound3DAtTransformAndForget("autoGas", Singleton<Manager>.Instance.stoner.transform);
					Singleton<WL>.Instance.Cash -= Singleton<CarInventory>.Instance.gasPrice;
					carController.car.Gas = carController.car.gasCapacity;
					carController.car.SaveData();
				}	
			}
		}
		else if(buttonMode == Mode.PAINT)
		{
			if(Singleton<CarInventory>.Instance.paintPrice * selectedColor > Singleton<WL>.Instance.Cash)
			{
				Singleton<UI>.Instance.popupUI.OutOfCashMessage();
			}
			else
			{
				MasterAudio.PlaySound("newTask");
				MasterAudio.PlaySound3DAtTransformAndForget("autoPaint", Singleton<Manager>.Instance.stoner.transform);

				Singleton<WL>.Instance.Cash -= Singleton<CarInventory>.Instance.paintPrice * selectedColor;
				carController.car.Repaint(selectedColor);
				carController.car.SaveData();
			}
		}
		else if(buttonMode == Mode.TOW)
		{
			if(Singleton<CarInventory>.Instance.towPrice > Singleton<WL>.Instance.Cash)
			{
				Singleton<UI>.Instance.popupUI.OutOfCashMessage();
			}
			else
			{
				MasterAudio.PlaySound("newTask");
				MasterAudio.PlaySound3DAtTransformAndForget("autoTow", Singleton<Manager>.Instance.stoner.transform);
				

				Singleton<WL>.Instance.Cash -= Singleton<CarInventory>.Instance.towPrice;

				// If the player is driving this car, they are taken out before it is moved back.
				if(carController.driver == Singleton<Manager>.Instance.stoner.PlayerNPC)
				{
					Singleton<Manager>.Instance.stoner.ExitCar();
				}

				PositionCar();

				Singleton<UI>.Instance.popupUI.Show("TOW SERVICE ORDERED", "Your car has been towed back to the dealership, swing by to pick it up.", "GOT IT");	

				carController.car.SaveData();
			}
		}

		// Runs on every branch, failures included, so the market refreshes for this item and the
		// button mode is chosen again.
		base.OnClick();
	}

	public void BuyCar()
	{
		// Ownership is set before PositionCar, so UpdateUsable switches to the drive sprite.
		owned = 1;
		PositionCar();
		carController.car.BuyInit();

		Singleton<CarInventory>.Instance.OnSave();
	}

	public void PositionCar()
	{
		// Velocity is zeroed so the car does not keep its momentum after being placed back at the
		// saved pose.
		carController.car.OnTow();
		carController.m_rigidbody.velocity = Vector3.zero;
		transform.position = origPos;
		transform.rotation = origRot;

		UpdateUsable();
	}

	public void UpdateUsable()
	{
		// Both components are found on first use and cached.
		if(usableCar == null)
		{
			usableCar = GetComponentInChildren<UsableCar>();
		}

		if(usable == null)
		{
			usable = GetComponentInChildren<Usable>();
		}

		// forSale is set to true for owned and unowned cars alike; only the sprite and the owned
		// flag depend on ownership.
		usableCar.forSale = true;

		if(owned > 0)
		{
			usable.useSprite = driveSprite;
			usableCar.owned = true;
		}
		else
		{
			usable.useSprite = purchaseSprite;
			usableCar.owned = false;
		}
	}

	private enum Mode{BUY, TOW, PAINT, GAS}
}
