/*
 * Trigger zone that owns a set of customers and decides when and which one to spawn. When the
 * player's StonerController enters, the area becomes SpawnerManager's current area and joins
 * CustomerManager's active list; on exit it saves its persistent customer list under "Customers_"
 * plus the GameObject name and unregisters. SpawnCustomer(Vector3) is the throttled entry point:
 * it checks elapsed time and counts, ChooseCustomer picks a stored customer or builds a new
 * CustomerInfo, and the private overload spawns it from this area's pool (special) or the
 * spawner's pool (ordinary). CustomerLogic reports back through AddUnique, AddActive, RemoveActive
 * and RemoveUnique, keyed by npcName + "_" + prefabName.
 */
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using DMM;
using dalreno;

public class CustomerArea : MonoBehaviour
{
    /// <summary>
    /// Compared with the player's WL level; once the player's level is above it, spawning slows and
    /// the active cap shrinks.
    /// </summary>
    public int areaLevel;
    /// <summary>
    /// Minimum seconds between spawns before the level multiplier divides it, so 3 becomes 3 / 0.4
    /// = 7.5 s.
    /// </summary>
    public int spawnRate = 3;
    public int maxCustomerCount = 5;
    public int maxUniqueCustomers = 10;
    public int maxPrice = 25;
    public int maxPricePercent = 10;
    public int marketQuantity = 2;
    public float trustMagnifier = 1;
    public Collider zoneCollider;
    public int minSpecialCustomers;
    public GameObject[] specialCustomers; //Leave this empty if there are no special customers
    /// <summary>
    /// Keyed by prefab GameObject name, which is the prefabName ChooseCustomer stores for special
    /// customers.
    /// </summary>
    public Dictionary<string, GameObject> specialCustomerDic;
    private SpawnerManager spawner;
    /// <summary>
    /// Persistent customers for this area, loaded and saved through ASS; entries here can be reused
    /// by GetExistingCustomer.
    /// </summary>
    private List<CustomerInfo> uniqueCustomerList;
    /// <summary>
    /// Keys are npcName + "_" + prefabName, the form CustomerLogic builds.
    /// </summary>
    private Dictionary<string, CustomerInfo> activeCustomerDic; //Keep track of the customers currently active
    private SpawnPool pool;
    private DMMapIcon mapIcon;
    /// <summary>
    /// Stays 0 until the first spawn, so the first attempt only needs spawnRate seconds since
    /// startup.
    /// </summary>
    private float lastSpawn;
    
    #region INITIALIZATION
    /// <summary>
    /// Needs CustomerManager's pool and spawner to exist before this runs.
    /// </summary>
    public void Start()
    {
        pool = Singleton<CustomerManager>.Instance.pool;
        spawner = Singleton<CustomerManager>.Instance.spawner;
        mapIcon = this.gameObject.GetComponent<DMMapIcon>();
        LoadAreaData();
    }
    
    void LoadAreaData()
    {
        // Dictionary.Add throws if two special prefabs share a name.
        specialCustomerDic = new Dictionary<string, GameObject>();
        foreach (GameObject customer in specialCustomers)
        {
            specialCustomerDic.Add(customer.name, customer);
        }
        uniqueCustomerList = Singleton<ASS>.Instance.GetList<CustomerInfo>("Customers_" + base.name, new List<CustomerInfo>());
        // Walks backwards because RemoveUnique can delete the current item; forward order would
        // skip the element after each removal. Net effect: customers with npcTrust below 1 are
        // dropped on load.
        for (int i = uniqueCustomerList.Count-1; i >= 0; i--)
        {
            RemoveUnique(uniqueCustomerList[i]);
        }
        
        activeCustomerDic = new Dictionary<string, CustomerInfo>();
    }
    
    /// <summary>
    /// Each prefab gets a pool that preloads one instance and is capped at one, so only one live
    /// copy per prefab exists.
    /// </summary>
    void CreatePrefabPools(GameObject[] npcs)
    {
        for (int i = 0; i < npcs.Length; i++)
        {
            // This local shadows the pool field; the field is reached as this.pool below.
            PrefabPool pool = new PrefabPool(npcs[i].transform);
            pool.preloadAmount = 1;
            pool.limitInstances = true;
            pool.limitAmount = 1;
            this.pool.CreatePrefabPool(pool);
        }
    }
    
    void SaveAreaData()
    {
        Singleton<ASS>.Instance.SetList<CustomerInfo>("Customers_" + base.name, uniqueCustomerList);
    }
    #endregion
    
    #region UNIQUE CUSTOMERS
    public void AddUnique(CustomerInfo customer)
    {
        uniqueCustomerList.Add(customer);
    }
    
    /// <summary>
    /// Only customers with npcTrust below 1 leave the list; trusted ones stay even after
    /// despawning.
    /// </summary>
    public void RemoveUnique(CustomerInfo customer)
    {
        if (customer.npcTrust < 1)
        {
            uniqueCustomerList.Remove(customer);
        }
    }
    #endregion
    
    #region ACTIVE CUSTOMERS
    public bool IsActive(string name)
    {
        return activeCustomerDic.ContainsKey(name);
    }
    
    /// <summary>
    /// A name already active is ignored rather than throwing.
    /// </summary>
    public void AddActive(string name, CustomerInfo info)
    {
        if (!IsActive(name))
        {
            activeCustomerDic.Add(name, info);
        }
    }
    
    public void RemoveActive(string name)
    {
        if (IsActive(name))
        {
            activeCustomerDic.Remove(name);
        }
    }
    #endregion
    
    void OnTriggerEnter(Collider other)
    {
        StonerController player = other.GetComponent<StonerController>();
        if (player != null)
        {
            // The most recently entered area becomes the spawner's area.
            Singleton<SpawnerManager>.Instance.customerArea = this;
            Singleton<CustomerManager>.Instance.activeAreas.Add(this);
        }
    }
    
