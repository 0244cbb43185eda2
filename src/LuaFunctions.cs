using UnityEngine;
using PixelCrushers.DialogueSystem;
using DarkTonic.MasterAudio;
using dalreno;


/// <summary>
/// New Lua Functions class (different from the LuaFunctions class offered by the Dialogue System,
/// include anything we will use to modify game parameters through the conversations.
///
/// To add a function, you just need to use that function at the method of the class, that's it!
/// Do not forget to register it and unregister it at the Enable and Disable methods.
/// </summary>

public class LuaFunctions : dalreno.Singleton<LuaFunctions> 
{
	private Transform currentNPC;

	public  bool deal = false;
	private int pageIndex;

	//__________________Methods______________________

	void Start ()
	{
	}
	/// <summary>
	/// Methods are found by name through reflection, so each registered name must match a public
	/// method name.
	/// </summary>
	void OnEnable()
	{
		//Tools to communicate with the outside through lua conversations//

		//Getters and Setters
		PixelCrushers.DialogueSystem.Lua.RegisterFunction("GetCash", this, typeof(LuaFunctions).GetMethod("GetCash"));
		PixelCrushers.DialogueSystem.Lua.RegisterFunction("GetWeed", this, typeof(LuaFunctions).GetMethod("GetWeed"));
		PixelCrushers.DialogueSystem.Lua.RegisterFunction("SetCash", this, typeof(LuaFunctions).GetMethod("SetCash"));
		PixelCrushers.DialogueSystem.Lua.RegisterFunction("GetHealth", this, typeof(LuaFunctions).GetMethod("GetHealth"));
		PixelCrushers.DialogueSystem.Lua.RegisterFunction("SetHealth", this, typeof(LuaFunctions).GetMethod("SetHealth"));
		PixelCrushers.DialogueSystem.Lua.RegisterFunction("SetLevel", this, typeof(LuaFunctions).GetMethod("SetLevel"));
		PixelCrushers.DialogueSystem.Lua.RegisterFunction("GetLevel", this, typeof(LuaFunctions).GetMethod("GetLevel"));
		PixelCrushers.DialogueSystem.Lua.RegisterFunction("GetSkillLevel", this, typeof(LuaFunctions).GetMethod("GetSkillLevel"));

		//UI and audio functions
		PixelCrushers.DialogueSystem.Lua.RegisterFunction("PlaySound", this, typeof(LuaFunctions).GetMethod("PlaySound"));
		PixelCrushers.DialogueSystem.Lua.RegisterFunction("SetActive", this, typeof(LuaFunctions).GetMethod("SetActive"));
		PixelCrushers.DialogueSystem.Lua.RegisterFunction("ShowMenu", this, typeof(LuaFunctions).GetMethod("ShowMenu"));
		PixelCrushers.DialogueSystem.Lua.RegisterFunction("ShowThought", this, typeof(LuaFunctions).GetMethod("ShowThought"));

		//Actions
		PixelCrushers.DialogueSystem.Lua.RegisterFunction("SwitchWeapons", this, typeof(LuaFunctions).GetMethod("SwitchWeapons"));
		PixelCrushers.DialogueSystem.Lua.RegisterFunction("Censor", this, typeof(LuaFunctions).GetMethod("Censor"));
	}

	void OnDisable()
	{
		PixelCrushers.DialogueSystem.Lua.UnregisterFunction("GetCash");
		PixelCrushers.DialogueSystem.Lua.UnregisterFunction("SetCash");
		PixelCrushers.DialogueSystem.Lua.UnregisterFunction("GetWeed");
		PixelCrushers.DialogueSystem.Lua.UnregisterFunction("GetHealth");
		PixelCrushers.DialogueSystem.Lua.UnregisterFunction("SetHealth");
		PixelCrushers.DialogueSystem.Lua.UnregisterFunction("SetLevel");
		PixelCrushers.DialogueSystem.Lua.UnregisterFunction("GetLevel");
		PixelCrushers.DialogueSystem.Lua.UnregisterFunction("GetSkillLevel");
		PixelCrushers.DialogueSystem.Lua.UnregisterFunction("PlaySound");
		PixelCrushers.DialogueSystem.Lua.UnregisterFunction("SetActive");
		PixelCrushers.DialogueSystem.Lua.UnregisterFunction("ShowMenu");
		PixelCrushers.DialogueSystem.Lua.UnregisterFunction("ShowThought");
		PixelCrushers.DialogueSystem.Lua.UnregisterFunction("SwitchWeapons");
		PixelCrushers.DialogueSystem.Lua.UnregisterFunction("Censor");
	}


