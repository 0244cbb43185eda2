/*
 * Runs a three-step tutorial job chosen by TimesComplete: meet the NPC, fetch one item and bring
 * it back, then fetch a chain of items and bring them back against a countdown. Each step moves
 * the NPC to a location, spawns TaskCheckpoint objects through the helper, and counts current up
 * to required taken from checkpointCount. Reaching required completes the job through TaskManager,
 * stores JobTut as 1 and turns on the other jobs. Cancelling, failing or completing stops the
 * countdown and cleans up.
 */
using UnityEngine;
using System.Collections;
using dalreno;
using PixelCrushers.DialogueSystem;
using System.Collections.Generic;

public class TutorialTask : Task
{
    [TextArea]
    public string step0Desc;
    [TextArea]
    public string step1Desc;
    [TextArea]
    public string step2Desc;

    public int timeAvailableMin;

    /// <summary>
    /// Checkpoints required per step, indexed by TimesComplete.
    /// </summary>
    public int[] checkpointCount;

    public GameObject npc;
    public Transform[] npcLocations;

    public PrefabInfo step1Prefab;
    public PrefabInfo[] step2Prefabs;

    int current, required;
    float timeLeft;
    Transform lastLocation;
    TaskCheckpoint[] checkpoints;

    public override string TaskDescription
    {
        get
        {
            switch (TimesComplete)
            {
                case 0: return step0Desc;
                case 1: return step1Desc;
                case 2: return step2Desc;
            }
            return string.Empty;
        }
    }
    bool isTimeBased;
    public override string TaskProgress
    {
        get
        {
            string ret = string.Empty;
            switch (TimesComplete)
            {
                case 0:
                    if (current == 0)
                        ret = "Meet up with Randy.";
                    else
                        ret = "Speak with Randy.";
                    break;
                case 1:
                    if (current == 0)
                        ret = "Pickup Randy's Banana!";
                    else
                        ret = "Take it back to Randy.";
                    break;
                case 2:
                    // In the third step every checkpoint before the last is a pickup named by its
                    // checkpoint; the last is the return to the NPC.
                    if (current != required - 1)
                        ret = "Pickup Randy's " + checkpoints[current].checkpointName;
                    else
                        ret = "Take it back to Randy";
                    break;
            }
            if (isTimeBased)
            {
                // With timeAvailableMin 5 this reads "in 5m" at the start and "in 60s" with one
                // minute left.
                ret = ret + " in " + TimeToString(timeLeft);
            }
            return ret;
        }
    }
    public override int FinalReward
    {
        get
        {
            return baseReward;
        }
    }

    public override bool IsUnlocked
    {
        get
        {
            //Not for Level yet, OR all steps are done today
            if (Singleton<WL>.Instance.Level < startLevel || maxSets <= GetSetsComplete())
                return false;
            return true;
        }
    }

    public override void GetTaskRequirements()
    {
        if (TimesComplete == 0)
            DialogueLua.SetVariable("RandyTut1", false);

        // Only the third step is timed; the countdown is refilled here so each new attempt gets
        // the full time.
        isTimeBased = TimesComplete == 2;

        if (isTimeBased)
        {
            timeLeft = timeAvailableMin * 60;
        }
        // Past the entries of checkpointCount, required keeps its previous value.
        if (TimesComplete < checkpointCount.Length)
            required = checkpointCount[TimesComplete];

        current = 0;
    }
    public override void UpdateTask(int amount, object data)
    {
        base.UpdateTask(amount, data);
        current += amount;

        // Each report reveals the next checkpoint in the chain; in the first step none is revealed
        // because TimesComplete is 0.
        if (checkpoints != null && current < checkpoints.Length && TimesComplete > 0)
        {
            checkpoints[current].gameObject.SetActive(true);
        }
            
        if (current >= required)
        {
            TaskManager.Instance.CompleteTask(this);
            // Every finished step stores this value and enables jobs, which TaskManager.Start
            // reads on a later load.
            Singleton<ASS>.Instance.SetInt("JobTut", 1);
            TaskManager.Instance.TasksEnabled = true;
        }
        else
        {
            TaskManager.Instance.UpdateTaskTracker();
        }
    }
    IEnumerator TaskTimer()
    {
        while (timeLeft > 0)
        {
            yield return new WaitForSeconds(1);
            // One second per pass; when the count reaches zero the job fails through TaskManager,
            // which also clears the current task.
            timeLeft--;
            TaskManager.Instance.UpdateTaskTracker();
        }
        //note now quest is set as failie!
        TaskManager.Instance.FailTask();
    }

    public override void OnBeginTask()
    {
        base.OnBeginTask();

        if (isTimeBased)
        {
            // Started by name so the string-based StopCoroutine calls in the fail, cancel and
            // complete handlers can stop it.
            StartCoroutine("TaskTimer");
        }
        InitObjects();
    }
    public override void OnFailTask()
    {
        base.OnFailTask();
        StopCoroutine("TaskTimer");
        CleanUp();
    }
    public override void OnCancelTask()
    {
        base.OnCancelTask();
        StopCoroutine("TaskTimer");
        CleanUp();
    }
    public override void OnCompleteTask()
    {
        base.OnCompleteTask();
        StopCoroutine("TaskTimer");
        CleanUp();
    }

