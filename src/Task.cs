/*
 * Models a repeatable job whose progress, counted in completions, is grouped into sets of
 * stepCount steps and saved as a two-long pair under "Task_" plus taskID. Timing runs either from
 * the last completion in freqInSec periods or, with startAtSpecTime, from a daily clock time that
 * stays open for lastForHrs. IsUnlocked, IsVisible and IsAvailable combine level, sets done, wait
 * and expiry, and reading IsAvailable can expire and save the task. Subclasses supply description,
 * progress, reward, requirements and event handling, while the begin, cancel, fail and complete
 * handlers set IsActive and save.
 */
using UnityEngine;
using dalreno;
using PixelCrushers.DialogueSystem;
using System;

public class Task : MonoBehaviour
{
    /// <summary>
    /// Chooses which kind of event passed to TaskManager.UpdateTask advances this task; events of
    /// other kinds are ignored.
    /// </summary>
    public enum Track
    {
        CUSTOM,
        HARVEST,
        DEAL,
        MONEY,
        DRUGS,
        KILL
    }

    [Header("TASK DESCRIPTION")]
    public string taskID;
    public string taskFrom, taskTitle;
    public Sprite taskLogo;
    /// <summary>
    /// Hours added to the first-run completion time; with 2 a new task becomes available two hours
    /// after first load.
    /// </summary>
    public double initialOffsetHrs;
    public bool startAtSpecTime;

    [Header("TIMING VALUES (SYSTEM TIME)")]
    public Vector2 startTime;

    [Header("TASK SETTINGS")]
    public Track tracking;
    public float rewardFactor;

    [Header("REQUIREMENT SETTINGS")]
    [TextArea]
    public string description;
    long freqInSec;

    [Header("TIMING VALUES (SINCE COMPLETE)")]
    public double frequencyInHrs = 3;
    /// <summary>
    /// Number of frequency periods to wait after a full set before the task opens again.
    /// </summary>
    public int timeOut = 3;
    public double lastForHrs = 1;

    public int startLevel = 2;
    public int stepCount = 5;
    public int maxSets = 3;

    [Header("REWARD SETTINGS")]
    public int baseReward = 500;

    public int TimesComplete { get; set; }
    public bool IsActive { get; set; }
    private DateTime LastComplete { get; set; }

    void Awake()
    {
        freqInSec = (long)(frequencyInHrs * 60 * 60);
        long[] data = Singleton<ASS>.Instance.GetArray<long>("Task_" + taskID, new long[2]);

        TimesComplete = (int)data[0];

        // A zero second entry, as in the default pair, is treated as no stored completion. Without
        // startAtSpecTime the completion is backdated one period so the wait is already used up,
        // leaving only initialOffsetHrs; with it, backdating a day keeps the recent-completion
        // check from pushing the start to tomorrow.
        if (data[1] == 0)
        {
            if(!startAtSpecTime)
                LastComplete = Singleton<TM>.Instance.TimeReal.Subtract(TimeSpan.FromSeconds(freqInSec)).AddHours(initialOffsetHrs);
            else
                LastComplete = Singleton<TM>.Instance.TimeReal.Subtract(TimeSpan.FromDays(1));
            SaveTaskData();
        }
        else
            LastComplete = DateTime.FromBinary(data[1]);
        GetTaskRequirements();
    }

    public virtual void SaveTaskData()
    {
        long[] data = new long[2] { TimesComplete, LastComplete.ToBinary() };
        Singleton<ASS>.Instance.SetArray<long>("Task_" + taskID, data);
    }
    public int CurrentStep
    {
        // With stepCount 5 and 7 completions this is 2.
        get { return (TimesComplete % stepCount); }
    }

