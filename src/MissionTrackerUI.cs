using UnityEngine;
using PixelCrushers.DialogueSystem;
using dalreno;

/// <summary>
/// Draws the current mission in the quest track template below it (the one TaskManager uses for a
/// job): the title and the active entries, whose [var=...] tags show the Lua counters. It sits under
/// the Dialogue Manager, so quest changes, which broadcast "UpdateTracker" there, redraw it too.
/// </summary>
public class MissionTrackerUI : MonoBehaviour
{
	UnityUIQuestTrackTemplate template;

	void Awake()
	{
		template = GetComponentInChildren<UnityUIQuestTrackTemplate>(true);
	}

	public void UpdateTracker()
	{
		Mission mission = Singleton<MissionManager>.Instance.currentMission;

		// A mission stays current until FinishMission clears it after SetSuccess, so the quest
		// state decides whether it is still shown.
		if (mission == null || !mission.IsActive)
		{
			// A running job keeps the template; TaskManager draws it.
			if (!Singleton<TaskManager>.Instance.IsTaskActive())
			{
				template.gameObject.SetActive(false);
			}
			return;
		}

		string entries = string.Empty;
		int count = QuestLog.GetQuestEntryCount(mission.MissionName);
		// Quest entries are numbered from 1.
		for (int i = 1; i <= count; i++)
		{
			if (QuestLog.GetQuestEntryState(mission.MissionName, i) == QuestState.Active)
			{
				if (entries.Length > 0)
				{
					entries += "\n";
				}
				entries += FormattedText.Parse(QuestLog.GetQuestEntry(mission.MissionName, i), DialogueManager.MasterDatabase.emphasisSettings).text;
			}
		}

		template.gameObject.SetActive(true);
		template.description.text = mission.MissionTitleCensored;
		template.entryDescription.text = entries;
	}
}