    void OnTriggerExit(Collider other)
    {
        StonerController player = other.GetComponent<StonerController>();
        if (player != null)
        {
            SaveAreaData();
            // Cleared only if still this area, so leaving an older overlapping area doesn't clear
            // a newer one.
            if (Singleton<SpawnerManager>.Instance.customerArea == this)
            {
                Singleton<SpawnerManager>.Instance.customerArea = null;                
            }
            Singleton<CustomerManager>.Instance.activeAreas.Remove(this);
        }
    }
    
    /// <summary>
    /// Returns true whenever a spawn was attempted, even if ChooseCustomer produced null and
    /// nothing appeared.
    /// </summary>
    public bool SpawnCustomer(Vector3 position)
    {
        float timeSinceLastSpawn = Time.realtimeSinceStartup - lastSpawn;
        float levelMultiplier = 1;
        
        if (Singleton<WL>.Instance.Level > areaLevel)
        {
            // With spawnRate 3 and maxCustomerCount 5, the 0.4 multiplier gives a 7.5 s interval
            // and a cap of (int)(5 * 0.4) = 2 active customers.
            levelMultiplier = 0.4f;
        }
        // All three limits must hold; spawnRate is converted to float, so 3 / 1 gives 3 seconds.
        if (timeSinceLastSpawn > spawnRate/levelMultiplier && activeCustomerDic.Count < (int)(maxCustomerCount * levelMultiplier) && activeCustomerDic.Count < maxUniqueCustomers)
        {
            lastSpawn = Time.realtimeSinceStartup;
            SpawnCustomer(position, ChooseCustomer());
            return true;
        }
        return false;
    }
    
    /// <summary>
    /// A null info means no eligible existing customer was found.
    /// </summary>
    void SpawnCustomer(Vector3 position, CustomerInfo info)
    {
        if (info == null)
        {
            return;
        }
        else if (info.isSpecial)
        {
            // Indexing throws KeyNotFoundException if prefabName isn't among specialCustomers.
            Transform n = pool.Spawn(specialCustomerDic[info.prefabName]);
            if (n == null)
            {
                return;
            }
            NPCCustomer npc = n.GetComponent<NPCCustomer>();
            if (npc != null)
            {
                npc.InitCustomer(position, this, info);
            }
        }
        else
        {
            // Ordinary customers come from the shared spawner pool, looked up by prefab name in
            // npcDic.
            Transform n = spawner.npcPool.Spawn(spawner.npcDic[info.prefabName]);
            if (n == null)
            {
                return;
            }
            NPCCustomer npc = n.GetComponent<NPCCustomer>();
            if (npc != null)
            {
                npc.InitCustomer(position, this, info);
            }

            if (info.npcTrust > 0)
            {
                npc.ShowMapIcon(true, false);
            }
        }
    }
    
    /// <summary>
    /// A list already over maxUniqueCustomers always reuses; otherwise there is a 30% reuse chance
    /// when any stored customer exists; the rest create a new one.
    /// </summary>
    public CustomerInfo ChooseCustomer()
    {
        if (uniqueCustomerList.Count > maxUniqueCustomers)
        {
            return GetExistingCustomer();
        }
        else if (Random.Range(0.0f, 1.0f) < 0.3f && uniqueCustomerList.Count > 0)
        {
            return GetExistingCustomer();
        }
        else
        {
            int numOfLiveSpecial = 0;
            for (int i = 0; i < uniqueCustomerList.Count; i++)
            {
                if (uniqueCustomerList[i].isSpecial)
                {
                    numOfLiveSpecial += 1;
                }
            }
            // && binds tighter than ||, so with no special prefabs the result is always ordinary.
            // Example: max 10, 8 stored, 1 special, min 2 gives 10 - 8 + 1 = 3 > 2, and a roll
            // under 0.7 makes it ordinary; otherwise special.
            if (specialCustomers.Length == 0 || (maxUniqueCustomers - uniqueCustomerList.Count + numOfLiveSpecial) > minSpecialCustomers && Random.Range(0.0f, 1.0f) < 0.7f)
            {
                CustomerInfo info = new CustomerInfo();
                info.prefabName = spawner.npcs[Random.Range(0, spawner.npcs.Length)].name;
                info.isSpecial = false;
                return info;
            }
            else
            {
                return new CustomerInfo {isSpecial = true, prefabName = specialCustomers[Random.Range(0, specialCustomers.Length)].name};
            }
        }
    }
    
    /// <summary>
    /// Rerolls up to 5 times while the pick is still cooling down or already active; afterwards
    /// only the active check decides, so a pick still cooling down can be returned.
    /// </summary>
    CustomerInfo GetExistingCustomer()
    {
        int tries = 0;
        CustomerInfo customer = uniqueCustomerList[Random.Range(0, uniqueCustomerList.Count)];
        while ((!EnoughTimePassed(customer) || IsActive(customer.npcName + "_" + customer.prefabName)) && tries < 5)
        {
            customer = uniqueCustomerList[Random.Range(0, uniqueCustomerList.Count)];
            tries += 1;
        }
        if (!IsActive(customer.npcName + "_" + customer.prefabName))
        {
            return customer;
        }
        return null;
    }
    
    bool EnoughTimePassed(CustomerInfo info)
    {
        // 0 means the customer has never dealt.
        if (info.lastDeal == 0)
        {
            return true;
        }
        else
        {
            // Requires more than 60 units of TM.TimeWorld since the last deal.
            return Singleton<TM>.Instance.TimeWorld - info.lastDeal > 60;
        }
    }
    
    public int ActiveCustomers()
    {
        return activeCustomerDic.Count;
    }
}