    void InitObjects()
    {
        Transform loc = npcLocations[Random.Range(0, npcLocations.Length)];
        // With more than one location, draws again until the spot differs from the previous one.
        while (npcLocations.Length > 1 && loc == lastLocation)
        {
            loc = npcLocations[Random.Range(0, npcLocations.Length)];
        }
        lastLocation = loc;

        // The first step always uses the second entry, so npcLocations needs at least two entries.
        if (TimesComplete == 0)
        {
            //start from first loc
            lastLocation = npcLocations[1];
        }

        npc.transform.position = lastLocation.position;
        TaskObject taskObject = npc.GetComponent<TaskObject>();
        if (taskObject != null)
        {
            // CleanUp adds a TaskObject to the NPC when a job ends; it is removed here while the
            // job runs.
            Destroy(taskObject);
        }
        npc.SetActive(true);

        if (TimesComplete == 0) //NOW NPC AS TASK
        {
            checkpoints = new TaskCheckpoint[checkpointCount[TimesComplete]];
            GameObject d = TaskManager.Instance.helper.SpawnAt(lastLocation.position, null);
            TaskCheckpoint taskCheckpoint = d.GetComponent<TaskCheckpoint>();
            taskCheckpoint.Init(this, 1, 3);
            taskCheckpoint.transform.SetParent(TaskManager.Instance.helper.parentObject);

            d = TaskManager.Instance.helper.SpawnAt(lastLocation.position, null);
            taskCheckpoint = d.GetComponent<TaskCheckpoint>();
            taskCheckpoint.Init(this, 1, 3);
            taskCheckpoint.gameObject.SetActive(false);
            taskCheckpoint.gameObject.name = "RandyTut1";
            taskCheckpoint.transform.SetParent(TaskManager.Instance.helper.parentObject);
        }
        else if (TimesComplete == 1)
        {
            checkpoints = new TaskCheckpoint[checkpointCount[TimesComplete]];
            GameObject o = TaskManager.Instance.helper.SpawnOnTerrain(step1Prefab.prefabObject, Singleton<Manager>.Instance.stoner.transform.position, 200);
            TaskCheckpoint taskCheckpoint = o.GetComponent<TaskCheckpoint>();
            taskCheckpoint.Init(this, 1, 1, step1Prefab.prefabName);
            checkpoints[0] = taskCheckpoint;

            o = TaskManager.Instance.helper.SpawnAt(lastLocation.position, null);
            taskCheckpoint = o.GetComponent<TaskCheckpoint>();
            taskCheckpoint.Init(this, 1, 3);
            // Starts hidden; UpdateTask reveals it once the pickup raises current to 1.
            taskCheckpoint.gameObject.SetActive(false);
            taskCheckpoint.transform.SetParent(TaskManager.Instance.helper.parentObject);
            checkpoints[1] = taskCheckpoint;
        }
        else if (TimesComplete == 2)
        {
            checkpoints = new TaskCheckpoint[checkpointCount[TimesComplete]];
            // The array copy lets picked entries be nulled without changing step2Prefabs; the
            // retry loop needs at least checkpoints.Length - 1 non-null entries to finish.
            PrefabInfo[] prefabsLeft = step2Prefabs.Clone() as PrefabInfo[];
            for (int j = 0; j < checkpoints.Length - 1; j++)
            {
                Vector3 pos = Singleton<Manager>.Instance.stoner.transform.position;
                if (j != 0)
                {
                    // Each later pickup spawns around the previous one, forming a trail from the
                    // stoner's position; only the first starts visible.
                    pos = checkpoints[j - 1].transform.position;
                }

                int index = Random.Range(0, prefabsLeft.Length);
                PrefabInfo p = prefabsLeft[index];
                while (p == null)
                {
                    index = Random.Range(0, prefabsLeft.Length);
                    p = prefabsLeft[index];
                }
                prefabsLeft[index] = null; //so it doesnt get repeated

                GameObject o = TaskManager.Instance.helper.SpawnOnTerrain(p.prefabObject, pos, 100);
                TaskCheckpoint taskCheckpoint = o.GetComponent<TaskCheckpoint>();
                taskCheckpoint.Init(this, 1, 1, p.prefabName);
                checkpoints[j] = taskCheckpoint;
                if (j != 0)
                {
                    taskCheckpoint.gameObject.SetActive(false);
                }
            }

            GameObject d = TaskManager.Instance.helper.SpawnAt(lastLocation.position, null);
            TaskCheckpoint returnCheckpoint = d.GetComponent<TaskCheckpoint>();
            returnCheckpoint.Init(this, 1, 3);
            returnCheckpoint.gameObject.SetActive(false);
            returnCheckpoint.transform.SetParent(TaskManager.Instance.helper.parentObject);
            // The last slot holds the return checkpoint, matching the TaskProgress text when
            // current equals required - 1.
            checkpoints[checkpoints.Length - 1] = returnCheckpoint;
        }
    }

    void CleanUp()
    {
        TaskManager.Instance.helper.CleanUp();
        TaskObject taskObject = npc.AddComponent<TaskObject>();
        taskObject.DisableOutOfRange(50, false);
    }

}
