/*
 * Holds the player's cash, weed, ice and level. It loads them from the ASS int array "wl" in Awake
 * and writes them back in the same order. The Cash, Weed and Level setters update the info
 * display, clamp the value and schedule a delayed save, and the Level setter also raises
 * onLevelUp, which MissionManager subscribes to. Carry capacity comes from the Capacity skill and
 * is refreshed on every skill upgrade.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;
using PixelCrushers.DialogueSystem;

public class WL : dalreno.Singleton<WL>
{
	//============================ HUD VARIABLES ============================//
	private int cash = 0;							// cash wl is holding
	private int weed = 0;							// weed wl is holding
	private int ice;								// ice;
	private int level = 0;							// reputation (level) were at
	private float capacity = 0;						// carry capacity

	private int wcache = 0;							// weed chache before leaving the hood

	public delegate void OnLevelUp (int level);
	public OnLevelUp onLevelUp;

	void Awake()
	{
		int[] data = dalreno.Singleton<ASS>.Instance.GetArray<int>("wl", null);
		// The array needs at least four entries; a missing or shorter array leaves all four values
		// at zero.
		if( data != null && data.Length > 3)
		{
			level	= data[0];
			cash	= data[1];
			weed	= data[2];
			ice		= data[3];
		}
	}	

	void Start ()
	{
		UpdateCapacity ();
		dalreno.Singleton<Skillz>.Instance.onSkillUpgraded += UpdateCapacity;
	}

	void OnDestroy()
	{
		dalreno.Singleton<Skillz>.Instance.onSkillUpgraded -= UpdateCapacity;
	}

	public void UpdateCapacity ()
	{
		capacity = dalreno.Singleton<Skillz>.Instance.GetSkillValue (Skillz.SkillType.Capacity);
	}
	
	public int Cash
	{
		get{return cash;} 
		set
		{ 
			if (value > cash) 
			{
				dalreno.Singleton<TaskManager>.Instance.UpdateTask (Task.Track.MONEY, value - cash);
				DarkTonic.MasterAudio.MasterAudio.PlaySound ("cashMade");
			} 
			else if (value < cash) 
			{
				DarkTonic.MasterAudio.MasterAudio.PlaySound ("cashSpent");
			}

			dalreno.Singleton<UI>.Instance.infoUI.UpdateCash (value - cash);
			cash = value;
			if (cash < 0) {
				cash = 0;
			}

			// CancelInvoke drops any pending save, so quick changes collapse into one save: two
			// sets 0.2 s apart save once, 0.5 s after the second.
			CancelInvoke ();
			Invoke ("OnSave", 0.5f);
		}
	}

	public int Weed
	{
		get{return weed;} 
		set
		{ 
			int old = weed;
			weed = value;
			if (weed < 0) { weed = 0;}
			else if (weed > capacity) {
				DialogueManager.ShowAlert ("You can't carry more than " + (int)capacity + "g of weed!", 3);
				weed = (int)capacity;
			}
			dalreno.Singleton<UI>.Instance.infoUI.UpdateWeed(weed - old);

			CancelInvoke ();
			Invoke ("OnSave", 1f);
		}
	}

	public int Level 
	{
		get { return level; }
		set 
		{ 
			// The level only rises, so lower or equal values are ignored. Subscribers receive the
			// new level after it is stored.
			if (value > level) 
			{
				level = value;

				if (onLevelUp != null) {
					onLevelUp (Level);
				}
				
				CancelInvoke ();

				LevelUpAnalytics ();

				Invoke ("OnSave", 1f);
			}
		}
	}

    public void RemoveInventory(bool hood)
    {
        // store weed we acquired in hood
		wcache = Weed;
        Weed = 0;
        OnSave();
    }

    public void RestoreInventory()
	{
		Weed = wcache;
        wcache = 0;
        OnSave();
    }
	
	public void OnSave ()
	{
		dalreno.Singleton<ASS>.Instance.SetIntArray ("wl", new int[]{ level, cash, weed, ice} );
	}

	void LevelUpAnalytics ()
	{
		string eventName = "LevelUp";

		Dictionary<string, object> eventDic = new Dictionary<string, object>();

		eventDic.Add("Level" , Level);
		eventDic.Add("Cash" , Cash);
		eventDic.Add("Weed" , Weed);
		eventDic.Add("Time", dalreno.Singleton<TM>.Instance.GetTimeString ());

		Analytics.CustomEvent(eventName , eventDic);
	}
}