    #region FUNCTIONS TO OVERRIDE--------------------------------
    public virtual string TaskDescription
    {
        get { return "Whatever"; }
    }
    public virtual string TaskProgress
    {
        get { return "123 Do something!"; }
    }
    public virtual int FinalReward
    {
        get { return 0; }
    }
    public virtual void GetTaskRequirements()
    {
    }
    public virtual void UpdateTask(int amount, object data = null)
    {
    }
    public virtual void OnBeginTask()
    {
        IsActive = true;
        SaveTaskData();
    }
    public virtual void OnCancelTask()
    {
        IsActive = false;
        SaveTaskData();
        GetTaskRequirements();
    }
    public virtual void OnFailTask()
    {
        IsActive = false;
        DialogueManager.ShowAlert("Job \"" + taskTitle + "\" failed!", 5);
        Singleton<AudioManager>.Instance.PlayMissionOver(false);
        GetTaskRequirements();
        SaveTaskData();
    }
    public virtual void OnCompleteTask()
    {
        if (!IsActive)
            return;
        IsActive = false;

        // Read before TimesComplete is incremented, so overrides price the reward from the state
        // the task was completed in.
        int reward = FinalReward;

        TimesComplete++;
        LastComplete = Singleton<TM>.Instance.TimeReal;

        // The reward is paid only when this completion finishes a set; otherwise a notice shows
        // progress and the wait until the next step.
        if (!GetCompleteSet())
        {
            Singleton<UI>.Instance.ShowNotification("\"" + taskTitle + "\" " + GetPercentComplete() + "% Complete.", "Continue the next stage in " + GetTimerString(false) + "!");
        }
        else
        {
            Singleton<WL>.Instance.Cash += reward;
            Singleton<UI>.Instance.ShowNotification("\"" + taskTitle + "\" Complete!", "You've earned " + reward + " BitCash!");
        }

        Singleton<AudioManager>.Instance.PlayMissionOver(true);
        SaveTaskData();
        GetTaskRequirements();
    }
    public virtual bool IsUnlocked
    {
        get
        {
            //Not for Level yet, OR all steps are done today
            if (Singleton<WL>.Instance.Level < startLevel || maxSets <= GetSetsComplete() || !TaskManager.Instance.TasksEnabled)
                return false;
            return true;
        }
    }
    public virtual bool IsVisible
    {
        get
        {
            // Hidden while waiting out the pause after a full set, before a first-ever
            // availability, and after expiry.
            if (!IsUnlocked)
                return false;

            //if complete set AND available time remaining
            if (GetCompleteSet() && GetAvailableTime() > 0)
                return false;

            //if first time AND available time remaining
            if (GetAvailableTime() > 0 && TimesComplete < 1)
                return false;

            //if expired
            if (GetExpiryTime() < 0)
                return false;

            return true;
        }
    }
    public virtual bool IsAvailable
    {
        get
        {
            if (!IsUnlocked)
                return false;

            if (GetAvailableTime() > 0)
                return false;

            if (GetExpiryTime() < 0)
            {
                ExpireTask();
                return false;
            }
            return true;
        }
    }
    void ExpireTask()
    {
        if(!GetCompleteSet() && TimesComplete > 0)
            DialogueManager.ShowAlert("Job \"" + taskTitle + "\" has expired!", 3);
        // Drops progress back to the start of the current set: with stepCount 5, 7 completions
        // become 5, and the wait restarts from now.
        TimesComplete -= TimesComplete % stepCount;
        LastComplete = Singleton<TM>.Instance.TimeReal;
        SaveTaskData();
        GetTaskRequirements();
    }
    public string GetTimerString(bool expiryTime)
    {
        float time = 0;
        if (expiryTime)
            time = GetExpiryTime();
        else
            time = GetAvailableTime();
        // A negative available time shows "N/A", meaning the task can already be started.
        if (time < 0)
            return "N/A";
        return TimeToString(time);
    }
    public virtual float GetAvailableTime()
    {
        if (!startAtSpecTime)
        {
            float elapsed = Singleton<TM>.Instance.SecondsSince(LastComplete);
            // With 3-hour periods and timeOut 3, a finished set waits 32400 seconds after the last
            // completion and a partial one 10800; a negative result means available.
            if (GetCompleteSet())
                return (freqInSec * timeOut - elapsed);
            else
                return (freqInSec - elapsed);
        }
        else
        {
            // With start 18:00 and lastForHrs 1: at 18:30 the shifted time 17:30 is before the
            // start, so today's start is kept and the result is -1800; at 19:30 the window has
            // passed and tomorrow's start is used. A completion within the last lastForHrs also
            // moves to tomorrow.
            DateTime sysTime = Singleton<TM>.Instance.TimeReal;

            //Start Time today
            DateTime use = new DateTime(sysTime.Year, sysTime.Month, sysTime.Day, (int)startTime.x, (int)startTime.y, 0);

            //is expired?
            sysTime = sysTime.Subtract(TimeSpan.FromHours(lastForHrs));

            //Check if we need to use tomorrow's start time
            if (use.Ticks < sysTime.Ticks || Singleton<TM>.Instance.SecondsSince(LastComplete) < lastForHrs * 60 * 60)
            {
                use = use.AddDays(1);
            }

            return -Singleton<TM>.Instance.SecondsSince(use); //(use - current time)
        }
    }
    public virtual float GetExpiryTime()
    {
        if (!startAtSpecTime)
        {
            float elapsed = Singleton<TM>.Instance.SecondsSince(LastComplete);
            // Expiry falls one period after availability: 43200 seconds after a finished set with
            // the values above, otherwise 21600.
            if (GetCompleteSet())
                return (freqInSec * (timeOut + 1) - elapsed);
            else
                return (freqInSec * 2 - elapsed);
        }
        else
        {
            // Continuing the -1800 example, 1800 seconds remain before expiry.
            return GetAvailableTime() + (float)lastForHrs * 60 * 60;
        }
    }
    #endregion----------------------------------------------------

    #region UTILITY FUNCTIONS--------------------------------------

    public string TimeToString(float seconds)
    {
        // The comparisons are strict, so exactly 3600 seconds shows "60m" and 60 seconds shows
        // "60s"; 5400 seconds rounds to "2h".
        if ((seconds / 3600) > 1)
        {
            return Mathf.RoundToInt(seconds / 3600).ToString() + "h";
        }
        else if ((seconds / 60) > 1)
        {
            return Mathf.RoundToInt(seconds / 60).ToString() + "m";
        }
        else
        {
            return Mathf.RoundToInt(seconds).ToString() + "s";
        }
    }

    public bool GetCompleteSet()
    {
        // With stepCount 5, counts 5 and 10 are complete sets; 0 and 7 are not.
        return (TimesComplete > 0 && TimesComplete % stepCount == 0);
    }
    public int GetPercentComplete()
    {
        // Seven completions with stepCount 5 give 40.
        return (int)((float)CurrentStep * 100 / stepCount);
    }
    public int GetSetsComplete()
    {
        return (TimesComplete / stepCount);
    }
    #endregion------------------------------------------------------
}
