/*
 * Serializable record of one customer's name, age, trust and last deal; GenerateNewData assigns a
 * fresh name, an age from 21 up to maxAge exclusive, and zero trust.
 */
using UnityEngine;
using dalreno;

[System.Serializable]
public class CustomerInfo
{
    public string prefabName;
    public string npcName = string.Empty;
    public int npcAge;
    public int npcTrust;
    public float lastDeal;
    public bool isSpecial;
    
    public CustomerInfo GenerateNewData(NPCCustomer npc)
    {
        npcName = Singleton<NameGenerator>.Instance.GetName(npc.settings.isMale);
        npcAge = Random.Range(21, npc.maxAge);
        npcTrust = 0;
        return this;
    }
}
