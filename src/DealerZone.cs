/*
 * Trigger zone around one NPCDealer. Start shows the dealer's map icon only when the player's WL
 * level reaches the dealer's dealLevel; entering makes the dealer follow the player and can unlock
 * the icon after a level-up, and leaving stops following. DisableDealer switches the dealer's
 * GameObject by distance from the current quality setting.
 */
using UnityEngine;
using dalreno;

public class DealerZone : MonoBehaviour
{
    public NPCDealer dealer;

    /// <summary>
    /// Requires dealer to be assigned, unlike the trigger handlers, which return on null.
    /// </summary>
    void Start()
    {
        if (dealer.logic.dealLevel <= Singleton<WL>.Instance.Level)
        {
            dealer.mapIcon.enabled = true;
        }
        else
        {
            dealer.mapIcon.enabled = false;
        }
    }
    
    void OnTriggerEnter(Collider other)
    {
        if (dealer == null)
        {
            return;
        }
        StonerController player = other.GetComponent<StonerController>();
        if (player != null)
        {
            dealer.FollowPlayer(true);
            
            // Rechecks the level here so a level-up after Start reveals the icon on the next
            // entry.
            if (!dealer.mapIcon.enabled && dealer.logic.dealLevel <= Singleton<WL>.Instance.Level)
            {
                dealer.mapIcon.enabled = true;
            }
        }
    }
    
    void OnTriggerExit(Collider other)
    {
        if (dealer == null)
        {
            return;
        }
        StonerController player = other.GetComponent<StonerController>();
        if (player != null)
        {
            dealer.FollowPlayer(false);
        }
    }

    public void DisableDealer()
    {
        if (dealer == null)
        {
            return;
        }
        
        // Deactivates the dealer once outside npcDistance and reactivates it when back inside; a
        // dealer already in the matching state is left alone.
        if (dealer.gameObject.activeInHierarchy && !Singleton<QualityManager>.Instance.IsWithinDistance(dealer.transform.position, Singleton<QualityManager>.Instance.CurrentQuality.npcDistance))
        {
            dealer.gameObject.SetActive(false);
        }
        else if (!dealer.gameObject.activeInHierarchy && Singleton<QualityManager>.Instance.IsWithinDistance(dealer.transform.position, Singleton<QualityManager>.Instance.CurrentQuality.npcDistance))
        {
            dealer.gameObject.SetActive(true);
        }
    }
}
