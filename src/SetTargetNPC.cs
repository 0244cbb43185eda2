/*
 * Makes one or more NPCGangsters follow a target object when a chosen event fires: Start, destroy,
 * or an NPCPlayer entering or leaving the trigger. Process is public, so other code can call it
 * directly. It finds target by name when none is assigned, then calls FollowLeader with the
 * configured type and distance on npc and on each entry of npcs.
 */
using UnityEngine;

[AddComponentMenu("WL/SetTargetNPC")]
public class SetTargetNPC : MonoBehaviour
{
    public enum Init {OnAwake, OnDestroy, OnTriggerEnter, OnTriggerExit, OnMessage};
    public Init initialize;
    public NPCGangster.FollowType type;
    public NPCGangster npc;
    public NPCGangster[] npcs;
    public string targetName;
    public GameObject target;
    public float followDistance;
    
    void Start()
    {
        if (target == null)
        {
            target = GameObject.Find(targetName);
        }
        // OnAwake actually fires in Start, after the target lookup.
        if (initialize == Init.OnAwake)
        {
            Process();
        }
    }
    
    void OnTriggerEnter(Collider other)
    {
        if (initialize == Init.OnTriggerEnter)
        {
            if (other.GetComponent<NPCPlayer>() != null)
            {
                Process();
            }
        }
    }
    
    void OnTriggerExit(Collider other)
    {
        if (initialize == Init.OnTriggerExit)
        {
            if (other.GetComponent<NPCPlayer>() != null)
            {
                Process();
            }
        }
    }
    
    void OnDestroy()
    {
        if (initialize == Init.OnDestroy)
        {
            Process();
        }
    }
    
    public void Process()
    {
        // Repeats the lookup because Process can be called before Start runs.
        if (target == null)
        {
            target = GameObject.Find(targetName);
        }
        
        if (npc != null)
        {
            npc.FollowLeader(type, target, followDistance);
        }
        foreach (NPCGangster npcSingle in npcs)
        {
            npcSingle.FollowLeader(type, target, followDistance);
        }
    }
}
