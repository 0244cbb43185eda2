/*
 * Tracks how much one gang hates others and lets that hatred cool over time. GangRelations stores
 * a baseline and a current value, with -1 meaning not yet set; Gang indexes relations by gang name
 * in rivalDic, raises them on attacks, kills or heat, and restarts a once-per-second coroutine
 * that eases values back toward baseline. The police gang runs HeatDecrease instead, which also
 * cools the NONE entry in larger, slower steps. IsMoreHated and GetHatredForPlayer read the
 * dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using dalreno;

[System.Serializable]
public class GangRelations
{
    public GanglandManager.GangName gangName;
    public float baseHatred;
    [HideInInspector]
    public float lastAttacked;
    /// <summary>
    /// -1 is a sentinel; the Hatred accessors replace it with baseHatred on first use, so setting
    /// -1 makes the next read return baseHatred.
    /// </summary>
    public float currentHatred = -1;
    
    public float Hatred
    {
        get
        {
            if (this.currentHatred == -1)
            {
                this.currentHatred = this.baseHatred;
            }
            return this.currentHatred;
        }
        set
        {
            if (this.currentHatred == -1)
            {
                this.currentHatred = this.baseHatred;
            }
            currentHatred = value;
        }
    }
}

public class Gang : MonoBehaviour
{
    public GanglandManager.GangName gangName;
    public GangRelations[] rivalGangs;
    /// <summary>
    /// Filled from rivalGangs in Awake; duplicate gangName entries make Add throw.
    /// </summary>
    public Dictionary<GanglandManager.GangName, GangRelations> rivalDic = new Dictionary<GanglandManager.GangName, GangRelations>();
    private NPCPlayer player;
    
    void Awake()
    {
        foreach (GangRelations entry in rivalGangs)
        {
            rivalDic.Add(entry.gangName, entry);
        }
    }
    
    void Start()
    {
        HateTimer();
        // IncreaseHeat and ClearPlayerHeat read player without a null check, so they need Start to
        // have run.
        player = Singleton<Manager>.Instance.stoner.PlayerNPC;
    }
    
    void HateTimer()
    {
        // Stopping first keeps only one decay loop running, and restarting cancels any pending 60
        // s wait in HeatDecrease.
        StopAllCoroutines();
        if (gangName != GanglandManager.GangName.POLICE)
        {
            StartCoroutine("HatredDecrease");
        }
        else
        {
            StartCoroutine("HeatDecrease");
        }
    }

    IEnumerator HatredDecrease()
    {
        while (true)
        {
            foreach (KeyValuePair<GanglandManager.GangName, GangRelations> gang in rivalDic)
            {
                if (gang.Value.Hatred > gang.Value.baseHatred)
                {
                    // Drops 0.001 per second, so 1.01 above base takes about 1010 seconds to cool.
                    gang.Value.Hatred -= 0.001f;
                }
                if (gang.Value.Hatred < gang.Value.baseHatred)
                {
                    // Clamps at baseline, so values below base are raised to it.
                    gang.Value.Hatred = gang.Value.baseHatred;
                }
            }
            yield return new WaitForSeconds(1f);
        }
    }
    
    IEnumerator HeatDecrease()
    {
        while (true)
        {
            foreach (KeyValuePair<GanglandManager.GangName, GangRelations> gang in rivalDic)
            {
                if (gang.Value.gangName != GanglandManager.GangName.NONE)
                {
                    if (gang.Value.Hatred > gang.Value.baseHatred)
                    {
                        gang.Value.Hatred -= 0.001f;
                    }
                    if (gang.Value.Hatred < gang.Value.baseHatred)
                    {
                        gang.Value.Hatred = gang.Value.baseHatred;
                    }
                }
                else if (gang.Value.Hatred > gang.Value.baseHatred && gang.Value.Hatred < 3)
                {
                    // This wait happens inside the foreach, so every other entry pauses during it.
                    yield return new WaitForSeconds(60f);
                    gang.Value.Hatred -= 0.5f;
                    if (gang.Value.Hatred < gang.Value.baseHatred)
                    {
                        gang.Value.Hatred = gang.Value.baseHatred;
                    }
                }
            }
            yield return new WaitForSeconds(1f);
        }
    }
    
    /// <summary>
    /// Rebuilds rivalDic from rivalGangs, discarding entries added at runtime.
    /// </summary>
    public void Init()
    {
        Dictionary<GanglandManager.GangName, GangRelations> tempDic = new Dictionary<GanglandManager.GangName, GangRelations>();
        foreach (GangRelations entry in rivalGangs)
        {
            tempDic.Add(entry.gangName, entry);
        }
        rivalDic = tempDic;
    }
    
    /// <summary>
    /// True only when both gangs are known and possibleGang is strictly more hated.
    /// </summary>
    public bool IsMoreHated(GanglandManager.GangName currentGang, GanglandManager.GangName possibleGang)
    {
        GangRelations currentGangRelation = null;
        rivalDic.TryGetValue(currentGang, out currentGangRelation);
        
        GangRelations possibleGangRelation = null;
        rivalDic.TryGetValue(possibleGang, out possibleGangRelation);
        
        if (currentGangRelation != null && possibleGangRelation != null && currentGangRelation.Hatred < possibleGangRelation.Hatred)
        {
            return true;
        }
        return false;
    }
    
    public void IncreaseHatred(NPC attacker)
    {
        // Unaffiliated attackers, an unaffiliated self and own-gang members are ignored.
        if (gangName == GanglandManager.GangName.NONE || attacker.settings.ownGangName == GanglandManager.GangName.NONE || gangName == attacker.settings.ownGangName)
        {
            return;
        }
        
        GangRelations gang = null;
        rivalDic.TryGetValue(attacker.settings.ownGangName, out gang);
        
        if (gang != null)
        {
            if (gang.Hatred < 1f)
            {
                // A first attack lifts hatred to at least 1 before the 0.01 step, so 0.2 becomes
                // 1.01, then 1.02.
                gang.Hatred = 1f;
            }
            gang.Hatred += 0.01f;
        }
        else
        {
            GangRelations relation = new GangRelations {gangName = attacker.settings.ownGangName, Hatred = 1.01f};
            rivalDic.Add(relation.gangName, relation);
        }

        HateTimer();
    }
    
    public void IncreaseMurdererHatred(NPC attacker)
    {
        if (gangName == GanglandManager.GangName.NONE || attacker.settings.ownGangName == GanglandManager.GangName.NONE || gangName == attacker.settings.ownGangName)
        {
            return;
        }
        
        GangRelations gang = null;
        rivalDic.TryGetValue(attacker.settings.ownGangName, out gang);
        
        if (gang != null)
        {
            if (gang.Hatred < 1f)
            {
                gang.Hatred = 1f;
            }
            // Each kill adds 1, so 0.2 becomes 2.0; a gang not yet in rivalDic starts at 1.01, as
            // in IncreaseHatred.
            gang.Hatred += 1;
        }
        else
        {
            GangRelations relation = new GangRelations {gangName = attacker.settings.ownGangName, Hatred = 1.01f};
            rivalDic.Add(relation.gangName, relation);
        }

        HateTimer();
    }
    
    /// <summary>
    /// Heat goes against the player's own gang, the entry the wanted bar reads and HeatDecrease
    /// cools (NONE for a civilian); 0.3 per call.
    /// </summary>
    public void IncreaseHeat()
    {
        // A gang with no name of its own takes no heat.
        if (this.gangName == GanglandManager.GangName.NONE)
        {
            return;
        }
        
        GangRelations gang = null;
        rivalDic.TryGetValue(player.settings.ownGangName, out gang);
        if (gang != null)
        {
            gang.Hatred += 0.3f;
        }
        else
        {
            // A new entry starts at exactly 0.3; three calls reach 0.9.
            GangRelations relation = new GangRelations {gangName = player.settings.ownGangName, Hatred = 0.3f};
            rivalDic.Add(relation.gangName, relation);
        }

        HateTimer();
    }
    
    public void ClearPlayerHeat()
    {
        GangRelations gang = null;
        rivalDic.TryGetValue(player.settings.ownGangName, out gang);
        if (gang != null)
        {
            // Sets 0 rather than baseHatred; the decay loops then lift it back to baseHatred if
            // that is higher.
            gang.Hatred = 0;
        }
    }
    
    public void ClearAllHate()
    {
        rivalDic = new Dictionary<GanglandManager.GangName, GangRelations>();        
    }
    
    public float GetHatredForPlayer()
    {
        if (player == null)
        {
            return 0;
        }
        
        GangRelations gang = null;
        rivalDic.TryGetValue(player.settings.ownGangName, out gang);
        
        if (gang != null)
        {
            // Reads currentHatred directly, bypassing the sentinel, so an untouched entry returns
            // -1.
            return gang.currentHatred;
        }
        else
        {
            return 0;
        }
    }
}