	/// <summary>
	/// Lua numbers are doubles, so getters return double and setters take double.
	/// </summary>
	public double GetLevel() 
	{
		return Singleton<WL>.Instance.Level;
	}

	public void SetLevel(double value) 
	{
		// The cast truncates toward zero: 2.9 becomes level 2.
		Singleton<WL>.Instance.Level = (int)value;
	}

	public double GetCash() 
	{
		return Singleton<WL>.Instance.Cash;
	}

	public void SetCash(double cash) 
	{
		Singleton<WL>.Instance.Cash = (int)cash;
	}

	public double GetWeed() 
	{
		return Singleton<WL>.Instance.Weed;
	}

	public double GetIce() 
	{
		return 0;
	}

	public double GetHealth() 
	{
		return Singleton<Manager>.Instance.stoner.PlayerNPC.Health;
	}

	public void SetHealth(double value) 
	{
		// Health is truncated to a whole number before storing: 37.8 becomes 37.
		Singleton<Manager>.Instance.stoner.PlayerNPC.Health = (int)value;
	}
		
	public void PlaySound (string sound)
	{
		MasterAudio.PlaySound3DAtTransformAndForget (sound, Singleton<Manager>.Instance.stoner.player);
	}

	public void SetActive (string objectName)
	{
		// Runs the sequencer's SetActive command on the object with this name.
		DialogueManager.PlaySequence("SetActive("+objectName+",true);");
	}

	public double GetSkillLevel (string skill)
	{
		return Singleton<Skillz>.Instance.GetSkillLevel (skill);
	}
		
	public string Censor (string cuss)
	{
		// Keeps the first character and stars the rest: "word" becomes "w***". An empty string
		// throws in Substring.
		int length = cuss.Length - 1;
		string censored = cuss.Substring (0, 1);

		for (int i = 0; i < length; i++)
		{
			censored += "*";
		}

		return censored;
	}

	public void ShowMenu (double page)
	{
		pageIndex = (int)page;
		// The menu opens 0.1 seconds later; a second call within that time overwrites pageIndex.
		Invoke ("DelayedMenu", .1f);
    }

	private void DelayedMenu ()
	{
		Singleton<UI> .Instance.ShowMainMenu (pageIndex);
	}

	public void ShowThought (string message)
	{
		Singleton<UI> .Instance.ShowThought (message);
	}

	public void SwitchWeapons ()
	{
		Singleton<Manager>.Instance.stoner.PlayerNPC.combat.SwitchWeapon ();
	}

	/// <summary>
	/// Dialogue events!
	/// Those events will happen alongwith the conversations of the game, but those are not game parameters
	/// but more around the audio and the mechanics we have already put in place.
	/// </summary>
	private void OnConversationStart(Transform actor) 
	{
		// deal picks the music track and is cleared at conversation end, so it must be set again
		// for each deal.
		if (!deal)
		{
			Singleton<AudioManager>.Instance.PlayTemp ("BGM", "Convo");
		}

		else
		{
			Singleton<AudioManager>.Instance.PlayTemp ("BGM", "Deal");
		}
    }

	private void OnConversationLine(Subtitle subtitle) 
	{
		// Only the first line's listener is kept for the whole conversation.
		if (currentNPC == null)
		{
			currentNPC = subtitle.listenerInfo.transform;
		}
    }

	private void OnConversationEnd(Transform actor) 
	{
		deal = false;
		Singleton<AudioManager>.Instance.ResumeGameMusic();
		// Cleared so the next conversation records its own listener.
		currentNPC = null;
	}
}
