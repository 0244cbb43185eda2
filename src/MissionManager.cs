/*
 * Runs the mission lifecycle and the level objects that hold missions. On start it restores
 * Dialogue System save data from the "Missions" string, spawns the levels near the player's level
 * and reverts any mission that was left active. StartMission clones a mission, and the clone's
 * OnEnable reports back through OnMissionStarted. FinishMission, FailMission, SkipMission or
 * ResetMission then end that mission. Level-ups spawn the next level and may drop an old one.
 * OnSave writes the save data back to "Missions".
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PixelCrushers.DialogueSystem;

[Serializable]
public class MissionManager : dalreno.Singleton<MissionManager> 
{
	public Mission currentMission			= null;
	public List<LevelInfo> levelList 		= new List<LevelInfo>();
	public Dictionary <int,LevelInfo> activeLevels	= new Dictionary<int, LevelInfo>();
	
	[HideInInspector]public string repeatMissionMessage  = null;
	[HideInInspector]public string bossName  = null;
	private LevelInfo currentMissionLevel;

	void Start () 
	{
		// MissionReset runs after the save is applied, so a quest saved as active (a mission
		// interrupted mid-play) is reverted before the fresh state is saved.
		PersistentDataManager.ApplySaveData(dalreno.Singleton<ASS>.Instance.GetString("Missions",null), DatabaseResetOptions.RevertToDefault);
		LoadLevels();
		MissionReset();
		OnSave();
	}
	
	public void OnSave () 
	{
		dalreno.Singleton<ASS>.Instance.SetString("Missions", PersistentDataManager.GetSaveData());
	}

	void OnEnable()
	{
		dalreno.Singleton<WL>.Instance.onLevelUp += OnLevelUp;

		// Each function is found by name through reflection, so each string must match a public
		// method of this class. OnDisable unregisters the same names.
		Lua.RegisterFunction ("StartMission", this, typeof(MissionManager).GetMethod ("StartMission"));
		Lua.RegisterFunction ("FinishMission"	, this, typeof(MissionManager).GetMethod ("FinishMission"));
		Lua.RegisterFunction ("FailMission"		, this, typeof(MissionManager).GetMethod ("FailMission"));
		Lua.RegisterFunction ("FailMissionName"	, this, typeof(MissionManager).GetMethod ("FailMissionName"));
		Lua.RegisterFunction ("MissionsMissing"	, this, typeof(MissionManager).GetMethod ("MissionsMissing"));
	}
	
	void OnDisable()
	{
		dalreno.Singleton<WL>.Instance.onLevelUp -= OnLevelUp;

		Lua.UnregisterFunction ("StartMission");
		Lua.UnregisterFunction ("FinishMission");
		Lua.UnregisterFunction ("FailMission");
		Lua.UnregisterFunction ("FailMissionName");
		Lua.UnregisterFunction ("MissionsMissing");
	}

	private void LoadLevels ()
	{
		int playerLevel = dalreno.Singleton<WL>.Instance.Level;
		foreach (LevelInfo levelInfo in levelList)
		{
			// Spawns the levels within one of the player's level; for example, at level 4 it
			// spawns entries 3, 4 and 5.
			if( levelInfo.level <= playerLevel + 1 &&  levelInfo.level >= playerLevel - 1)
			{
				InitLevelResource(levelInfo.level);
			} 
		}
	}

	private void OnLevelUp (int newLevel)
	{
		bool unloadUnusedAssets = false;
		// Spawns the level after the new one. For example, on reaching level 5 it spawns level 6
		// and drops an active level keyed below 4.
		InitLevelResource(newLevel + 1);
		
		foreach (KeyValuePair<int, LevelInfo> pair in  activeLevels)
		{
			if (pair.Key < newLevel - 1)
			{
				// Removing an entry from a Dictionary invalidates its enumerator, so the loop
				// breaks at once; at most one old level goes per level-up.
				activeLevels.Remove(pair.Key);
				GameObject.Destroy(pair.Value.gameObject);
				unloadUnusedAssets	= true;
				break;

			}
		}
		
		if (unloadUnusedAssets)
		{
			Resources.UnloadUnusedAssets();
		}
	}
	
	private void InitLevelResource(int levelNo)
	{
		foreach (LevelInfo levelInfo in levelList)
		{
			if( levelNo == levelInfo.level &&  !activeLevels.ContainsKey(levelInfo.level))
			{
				// instantiate level
				GameObject levelClone = GameObject.Instantiate(levelInfo.gameObject);
				// The clone takes the entry's name and becomes a child of this manager. The loop
				// stops at the first matching entry, and a level already in activeLevels is not
				// spawned again.
				levelClone.name = levelInfo.name;
				levelClone.transform.SetParent(transform); // set as child.
				levelClone.SetActive(true);
				break;
			} 
		}
	}
	
	public void MissionReset ()
	{
		// This resets every active quest, not only the current mission's. Each quest's state goes
		// to Unassigned, its first entry to Active and its other entries to Unassigned.
		string[] pendingMissions = QuestLog.GetAllQuests(QuestState.Active);
		
		for (int j = 0; j < pendingMissions.Length; j++) 
		{
			QuestLog.SetQuestState(pendingMissions[j], QuestState.Unassigned);
			int entryCount = QuestLog.GetQuestEntryCount(pendingMissions[j]);
			for (int i = 1; i <= entryCount; ++i) 
			{
				if (i == 1)
				{
					QuestLog.SetQuestEntryState(pendingMissions[j], i, QuestState.Active);
				}
				else
				{
					QuestLog.SetQuestEntryState(pendingMissions[j], i, QuestState.Unassigned);
				}
			}
		}

		if (pendingMissions.Length > 0) 
		{
			// Puts back the weed amount that MissionValueInit saved in WeedBalance, but only when
			// the mission set resetVariables.
			if (DialogueLua.GetVariable("ResetVariables").AsBool) 
			{
				dalreno.Singleton<WL>.Instance.Weed = DialogueLua.GetVariable("WeedBalance").AsInt;
			}
		}

		if(currentMission != null)
		{
			// With onResetRecreateLevel set, the level that holds the mission is destroyed and
			// spawned again from levelList, so the level starts fresh from its prefab. Otherwise
			// only the mission clone is destroyed.
			if(currentMission.onResetRecreateLevel && currentMissionLevel != null)
			{
				LevelInfo tmpLevel = currentMissionLevel;
				int levelKey = tmpLevel.level;
				activeLevels.Remove(levelKey);
				GameObject.Destroy(tmpLevel.gameObject);
				GameObject.Destroy(currentMission.gameObject);
				InitLevelResource(levelKey);
			}
			else
			{
				GameObject.Destroy(currentMission.gameObject);
			}
			currentMission = null;
		}

		dalreno.Singleton<UI>.Instance.UpdateTracker();
	}

	public void MissionsMissing()
	{
		// Missions are completed, delete all data and quit the game
		dalreno.Singleton<ASS>.Instance.DeleteData();
		Application.Quit();
	}

	public void MissionValueInit()
	{
		// The counters start at zero for each mission, and WeedBalance and CashBalance record the
		// player's holdings at the start. currentMission must be set before this runs, because the
		// method reads its resetVariables.
		DialogueLua.SetVariable("WeedSold", 0);
		DialogueLua.SetVariable("CashMade", 0);
		DialogueLua.SetVariable("CustomersServed", 0);
		DialogueLua.SetVariable("SpecialServed", 0);
		DialogueLua.SetVariable("TimeLeft",	0);
		DialogueLua.SetVariable("ItemsCollected", 0);
		DialogueLua.SetVariable("GangstersKilled", 0);
		DialogueLua.SetVariable("ResetVariables", currentMission.resetVariables);
		DialogueLua.SetVariable("WeedBalance", dalreno.Singleton<WL>.Instance.Weed);
		DialogueLua.SetVariable("CashBalance", dalreno.Singleton<WL>.Instance.Cash);
		DialogueLua.SetVariable("Item", string.Empty);
	}

	public void StartMission (string missionName)
	{
		//do not allow new mission while other missions are pending
		if(QuestLog.GetAllQuests(QuestState.Active).Length > 0 || QuestLog.GetQuestState(missionName) ==  QuestState.Success)
		{
			return;
		}

		foreach(KeyValuePair<int, LevelInfo> levelPair in activeLevels)
		{
			LevelInfo levelInfo = levelPair.Value;
			foreach(Mission mission in levelInfo.missions)
			{
				if (mission.MissionName == missionName)
				{
					currentMissionLevel = levelInfo;
					GameObject clone = GameObject.Instantiate(mission.gameObject);
					// Instantiate adds a suffix to the name, and putting back the prefab name
					// keeps MissionName equal to the quest name. Activating the clone runs
					// Mission.OnEnable, which sets currentMission.
					clone.name = mission.name;
					clone.transform.SetAsFirstSibling();
					clone.SetActive(true);
					repeatMissionMessage = "Talk to " + bossName + " to repeat\n\"" + mission.MissionTitle + "\"";
					break;
				}
			}
		}

		if (dalreno.Singleton<TaskManager>.Instance.IsTaskActive ()) 
		{
			DialogueManager.ShowAlert ("Job \"" + dalreno.Singleton<TaskManager>.Instance.currentTask.taskTitle + "\" canceled!", 5f);
			dalreno.Singleton<TaskManager>.Instance.CancelTask ();
		}

		dalreno.Singleton<Manager>.Instance.stoner.gameObject.SendMessage ("SavePosition");
		OnSave ();
	}

	public void FinishMission (string missionName)
	{
        // if we are  currently active mission then make it as success.
		if ((currentMission != null) && (currentMission.MissionName == missionName)) 
		{
			currentMission.SetSuccess ();
			currentMission = null;
			repeatMissionMessage = null;
		} 
		else 
		{
			QuestLog.SetQuestState(missionName,  QuestState.Success);
		}

		dalreno.Singleton<Manager>.Instance.stoner.gameObject.SendMessage ("SavePosition");
	}

	public void FailMission () 
	{
		if (currentMission != null)
		{
			DialogueManager.StopConversation();
			dalreno.Singleton<GameStateManager>.Instance.GameOver ();		
		}
	}

	public void FailMissionName(string missionName)
	{
		if (currentMission != null && currentMission.MissionName == missionName)
		{
			DialogueManager.StopConversation();
			dalreno.Singleton<GameStateManager>.Instance.GameOver ();
		}
	}

	public void OnMissionStarted (Mission mission)
	{
		currentMission = mission;
	}
	
	public void SkipMission ()
	{
		if (currentMission != null) 
		{
			// SetSuccess runs first so that MissionReset no longer sees this quest as active and
			// does not revert it; the reset then destroys the clone.
			currentMission.SetSuccess ();
			currentMission.OnSkip ();
			MissionReset ();
			repeatMissionMessage = null;
		}
	}

	public void ResetMission ()
	{
		if (currentMission != null)
		{
			// Here the quest is still active, so MissionReset sets it back to Unassigned and the
			// mission can be started again.
			currentMission.OnFail ();
			MissionReset ();
		}
	}

	public bool IsMissionActive ()
	{
		return currentMission != null;
	}
}
