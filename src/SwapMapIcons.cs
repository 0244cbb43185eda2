/*
 * Replaces one map icon with another when a chosen event fires: Start, destroy, an NPCPlayer
 * entering or leaving the trigger, or a call to OnUse. Process destroys icon1's DMMapIcon
 * component and activates icon2's GameObject; flip exchanges the two fields first.
 */
using UnityEngine;

[AddComponentMenu("WL/SwapMapIcons")]
public class SwapMapIcons : MonoBehaviour
{
    public enum Init {OnAwake, OnDestroy, OnTriggerEnter, OnTriggerExit, OnMessage, OnUse};
    public Init initialize;
    public DMM.DMMapIcon icon1;
    public DMM.DMMapIcon icon2;
    public bool flip;
    
    void Start()
    {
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
    
    public void OnUse()
    {
        if (initialize == Init.OnUse)
        {
            Process();
        }
    }
    
    public void Process()
    {
        DMM.DMMapIcon thisIcon = this.GetComponent<DMM.DMMapIcon>();
        if (flip)
        {
            // Swaps the fields themselves, so the exchange persists after this call.
            DMM.DMMapIcon tempIcon = icon1;
            icon1 = icon2;
            icon2 = tempIcon;
        }
        
        if (icon1 != null && icon2 != null)
        {
            // Destroy removes only the DMMapIcon component, not its GameObject.
            Destroy(icon1);
            icon2.gameObject.SetActive(true);
        }
    }
}
