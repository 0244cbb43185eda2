/*
 * Colours the job button by job state and schedules local notifications for jobs while the app is
 * paused. A coroutine started on enable re-checks the state every checkFrequency seconds after a
 * three-second delay, and TaskManager also calls UpdateIcon after each job change. Pending
 * notifications are cancelled in Awake and on resume, and rescheduled on each pause. The HUD and
 * menu job buttons are shown only above level 1 and updated on level-up events.
 */
using UnityEngine;
using System.Collections;
using dalreno;
using UnityEngine.UI;
using System;
using Velnotia.Notifications;
using Velnotia.Notifications.IOS;

public class TaskNotifier : MonoBehaviour {

    enum State
    {
        AVAILABLE,
        EXPIRE,
        NORMAL
    }
    public float checkFrequency = 60;
    /// <summary>
    /// Lead time before expiry at which a job counts as expiring and its notification fires; 1 hour
    /// becomes 3600 seconds in Awake.
    /// </summary>
    public float advancedExpireNotificationInHrs = 1;

    /// <summary>
    /// Starts as NORMAL, so colour and sound change only once the computed state first differs.
    /// </summary>
    State buttonState = State.NORMAL;
    public Button taskButton;
    public GameObject hudButton, taskMenuButton;
    /// <summary>
    /// Indexed by state: 0 normal, 1 available, 2 expiring, so three entries are needed.
    /// </summary>
    public Color[] stateColors;

    float expiryOffsetInSecs;

    void Awake()
    {
        expiryOffsetInSecs = advancedExpireNotificationInHrs * 60 * 60;
        AndroidNotifications.cancelAll();
        IOSNotifications.cancelAll();
    }

    void Start()
    {
        EnableTaskButtons(Singleton<WL>.Instance.Level);
    }

    void EnableTaskButtons(int level)
    {
        if (level > 1)
        {
            hudButton.SetActive(true);
            taskMenuButton.SetActive(true);
        }
        else
        {
            hudButton.SetActive(false);
            taskMenuButton.SetActive(false);
        }
    }

    void OnEnable()
    {
        StartCoroutine("CheckTasks");
        Singleton<WL>.Instance.onLevelUp += EnableTaskButtons;
    }

