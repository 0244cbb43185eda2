/*
 * Runs one mission whose Dialogue System quest has the same name as its GameObject. Enabling it
 * makes it MissionManager's current mission, activates its quest, resets the Lua tracking
 * variables and raises two attempt counters. MissionManager then ends it through SetSuccess,
 * OnSkip, OnFail or SetUnassigned. The inspector strings hold the Lua and sequencer commands that
 * run on fail and on skip.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;

public class Mission : MonoBehaviour 
{
	public bool resetVariables = false;
	public bool onResetRecreateLevel = false;

	public string missionMusic = string.Empty;
	public int setLevelNumber = 0;

	[Header("ON MISSION FAIL")]
	[TextArea] public string sequence = string.Empty;
	[TextArea] public string lua = string.Empty;

	[TextArea]
	[Header("ON MISSION SKIP")]
	public string sequence2 = string.Empty;
	[TextArea] public string lua2 = string.Empty;
	public int skipCost = 1;

	void OnEnable () 
	{
		// OnMissionStarted must run before MissionValueInit, because MissionValueInit reads
		// resetVariables from the current mission that this call sets.
		dalreno.Singleton<MissionManager>.Instance.OnMissionStarted (this);
		
		QuestLog.SetQuestState (MissionName, QuestState.Active);
		dalreno.Singleton<MissionManager>.Instance.MissionValueInit ();
		
		// Both counters rise on every start, not on a failure. For example, with a stored value of
		// 2, a third start writes 3 under the key "MF_" plus the name and into the quest's Fails
		// field.
		dalreno.Singleton<ASS>.Instance.SetInt ("MF_" + MissionName, dalreno.Singleton<ASS>.Instance.GetInt ("MF_" + MissionName, 0) + 1);
		DialogueLua.SetQuestField (MissionName, "Fails", DialogueLua.GetQuestField (MissionName, "Fails").AsInt + 1);
	}

	public void SetSuccess ()
	{
		// The state check makes repeat calls harmless: the notification, sound, level change and
		// save happen only on the first success.
		if (QuestLog.GetQuestState (MissionName) != QuestState.Success) 
		{
			QuestLog.SetQuestState(MissionName, QuestState.Success);
			int entryCount = QuestLog.GetQuestEntryCount(MissionName);
			// Quest entries are numbered from 1, so the loop runs from 1 to entryCount inclusive.
			for(int i = 1; i <= entryCount; ++i)
			{
				QuestLog.SetQuestEntryState(MissionName, i, QuestState.Success);
			}
			
			dalreno.Singleton<UI>.Instance.ShowNotification("Mission Complete: " + FormattedText.Parse(DialogueLua.GetQuestField(MissionName, "Title").AsString, DialogueManager.MasterDatabase.emphasisSettings).text);
			
			dalreno.Singleton<AudioManager>.Instance.PlayMissionOver(true);

			if (setLevelNumber > 0)
			{
				// WL.Level ignores values that are not above the current level, so this can only
				// raise the level; when it does, it fires onLevelUp.
				dalreno.Singleton<WL>.Instance.Level = setLevelNumber;
			}
			dalreno.Singleton<MissionManager>.Instance.OnSave();
		}
	}

	public void OnSkip ()
	{
		if (!string.IsNullOrEmpty (lua2))
		{
			Lua.Run (lua2);
		}
		
		if (!string.IsNullOrEmpty (sequence2))
		{
			DialogueManager.PlaySequence (sequence2);
		}		
	}
	
	public void OnFail () 
	{
		if (!string.IsNullOrEmpty (lua))
		{
			Lua.Run (lua);
		}
		
		if (!string.IsNullOrEmpty (sequence))
		{
			DialogueManager.PlaySequence (sequence);
		}
	}
	
	public void SetUnassigned () 
	{
		QuestLog.SetQuestState (MissionName, QuestState.Unassigned);
		int entryCount = QuestLog.GetQuestEntryCount (MissionName);
		for (int i = 1; i <= entryCount; ++i) 
		{
			if (i == 1)
			{
				QuestLog.SetQuestEntryState (MissionName, i, QuestState.Active);
			}
			else
			{
				QuestLog.SetQuestEntryState (MissionName, i, QuestState.Unassigned);
			}
		}

		dalreno.Singleton<MissionManager>.Instance.OnSave();
	}

	public bool IsActive
	{
		get { return QuestLog.IsQuestActive(MissionName); }
	}
	
	public string MissionName 
	{
		// The quest key is the GameObject name. MissionManager renames each clone to the prefab's
		// name so this lookup still matches.
		get { return name; }
	}
	
	public string MissionTitle 
	{
		get { return DialogueLua.GetQuestField (MissionName, "Title").AsString; }
	}
	
	public string MissionTitleCensored
	{
		get { return FormattedText.Parse(MissionTitle, DialogueManager.MasterDatabase.emphasisSettings).text; }
	}
	
	public string FailMessage 
	{
		get 
		{ 
			string rawTitle = DialogueLua.GetQuestField(MissionName, "Title").AsString;
			string censoredTitle = FormattedText.Parse(rawTitle, DialogueManager.MasterDatabase.emphasisSettings).text;
			return "\"" + censoredTitle + "\" Mission Failed! " + DialogueLua.GetQuestField (MissionName, "Failure_Description").AsString;
		}
	}

	public int FailCount 
	{
		get
		{
			return DialogueLua.GetQuestField (MissionName, "Fails").AsInt;
		}
	}
}
