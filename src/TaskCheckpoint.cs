/*
 * Marks a checkpoint that completes once an object tagged Stoner enters it, or a traffic car
 * driven by the stoner's PlayerNPC does. It then reports its amount to the task and removes
 * itself. Init must run first: it sets the trigger radius, task and amount, spins the first child
 * and labels the map icon.
 */
using UnityEngine;
using DMM;

public class TaskCheckpoint : MonoBehaviour {
    public Color checkpointColor = Color.green;
    public string checkpointName = string.Empty;
    public bool setColor;
    SphereCollider trigger;
    Task task;
    int amount;
    bool isDone;
    DMMapIcon icon;

    public void Init(Task task, int amount, float radius, string itemName) {

        checkpointName = itemName;
        Init(task, amount, radius);
    }

    public void Init(Task task, int amount, float radius) {

        trigger = GetComponent<SphereCollider>();
        icon = GetComponent<DMMapIcon>();
        Transform[] parts = gameObject.GetComponentsInChildren<Transform>();

        if (parts.Length > 1) {

            // parts[0] is this object itself, so parts[1] is the first child; it turns 360 degrees
            // every 5 seconds, forever.
            LeanTween.rotateAround(parts[1].gameObject, Vector3.up, 360, 5).setRepeat(-1);
        }

        if (setColor) {

            parts[1].GetComponent<MeshRenderer>().material.color = checkpointColor;
        }

        trigger.radius = radius;
        this.task = task;
        this.amount = amount;

        if (icon != null)
            icon.iconName = "\"" + task.taskTitle + "\"";
    }

    void OnTriggerEnter(Collider other) {

        if (other.tag == "Stoner") {

            UpdateProgress();
        }
        else if (other.tag == "TrafficCar") {

            AwesomeController ac = other.GetComponentInParent<AwesomeController>();

            if (ac != null && ac.driver == Manager.Instance.stoner.PlayerNPC) {

                UpdateProgress();
            }
        }
    }

    void UpdateProgress() { 

        // isDone stops a second trigger in the same frame from counting again, since Destroy only
        // takes effect at the end of the frame.
        if (!isDone) {

            isDone = true;
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtTransformAndForget("pickup", transform);
            task.UpdateTask(amount);
            Destroy(gameObject);
        }
    }
}