    void OnDisable()
    {
        Singleton<WL>.Instance.onLevelUp -= EnableTaskButtons;
    }

    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            ScheduleNotifications();
        }
        else
        {
            AndroidNotifications.cancelAll();
            IOSNotifications.cancelAll();
            UpdateIcon();
        }
    }

    IEnumerator CheckTasks()
    {
        yield return new WaitForSeconds(3);
        // The loop checks enabled after each wait, so it ends at the first pass after the
        // component is disabled.
        while (enabled)
        {
            UpdateIcon();
            yield return new WaitForSeconds(checkFrequency);
        }
    }
    public void UpdateIcon()
    {
        State currentState = State.NORMAL;

        //IF TASK IS ACTIVE
        if (TaskManager.Instance.IsTaskActive())
        {
            currentState = State.NORMAL;
        }
        else
        {
            //If any task is available
            for (int i = 0; i < TaskManager.Instance.tasks.Length; i++)
            {
                // Any available task sets AVAILABLE; the first with less than the lead time before
                // expiry sets EXPIRE and ends the search, so EXPIRE wins. Reading IsAvailable here
                // can also expire tasks.
                if (TaskManager.Instance.tasks[i].IsAvailable)
                {
                    currentState = State.AVAILABLE;

                    if (TaskManager.Instance.tasks[i].GetExpiryTime() < expiryOffsetInSecs)
                    {
                        currentState = State.EXPIRE;
                        break;
                    }
                }
            }
        }

        // Colour and sound apply only on a change of state, so a steady state does not replay its
        // sound every check.
        if (currentState != buttonState)
        {
            buttonState = currentState;

            ColorBlock block = taskButton.colors;
            switch (buttonState)
            {
                default: block.normalColor = stateColors[0]; break;
                case State.AVAILABLE:
                    block.normalColor = stateColors[1];
                    DarkTonic.MasterAudio.MasterAudio.PlaySound("ice");
                    break;
                case State.EXPIRE:
                    block.normalColor = stateColors[2];
                    DarkTonic.MasterAudio.MasterAudio.PlaySound("warning");
                    break;
            }
            taskButton.colors = block;
        }
    }

    void ScheduleNotifications()
    {
        for (int i = 0; i < TaskManager.Instance.tasks.Length; i++)
        {
            Task task = TaskManager.Instance.tasks[i];

            if (task.IsActive)
                continue;

            //Expiring
            if (task.IsVisible && task.GetExpiryTime() - expiryOffsetInSecs > 0 && !task.GetCompleteSet() && task.TimesComplete > 0)
            {
                // Only partly done sets with more than the lead time left get a warning, timed to
                // fire that lead time before expiry.
                SetExpireNotification(task, i);
            }

            //Available
            if (task.IsUnlocked && !task.IsAvailable && !task.GetCompleteSet() && task.TimesComplete > 0)
            {
                // Ids are offset by 100 from the expiry ids so each task's two notifications stay
                // distinct for up to 100 tasks.
                SetAvailableNotification(task, i + 100);
            }
        }
    }

    void SetExpireNotification(Task task, int id)
    {
        Setting s = Singleton<GameSettings>.Instance.GetSetting(Setting.Type.Notifications);
        // A Notifications setting of 1 or 3 turns expiry warnings off; 2 or 3 turns availability
        // notices off.
        if (s.Value == 1 || s.Value == 3)
            return;

        string title = "\"" + task.taskTitle + "\" is about to expire!";
        string body = "Your Progress: " + task.GetPercentComplete() + "% Reward: " + task.FinalReward + " BitCash!";
        string ticker = task.taskFrom + " is getting tired of waiting!";
        // With 5000 seconds to expiry and a one-hour lead, the notice fires in 1400 seconds.
        TimeSpan delay = TimeSpan.FromSeconds(task.GetExpiryTime() - expiryOffsetInSecs);

        BuildNotification(id, title, body, ticker, delay, "thl_icon", "notify", "#F10000");
    }

    void SetAvailableNotification(Task task, int id)
    {
        Setting s = Singleton<GameSettings>.Instance.GetSetting(Setting.Type.Notifications);
        if (s.Value == 2 || s.Value == 3)
            return;

        string title = task.taskFrom + " has a new job for you!";
        string body = "Job Expires In: " + task.GetTimerString(true) + " Reward: " + task.FinalReward + " BitCash!";
        // Once the set has progress, the title names the job and the body shows progress instead
        // of the expiry time.
        if (task.GetPercentComplete() != 0)
        {
            title = "\"" + task.taskTitle + "\" is available!";
            body = "Your Progress: " + task.GetPercentComplete() + "% Reward: " + task.FinalReward + " BitCash!";
        }
        string ticker = task.taskFrom + " has a job for you!";
        TimeSpan delay = TimeSpan.FromSeconds(task.GetAvailableTime());

        BuildNotification(id, title, body, ticker, delay, "thl_icon", "notify", "#36CC41");
    }

    void BuildNotification(int id, string title, string body, string ticker, TimeSpan delay, string icon, string sound, string color)
    {
        NotificationBuilder builder = new NotificationBuilder(id, title, body);
        builder.setTicker(ticker).setDefaults(-1)
              .setAlertOnlyOnce(true)
              .setDelay(delay)
              .setRepeating(false)
              .setSmallIcon("weed_notif")
              .setLargeIcon(icon)
              .setColor(color)
              .setSound(sound)
              .setAutoCancel(true);

        AndroidNotifications.scheduleNotification(builder.build());
    }
}
