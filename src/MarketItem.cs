using UnityEngine;
using dalreno;

/// <summary>
/// Base shop entry. Subclasses override the preview, stats, button text and click action, then call
/// base.OnClick to refresh the panel.
/// </summary>
public class MarketItem : MonoBehaviour
{
	[Header("MARKET DATA")]
	public string title;
	[TextArea]
	public string description;
	public Sprite icon;

	[Header("3D PREVIEW")]
	public GameObject previewPrefab;
	public float scale;
	public Vector3 offset;
	public Vector3 rotation;
	public bool spotLight;
	public bool hidden;

	[Header("REQUIREMENTS")]
	public int level = 1;
	public int price = 1;
	
	[HideInInspector]
	public int owned = 0;

	public void ShowItemDetails(MarketUI market)
	{
		//Delete current preview
		if(previewPrefab == null || market.anchor.FindChild(previewPrefab.name) == null)
		{
			// The preview is rebuilt only when switching to a different prefab (an item with none
			// clears it); reopening the same item keeps the existing instance.
			foreach(Transform child in market.anchor)
			{
				// DestroyImmediate so the old child is gone before Setup3DPreview searches the
				// anchor again.
				DestroyImmediate(child.gameObject);
			}
		}

		//Basics
		market.title.text = title;
		market.description.text = description;

		//Lights
		if(spotLight)
		{
			market.spotLight.gameObject.SetActive(true);
			market.pointLight.gameObject.SetActive(false);
		}
		else
		{
			market.spotLight.gameObject.SetActive(false);
			market.pointLight.gameObject.SetActive(true);
		}

		//3D object preview
		Setup3DPreview(market);

		//Update UI elements
		SetupStatBars(market);

		//Update Buy-Button
		market.buyButton.Setup(this);
	}

	/// <summary>
	/// A null previewPrefab leaves the anchor as it is.
	/// </summary>
	public virtual void Setup3DPreview(MarketUI market)
	{
		//Instantiate prefab
		if(previewPrefab != null && market.anchor.FindChild(previewPrefab.name) == null)
		{
			GameObject p = Instantiate(previewPrefab);
			p.transform.name = previewPrefab.name;
			p.transform.SetParent(market.anchor);
			p.transform.localPosition = offset;
			p.transform.localScale = Vector3.one * scale;
			p.transform.localRotation = Quaternion.Euler(rotation);
			p.SetActive(true);

			//Animate in unscaled time
			Animator anim = p.GetComponent<Animator>();
			if(anim != null)
			{
				// The preview keeps animating while the game is paused with timeScale at 0.
				anim.updateMode = AnimatorUpdateMode.UnscaledTime;
			}

			//Set layer to UI
			Transform[] allchildren = p.GetComponentsInChildren<Transform>(true);
			foreach(Transform c in allchildren)
			{
				// Layer 5 is Unity's built-in UI layer, so the preview camera and lights can pick
				// the model out.
				c.gameObject.layer = 5;
			}
		}
	}

	public virtual void SetupStatBars(MarketUI market)
	{
		foreach(StatItemUI stat in market.itemStatUI)
		{
			stat.gameObject.SetActive(false);
		}
	}

	public virtual void SetBuyText(BuyButton buyButton)
	{
		buyButton.actionText.text = "BUY NOW!";
	}

	/// <summary>
	/// Overrides call this last so the panel shows the new ownership and cash.
	/// </summary>
	public virtual void OnClick()
	{
		Singleton<UI>.Instance.marketUI.Refresh(this);
	}
}
