/*
 * Market entry for one weapon. It scales the weapon's stats into stat bars and labels the buy
 * button. On click it buys either the weapon or, once owned, one magazine of ammo, charging cash
 * and passing the result to WeaponInventory.AddWeapon.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using UnityEngine.UI;
public class WeaponItem : MarketItem {
	[Header("ITEM DATA")]
	public GameObject weaponPrefab;
	public Weapon weapon;
	public int ammoPrice;

	/// <summary>
	/// Stats are scaled and rounded up: maxDamage 23 gives ceil(4.6) = 5, range is divided by 10,
	/// gun fire rate by 2 (7 rounds per second gives 4), and melee speed doubles hits per second.
	/// The melee range bar is filled but kept hidden.
	/// </summary>
	public override void SetupStatBars( MarketUI market ) {
		if( weapon != null ) {
			if( weapon.melee ) {
				WeaponMelee melee = weapon as WeaponMelee;

				market.itemStatUI[0].gameObject.SetActive( true );
				market.itemStatUI[0].Init( "DAMAGE", Mathf.CeilToInt( melee.maxDamage / 5F ) );

				market.itemStatUI[1].gameObject.SetActive( false );
				market.itemStatUI[1].Init( "RANGE", Mathf.CeilToInt( melee.maxRange / 10F ) );

				market.itemStatUI[2].gameObject.SetActive( true );
				market.itemStatUI[2].Init( "SPEED", Mathf.CeilToInt( melee.hitsPerSecond * 2 ) );

			} else {
				WeaponGunBase gun = weapon as WeaponGunBase;

				market.itemStatUI[0].gameObject.SetActive( true );
				market.itemStatUI[0].Init( "DAMAGE", Mathf.CeilToInt( gun.maxDamage / 5F ) );

				market.itemStatUI[1].gameObject.SetActive( true );
				market.itemStatUI[1].Init( "RANGE", Mathf.CeilToInt( gun.maxRange / 10F ) );

				market.itemStatUI[2].gameObject.SetActive( true );
				market.itemStatUI[2].Init( "FIRE RATE", Mathf.CeilToInt( gun.roundsPerSecond / 2F ) );

				if( owned > 0 ) market.title.text = title + " [AMMO: " + weapon.remainingBullets + "]";
			}
		}
	}

	public override void SetBuyText( BuyButton buyButton ) {
		if( owned > 0 ) {
			if( weapon.melee ) {
				buyButton.actionText.text = "OWNED";
				buyButton.required.SetActive( false );
				buyButton.price.SetActive( false );
				buyButton.button.interactable = false;
			} else {
				WeaponGunBase gun = weapon as WeaponGunBase;
				// Ammo is sold one magazine at a time for ammoPrice in cash.
				buyButton.actionText.text = "BUY " + gun.magazineCapacity + " AMMO";
				buyButton.priceText.text = ammoPrice.ToString();
				buyButton.currencyImage.sprite = buyButton.cashSprite;
			}
		} else {
			buyButton.actionText.text = "BUY NOW!";
		}
	}

	/// <summary>
	/// An owned weapon sells ammo, refused when cash is short or the reserve is already at
	/// maxCapacity. Otherwise the magazine is added with owned 0, so ownership is unchanged. An
	/// unowned weapon costs price and is added with owned 1 and no bullets.
	/// </summary>
	public override void OnClick() {
		if( owned > 0 ) {
			if( ammoPrice > WL.Instance.Cash ) UI.Instance.popupUI.OutOfCashMessage();
			else if( weapon.remainingBullets >= ( (WeaponGunBase)weapon ).maxCapacity ) {
				MasterAudio.PlaySound( "error" );
				UI.Instance.popupUI.Show( "AMMO FULL!", "Your ammo is at maximum carrying capacity. Come back later, after you've shot someone up!", "OK" );
			} else {
				MasterAudio.PlaySound( "newTask" );
				WL.Instance.Cash -= ammoPrice;
				WeaponInventory.Instance.AddWeapon( weaponPrefab.name, 0, ( (WeaponGunBase)weapon ).magazineCapacity );
			}
		} else if( price > WL.Instance.Cash ) UI.Instance.popupUI.OutOfCashMessage();
		else {
			MasterAudio.PlaySound( "newTask" );
			WL.Instance.Cash -= price;
			WeaponInventory.Instance.AddWeapon( weaponPrefab.name, 1, 0 );
		}
		base.OnClick();
	}
}
