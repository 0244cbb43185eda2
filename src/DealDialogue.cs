/*
 * Bridges deal data into Dialogue System conversations. OnEnable registers five methods as Lua
 * functions and OnDisable removes them. InitDeal stores the customer, its area and a rolled
 * quantity. The Lua-callable methods then compare stock with that quantity or return a random line
 * with "#" replaced by it, so InitDeal must run before a deal conversation calls them.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;
using dalreno;

public class DealDialogue : dalreno.Singleton<DealDialogue> {

	public CustomerLogic			customer;
	public CustomerArea 			area;
	public int						quantity;
	private int 					price;

	[TextArea] public string[]		hellos;
	[TextArea] public string[]		success;
	[TextArea] public string[]		fails;
	[TextArea] public string[]		notEnoughs;

	void OnEnable()
	{
		// Each method is found by reflection from the same string, so renaming a method without
		// its string makes GetMethod return null.
		PixelCrushers.DialogueSystem.Lua.RegisterFunction("HasEnoughWeed", this, typeof(DealDialogue).GetMethod("HasEnoughWeed"));
		PixelCrushers.DialogueSystem.Lua.RegisterFunction("GetHello", this, typeof(DealDialogue).GetMethod("GetHello"));
		PixelCrushers.DialogueSystem.Lua.RegisterFunction("GetPraise", this, typeof(DealDialogue).GetMethod("GetPraise"));
		PixelCrushers.DialogueSystem.Lua.RegisterFunction("GetDiss", this, typeof(DealDialogue).GetMethod("GetDiss"));
		PixelCrushers.DialogueSystem.Lua.RegisterFunction("GetNotEnough", this, typeof(DealDialogue).GetMethod("GetNotEnough"));
	}

	void OnDisable()
	{
		PixelCrushers.DialogueSystem.Lua.UnregisterFunction("HasEnoughWeed");
		PixelCrushers.DialogueSystem.Lua.UnregisterFunction("GetHello");
		PixelCrushers.DialogueSystem.Lua.UnregisterFunction("GetPraise");
		PixelCrushers.DialogueSystem.Lua.UnregisterFunction("GetDiss");
		PixelCrushers.DialogueSystem.Lua.UnregisterFunction("GetNotEnough");
	}

	public void InitDeal (CustomerLogic customer)
	{
		this.customer = customer;
		area = customer.area;
		// Integer Random.Range excludes its upper bound, so this adds 0 or 1: a marketQuantity of
		// 3 gives 3 or 4.
		quantity = area.marketQuantity + Random.Range(0,2);
	}

	public bool HasEnoughWeed ()
	{
		return Singleton<WL>.Instance.Weed >= quantity;
	}

	public string GetHello ()
	{
		// Each line array needs at least one entry, since Random.Range(0, 0) returns index 0.
		string hello = hellos [Random.Range (0, hellos.Length)];
		hello = hello.Replace ("#", quantity.ToString ());

		return hello;
	}

	public string GetPraise ()
	{
		return success [Random.Range (0, success.Length)];
	}

	public string GetDiss ()
	{
		return fails [Random.Range (0, fails.Length)];
	}

	public string GetNotEnough ()
	{
		return notEnoughs [Random.Range (0, notEnoughs.Length)].Replace("#", quantity.ToString());
	}
}
