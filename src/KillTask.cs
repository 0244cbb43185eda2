/*
 * Defines a task that asks the player to kill members of one gang, alternating between untimed and
 * timed runs. GetTaskRequirements picks the gang by cycling through killGangs and sets the kill
 * target. FinalReward calls it after working out the reward. UpdateTask counts matching kills and
 * either completes the task or refreshes the tracker. Timed runs start a once-per-second countdown
 * coroutine that fails the task at zero, and it is stopped by name when the task fails, is
 * cancelled or completes.
 */
using UnityEngine;
using System.Collections;

public class KillTask : Task {

	[TextArea]
	public string	descriptionTime;
	public float   	requiredFree;
	public float 	requiredTimed;
	public int 		timeAvailableMin;
	
	public GanglandManager.GangName[] killGangs;
	
	GanglandManager.GangName 	targetGang;
	int 						current;
	int 						required;
	float 						timeLeft;
	bool 						isTimeBased;
	

	public override string TaskDescription
	{
		get { 
			// Count 0 gives the singular gang name here. The time text is added only on timed
			// runs.
			string taskDescription = description.Replace("%r", required.ToString()).Replace("%g", FormattedGangName(targetGang,0));
			if (isTimeBased)
				taskDescription += descriptionTime.Replace("%t", TimeToString(timeAvailableMin*60f));
			return taskDescription;
		 }
	}
	
	public override string TaskProgress {
		get { 
			string progress = string.Empty;
			switch(tracking)
			{
			case Task.Track.KILL: 
				// For example, required 4 and current 1 gives "Take out 3". The plural follows
				// required, not the number left.
				progress = "Take out " + (required-current) + " " + FormattedGangName(targetGang,required);
				break;
			}
			if (isTimeBased)
				progress += " in " + TimeToString(timeLeft);
			progress += ".";
			return progress;
		}
	}

	public override int FinalReward
	{
		get {
			// For example, baseReward 100, one set complete and rewardFactor 2 gives 100 * 2^2 =
			// 400. Requirements are refreshed only after the reward is read.
			int reward = (int)(baseReward * Mathf.Pow(GetSetsComplete()+1,rewardFactor));
            GetTaskRequirements();
			return reward;
		}
	}

	public override void GetTaskRequirements()
    {
		// Even completion counts give an untimed run and odd counts a timed one.
		isTimeBased = (TimesComplete%2 == 0) ? false : true;
		int sets = GetSetsComplete() + 1;
		int run = TimesComplete +1;
		int gangIndex = TimesComplete % killGangs.Length;
		// For example, sets 2 with gangIndex 1 gives scale 1. Later gangs in the list therefore
		// need fewer kills per set.
		float scale = ((float)sets / (gangIndex+1));


		targetGang = killGangs [gangIndex];

		if (isTimeBased)
		{
			timeLeft = timeAvailableMin*60f;
			// E.g. requiredTimed 4, TimesComplete 1 (run 2), scale 1 gives 4 * 2 / 2 = 4 kills.
			required = (int)((requiredTimed*run/2)*scale);
			current = 0;
		}
		else
		{
			// E.g. requiredFree 2, TimesComplete 0 (run 1), sets 1, gangIndex 0 gives 2 * 2 / 2 * 1
			// = 2 kills.
			required = (int)((requiredFree*(run+1)/2)*scale);
			current = 0;
		}
		
	}

	string FormattedGangName(GanglandManager.GangName gangname, int count)
	{
		//special case for police
		if (gangname == GanglandManager.GangName.POLICE)
		{
			if (count > 1)
				return "Cops";
			else
				return "Cop";
		}
		
		string name = ToTitleCase(gangname.ToString());

		if (count > 1)
			return name+"s";

		return name;
	}

	string ToTitleCase(string stringToConvert)
	{
		string firstLetter = stringToConvert[0].ToString();
		return (stringToConvert.Length>0) ? firstLetter.ToUpper() + stringToConvert.Substring(1).ToLower() : stringToConvert;
	}
	
	public override void UpdateTask(int amount, object data){
		base.UpdateTask (amount, data);
		// data must be a boxed int, or the unboxing cast throws. Kills of other gangs still fall
		// through to the completion check.
		GanglandManager.GangName gang = (GanglandManager.GangName)(int)data;
		if (gang == targetGang)
			current += amount;

		if (current >= required)
			TaskManager.Instance.CompleteTask(this);
		else
			TaskManager.Instance.UpdateTaskTracker();
	}

	/// <summary>
	/// timeLeft drops by one for each real second waited. When it reaches zero the task fails.
	/// </summary>
	IEnumerator TaskTimer()
	{
		while (timeLeft > 0)
		{
			yield return new WaitForSeconds(1);
			timeLeft--;
			TaskManager.Instance.UpdateTaskTracker();
		}
		TaskManager.Instance.FailTask();
	}

	public override void OnBeginTask ()
	{
		base.OnBeginTask ();
		if (isTimeBased)
			StartCoroutine("TaskTimer");
	}

	public override void OnFailTask ()
	{
		base.OnFailTask ();
		StopCoroutine("TaskTimer");
	}

	public override void OnCancelTask ()
	{
		base.OnCancelTask ();
		StopCoroutine("TaskTimer");
	}

	public override void OnCompleteTask ()
	{
		base.OnCompleteTask ();
		StopCoroutine("TaskTimer");
	}
	
}
