/*
 * Market entry for one skill. SetupStatBars reads the player's unlocked level, upgraded level and
 * upgrade cost into fields that SetBuyText and OnClick rely on, so it must run before them.
 * Setup3DPreview plays the skill's preview animation and shows the phone or briefcase prop. For
 * Carjack, the preview shows the car whose class is one above the current upgrade.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
public class SkillItem : MarketItem {
	[Header("ITEM DATA")]
	public Skillz.SkillType skill;
	private int unlockedLevel;
	private int upgradedLevel;
	private int upgradeCost;

	MarketUI market;

	public override void SetupStatBars(MarketUI market)
	{
		unlockedLevel = Skillz.Instance.GetUnlockedLevel(this);
		upgradedLevel = Skillz.Instance.GetSkillLevel(skill);
		// Cost grows with each level: at upgraded level 2 with a price of 100, the next upgrade
		// costs 300.
		upgradeCost = (upgradedLevel + 1) * price;

		market.itemStatUI[0].gameObject.SetActive( true );
		market.itemStatUI[0].Init( title, upgradedLevel, unlockedLevel );
		market.itemStatUI[1].gameObject.SetActive( false );
		market.itemStatUI[2].gameObject.SetActive( false );

		// InstantiateCarjack reads the market field, which is stored by Setup3DPreview.
		if( skill == Skillz.SkillType.Carjack ) InstantiateCarjack();
	}

	public override void Setup3DPreview( MarketUI market ) {
		base.Setup3DPreview( market );

		this.market = market;

		//Preview Anim
		market.anchor.GetComponentInChildren<Animator>().SetTrigger( title );

		OutfitPreview outfitPreview = market.anchor.GetComponentInChildren<OutfitPreview>();
		if( outfitPreview != null ) {
			if( skill == Skillz.SkillType.Hustle ) outfitPreview.phone.SetActive( true );
			else outfitPreview.phone.SetActive( false );

			if( skill == Skillz.SkillType.Capacity ) outfitPreview.briefcase.SetActive( true );
			else outfitPreview.briefcase.SetActive( false );
		} else LeanTween.delayedCall( 0.01F, GetPreview ).setUseEstimatedTime( true );
	}

	void SetupTitle( MarketUI market ) {
	}

	void GetPreview() {
		OutfitPreview outfitPreview = market.anchor.GetComponentInChildren<OutfitPreview>();
		if( outfitPreview != null ) {
			if( skill == Skillz.SkillType.Hustle ) outfitPreview.phone.SetActive( true );
			else outfitPreview.phone.SetActive( false );

			if( skill == Skillz.SkillType.Capacity ) outfitPreview.briefcase.SetActive( true );
			else outfitPreview.briefcase.SetActive( false );
		}
	}

	public override void SetBuyText( BuyButton buyButton ) {
		// With unlockedLevel 3: upgraded level 3 shows the next player level as the requirement,
		// level 1 offers the upgrade, and level 10 or more shows as maxed out.
		if( upgradedLevel >= 10 ) {
			buyButton.actionText.text = "MAXED OUT";
			buyButton.required.SetActive( false );
			buyButton.price.SetActive( false );
			buyButton.button.interactable = false;
		} else if( upgradedLevel >= unlockedLevel ) {
			buyButton.actionText.text = "LEVEL " + (WL.Instance.Level + 1);
			buyButton.required.SetActive( true );
			buyButton.price.SetActive( false );
			buyButton.button.interactable = false;
		} else {
			buyButton.actionText.text = "UPGRADE NOW!";
			buyButton.priceText.text = upgradeCost.ToString();
		}
	}

	public override void OnClick() {
		// The cap here is the item's level plus 10. The check order means the street-cred message
		// is shown before the cash check is reached.
		if( upgradedLevel >= level + 10 ) {
			MasterAudio.PlaySound( "error" );
			UI.Instance.popupUI.Show( "BALLER LEVEL REACHED", "You've upgraded this skill to the max!", "AWESOME!" );
		} else if( upgradedLevel >= unlockedLevel ) {
			MasterAudio.PlaySound( "error" );
			UI.Instance.popupUI.Show( "MORE STREET CRED NEEDED", "Your reputation on the streets is too low to get hooked up with this upgrade at the moment.", "GOT IT!" );
		} else if( upgradeCost > WL.Instance.Cash ) UI.Instance.popupUI.OutOfCashMessage();
		else {
			// Cash is taken before the level rises. A Carjack upgrade refreshes the car preview
			// 0.1 seconds later on real time.
			WL.Instance.Cash -= upgradeCost;
			Skillz.Instance.UpgradeSkillLevel( skill );

			MasterAudio.PlaySound( "newTask" );

			if( skill == Skillz.SkillType.Carjack ) LeanTween.delayedCall( 0.1F, InstantiateCarjack ).setUseEstimatedTime( true );
		}

		base.OnClick();
	}

	void InstantiateCarjack() {
		CarAnchor carAnchor = market.anchor.GetComponentInChildren<CarAnchor>();

		if( carAnchor == null ) return;

		if( carAnchor.oldCar != null ) Destroy( carAnchor.oldCar );

		// Picks the first car whose class equals the upgraded level plus one. If none matches, the
		// old preview has already been destroyed and nothing replaces it.
		int nextCarClass = upgradedLevel + 1;

		for( int i = 0; i < CarManager.Instance.cars.Length; i++ ) {
			if( CarManager.Instance.cars[i].carInfo.carClass == nextCarClass ) {
				GameObject carAnim = Instantiate( CarManager.Instance.cars[i].carPreview );
				carAnim.transform.SetParent( carAnchor.transform );
				carAnim.transform.localPosition = Vector3.zero;
				carAnim.transform.localScale = Vector3.one;
				carAnim.transform.localRotation = Quaternion.Euler( Vector3.zero );

				carAnchor.oldCar = carAnim;
				// The stat bar is relabelled with the car name plus "s", so a carName of Sedan
				// becomes "Sedans".
				market.itemStatUI[0].Init( CarManager.Instance.cars[i].carInfo.carName + "s", upgradedLevel, unlockedLevel );
				break;
			}
		}
	}
}
