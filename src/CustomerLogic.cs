/*
 * Per-NPC customer logic linking an NPCCustomer to its CustomerInfo and CustomerArea. The
 * three-argument Init registers the customer as active, and as unique when it is newly named;
 * OnDespawned reverses that, and the area keeps it stored only if trust reached 1. OnUse frightens
 * the NPC when the player is in a gang, starts the deal conversation for a named customer, or
 * barks with a chance of police heat; the conversation callbacks toggle the AI's buyingWeed memory
 * and the player's IsDealing flag.
 */
using UnityEngine;
using PathologicalGames;
using PixelCrushers.DialogueSystem;
using DMM;
using dalreno;

public class CustomerLogic : MonoBehaviour
{
    public NPCCustomer npc;
    [HideInInspector]
    public CustomerArea area;
    public CustomerInfo info;
    private SpawnPool pool;
    
    #region INITIALIZATION
    public void Init(NPCCustomer npc, CustomerInfo info, CustomerArea area)
    {
        this.npc = npc;
        this.info = info;
        this.area = area;
        // An empty name marks a brand-new customer, which gets generated data and joins the area's
        // persistent list.
        if (info.npcName.Length < 1)
        {
            info.GenerateNewData(npc);
            area.AddUnique(info);
        }
        area.AddActive(info.npcName + "_" + info.prefabName, info);
    }
    
    public void Init(NPCCustomer npc)
    {
        this.npc = npc;
    }
    
    void OnSpawned(SpawnPool pool)
    {
        this.pool = pool;
    }
    #endregion

    #region DESPAWN    
    void OnDespawned()
    {
        // area is null for instances set up with the one-argument Init, leaving nothing to
        // unregister.
        if(area)
        {
            area.RemoveActive(info.npcName + "_" + info.prefabName);
            area.RemoveUnique(info);
            area = null;
            // A fresh info keeps a reused pooled instance from carrying the previous customer's
            // data.
            info = new CustomerInfo();
            npc.ShowMapIcon(false, false);
        }
    }
    #endregion

    public void OnUse(Transform target)
    {
        npc.usable.enabled = false;
        
        if (Singleton<Manager>.Instance.stoner.PlayerNPC.settings.ownGangName != GanglandManager.GangName.NONE)
        {
            npc.Frighten(Singleton<Manager>.Instance.stoner.PlayerNPC);
            return;
        }
        if (info.npcName.Length > 1)
        {
            Singleton<DealDialogue>.Instance.InitDeal(this);
            Singleton<LuaFunctions>.Instance.deal = true;
            DialogueManager.StartConversation("Game/Deal", target, this.transform);
        }
        else
        {
            npc.Bark();
            // 50% chance that an unnamed customer raises police heat.
            if (Random.Range(0.0f, 1.0f) > 0.5f)
            {
                Singleton<GanglandManager>.Instance.GetGangInfo(GanglandManager.GangName.POLICE).IncreaseHeat();
            }
        }
    }
    
    void OnConversationStart(Transform actor)
    {
        npc.aiRig.AI.WorkingMemory.SetItem<bool>("buyingWeed", true);
        NPCPlayer player = actor.gameObject.GetComponent<NPCPlayer>();
        if (player)
        {
            player.IsDealing = true;
        }
    }
    
    void OnConversationEnd(Transform actor)
    {
        npc.aiRig.AI.WorkingMemory.SetItem<bool>("buyingWeed", false);
        npc.ShowMapIcon(false, false);
        
        NPCPlayer player = actor.gameObject.GetComponent<NPCPlayer>();
        if (player)
        {
            player.IsDealing = false;
        }
    }
}
