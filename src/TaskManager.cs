/*
 * Holds at most one current job from the tasks array, refuses to start one while another job or a
 * mission runs, routes tracked events to it and clears it on cancel, fail or completion. After
 * each change it refreshes the notifier icon and the quest tracker, and IsTaskActive is exposed to
 * Lua while the component is enabled.
 */
using UnityEngine;
using dalreno;
using PixelCrushers.DialogueSystem;
using UnityEngine.UI;
using System.Collections.Generic;

public class TaskManager : Singleton<TaskManager>
{

    public Task[] tasks;
    public Task currentTask;

    public TaskNotifier notifier;
    public TaskHelper helper;

    UnityUIQuestTrackTemplate questTrackTemplate;

    public bool TasksEnabled { get; set; }

    void OnEnable()
    {
        // Paired with the unregister in OnDisable, so the Lua function exists only while this
        // component is enabled.
        Lua.RegisterFunction("IsTaskActive", this, typeof(TaskManager).GetMethod("IsTaskActive"));
    }

    void OnDisable()
    {
        Lua.UnregisterFunction("IsTaskActive");
    }

    void Awake()
    {
        questTrackTemplate = FindObjectOfType<UnityUIQuestTrackTemplate>();
    }

    void Start()
    {
        GetAvailableTasks();
        // Jobs stay disabled until the stored JobTut value is 1, which TutorialTask writes when a
        // step completes.
        TasksEnabled = Singleton<ASS>.Instance.GetInt("JobTut", 0) == 1;
    }

    public List<Task> GetAvailableTasks()
    {
        List<Task> available = new List<Task>();

        for (int i = 0; i < tasks.Length; i++)
        {
            if (tasks[i].IsVisible)
                available.Add(tasks[i]);
        }

        return available;
    }

    public bool IsTaskActive()
    {
        return currentTask != null;
    }

    public void StartTask(Task task)
    {
        // A job will not start while another job or a mission is running, nor while it is locked
        // or waiting out its time.
        if (IsTaskActive() || Singleton<MissionManager>.Instance.IsMissionActive() || !task.IsAvailable)
            return;
        currentTask = task;
        task.OnBeginTask();
        UpdateUI();
    }

    public void CancelTask()
    {
        if (currentTask != null)
        {
            currentTask.OnCancelTask();
            currentTask = null;
            UpdateUI();
        }
    }
    public void FailTask()
    {
        if (currentTask != null)
        {
            currentTask.OnFailTask();
            currentTask = null;
            UpdateUI();
        }
    }
    public void CompleteTask(Task task)
    {
        if (task == currentTask)
        {
            // currentTask is cleared before OnCompleteTask runs, so no job counts as active during
            // its notices and save; calls for any other task are ignored.
            currentTask = null;
            task.OnCompleteTask();
            UpdateUI();
        }
    }

    public void UpdateUI()
    {
        if (notifier != null)
            notifier.UpdateIcon();
        UpdateTaskTracker();
    }
    public void UpdateTaskTracker()
    {
        if (questTrackTemplate != null)
        {
            if (IsTaskActive())
            {
                questTrackTemplate.gameObject.SetActive(true);
                questTrackTemplate.description.text = currentTask.taskTitle;
                questTrackTemplate.entryDescription.text = currentTask.TaskProgress;
            }
            else if (!Singleton<MissionManager>.Instance.IsMissionActive())
            {
                questTrackTemplate.gameObject.SetActive(false);
            }
        }
    }

    public void UpdateTask(Task.Track type, int amount, object data = null)
    {
        if (IsTaskActive())
        {
            // Only events whose Track matches the current task's tracking reach it.
            if (currentTask.tracking == type)
            {
                //Track Event
                currentTask.UpdateTask(amount, data);
                UpdateTaskTracker();
            }
        }
    }

    public void SkipTask()
    {
        if (currentTask != null)
        {
            // Goes through the normal completion path, so a skip that finishes a set still pays
            // the reward.
            CompleteTask(currentTask);
        }
    }
}
