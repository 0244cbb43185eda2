/*
 * Fires one Dialogue System action when a chosen event happens: Start, destroy, or an NPCPlayer
 * entering or leaving the trigger. message is reused according to type: conversation title, bark
 * conversation, alert text, or Animator trigger name on the actor's NPC. Conversations and barks
 * use the QualityManager's Player as the other participant, and every action except Alert needs
 * actor.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;
using dalreno;

[AddComponentMenu("WL/ShowDialogue")]
public class ShowDialogue : MonoBehaviour
{
    public enum Init {OnAwake, OnDestroy, OnTriggerEnter, OnTriggerExit};
    public Init initialize;
    public enum Type {Dialogue, Bark, Alert, Anim};
    public Type type;
    public GameObject actor;
    public string message;
    
    void Start()
    {
        // OnAwake actually fires in Start.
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
    
    void Process()
    {
        switch(type)
        {
            case Type.Dialogue : StartDialogue();
                break;
            case Type.Bark : StartBark();
                break;
            case Type.Alert : ShowAlert();
                break;
            case Type.Anim : PlayAnim();
                break;
        }
    }
    
    void StartDialogue()
    {
        // A null actor makes this a silent no-op.
        if (actor != null)
        {
            DialogueManager.StartConversation(message, actor.transform, Singleton<QualityManager>.Instance.Player);
        }
    }
    
    void StartBark()
    {
        if (actor != null)
        {
            DialogueManager.Bark(message, actor.transform, Singleton<QualityManager>.Instance.Player);
        }
    }
    
    void ShowAlert()
    {
        DialogueManager.ShowAlert(message);
    }
    
    void PlayAnim()
    {
        if (actor != null)
        {
            NPC npc = actor.GetComponent<NPC>();
            if (npc != null)
            {
                // message is used as the Animator trigger parameter name.
                npc.anim.SetTrigger(message);
            }
        }
    }
}
