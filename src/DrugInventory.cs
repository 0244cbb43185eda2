/*
 * Holds the player's drug stock and stores each count in ASS, keyed by drug name. Counts load in
 * Awake and are saved after each change. Consuming lowers a count by one, applies one dose to the
 * player's NPC and reports progress to TaskManager. Applied drugs are kept in activeDrugs so that
 * WearOff and PositionItem can reach them.
 */
using UnityEngine;
using System.Collections.Generic;
using PixelCrushers.DialogueSystem;
using dalreno;

public class DrugInventory : Singleton<DrugInventory>
{
	public DrugItem[] drugInventory;
	private int[] cache;

	public List<Drug> activeDrugs = new List<Drug>();

	void Awake()
	{
		for (int i = 0; i < drugInventory.Length; i++)
			drugInventory[i].owned = Singleton<ASS>.Instance.GetInt(drugInventory[i].drugName, 0);
	}

	public void OnSave()
	{
		for (int i = 0; i < drugInventory.Length; i++)
		{
			Singleton<ASS>.Instance.SetInt(drugInventory[i].drugName, drugInventory[i].owned);
		}
	}

	public void AddDrug(string name, int owned)
	{
		for (int i = 0; i < drugInventory.Length; i++)
		{
			if (drugInventory[i].drugName == name)
			{
				drugInventory[i].owned += owned;
				Singleton<UI>.Instance.drugUI.UpdateUI();
				OnSave();
				break;
			}
		}
	}

	public void ConsumeDrug(string name)
	{
		for (int i = 0; i < drugInventory.Length; i++)
		{
			if (drugInventory[i].drugName == name)
			{
				// If a matching entry has zero owned, nothing happens and the loop goes on to any
				// later entry with that name.
				if (drugInventory[i].owned > 0)
				{
					drugInventory[i].owned -= 1;
					TakeDrugs(name);
					OnSave();
					Singleton<TaskManager>.Instance.UpdateTask(Task.Track.DRUGS, 1, name);
					break;
				}
			}
		}
	}

	public void RemoveInventory()
	{
		// Counts are cached by index, so RestoreInventory needs the same array order and length.
		// The cache is not cleared, so a second restore applies it again.
		cache = new int[drugInventory.Length];
		for (int i = 0; i < drugInventory.Length; i++)
		{
			cache[i] = drugInventory[i].owned;
			drugInventory[i].owned = 0;
		}
		OnSave();
	}

	public void RestoreInventory()
	{
		if (cache != null)
		{
			for (int i = 0; i < cache.Length; i++)
			{
				drugInventory[i].owned = cache[i];
			}
		}
		OnSave();
	}

	void OnEnable()
	{
		// Makes TakeDrugs callable from dialogue Lua while this object is enabled.
		Lua.RegisterFunction("TakeDrugs", this, typeof(DrugInventory).GetMethod("TakeDrugs"));
	}
	void OnDisable()
	{
		Lua.UnregisterFunction("TakeDrugs");
	}

	public void TakeDrugs(string drugName)
	{
		TakeDrug(drugName, 1);
	}

	public void TakeDrug(string drugName, int quantity)
	{
		foreach (DrugItem i in drugInventory)
		{
			if (i.drugName == drugName)
			{
				if (!activeDrugs.Contains(i.drug))
					activeDrugs.Add(i.drug);
				i.drug.TakeDrug(quantity, Singleton<Manager>.Instance.stoner.PlayerNPC);
			}
		}
	}

	public void WearOff()
	{
		foreach (Drug d in activeDrugs)
		{
			d.WearOff();
		}
	}

	public void PositionItem(int no)
	{
		foreach (Drug d in activeDrugs)
		{
			if (d.useItem != null)
				d.useItem.PositionItem(no);
		}
	}
}
