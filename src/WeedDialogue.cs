/*
 * Exposes dealer queries and the purchase to the Dialogue System's Lua environment while the
 * component is enabled, so conversation conditions and scripts can call them by name. Init must
 * set the dealer before a conversation uses any of these functions, since each one reads it.
 */
using UnityEngine;

public class WeedDialogue : dalreno.Singleton<WeedDialogue>
{
	public DealerLogic dealer;
	bool dealSuccess = false;

    void OnEnable()
    {
        // Methods are found by name through reflection; renaming one without updating its string
        // makes GetMethod return null for it.
        PixelCrushers.DialogueSystem.Lua.RegisterFunction("IsFirstTime", this, typeof(WeedDialogue).GetMethod("IsFirstTime"));
	    PixelCrushers.DialogueSystem.Lua.RegisterFunction("AlreadyMet", this, typeof(WeedDialogue).GetMethod("AlreadyMet"));
	    PixelCrushers.DialogueSystem.Lua.RegisterFunction("GotEnoughCash", this, typeof(WeedDialogue).GetMethod("GotEnoughCash"));
	    PixelCrushers.DialogueSystem.Lua.RegisterFunction("GotEnoughWeed", this, typeof(WeedDialogue).GetMethod("GotEnoughWeed"));
	    PixelCrushers.DialogueSystem.Lua.RegisterFunction("WeedPrice", this, typeof(WeedDialogue).GetMethod("WeedPrice"));
	    PixelCrushers.DialogueSystem.Lua.RegisterFunction("WeedQuantity", this, typeof(WeedDialogue).GetMethod("WeedQuantity"));
	    PixelCrushers.DialogueSystem.Lua.RegisterFunction("MakePurchase", this, typeof(WeedDialogue).GetMethod("MakePurchase"));
    }

    /// <summary>
    /// Unregistering on disable removes the functions, so Lua cannot reach this component while it
    /// is disabled.
    /// </summary>
    void OnDisable()
    {
	    PixelCrushers.DialogueSystem.Lua.UnregisterFunction("IsFirstTime");
	    PixelCrushers.DialogueSystem.Lua.UnregisterFunction("AlreadyMet");
	    PixelCrushers.DialogueSystem.Lua.UnregisterFunction("GotEnoughCash");
	    PixelCrushers.DialogueSystem.Lua.UnregisterFunction("GotEnoughWeed");
	    PixelCrushers.DialogueSystem.Lua.UnregisterFunction("WeedPrice");
	    PixelCrushers.DialogueSystem.Lua.UnregisterFunction("WeedQuantity");
	    PixelCrushers.DialogueSystem.Lua.UnregisterFunction("MakePurchase");
    }

    public void Init(DealerLogic dealer)
    {
        dealSuccess = false;

        this.dealer = dealer;
    }

    public bool IsFirstTime()
    {
        return dealer.IsFirstTime();
    }

	public void AlreadyMet()
    {
        dealer.AlreadyMet();
    }

    public bool GotEnoughCash()
    {
        // Equal amounts pass: cash of 50 against a price of 50 returns true.
        return dalreno.Singleton<WL>.Instance.Cash >= dealer.weedPrice;
    }

    public bool GotEnoughWeed()
    {
        return dealer.GotWeed();
    }

	/// <summary>
	/// The price and quantity are handed to Lua as text.
	/// </summary>
	public string WeedPrice()
    {
        return dealer.weedPrice.ToString();

    }

    public string WeedQuantity()
    {
        return dealer.weedQuantity.ToString();
    }

    public void MakePurchase()
    {
        // The flag is set before the dealer handles the sale and is reset by Init.
        dealSuccess = true;

        dealer.SellWeed();
    }

}
