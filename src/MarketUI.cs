/*
 * Runs the shop screen over six inventories keyed 0–5, matching each tab button's pageNo.
 * ShowMarket clears the 3D preview under anchor, refreshes the stats and item buttons, optionally
 * shows one item and highlights its tab. Item details are drawn by MarketItem.ShowItemDetails.
 * selectedItem guards this, so only a different item redraws, and Refresh clears it to force one.
 * Opening the screen hides the map and main buttons and starts at marketData (x market, y item).
 * Closing it restores them and resets marketData.
 */
using dalreno;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MarketUI : MonoBehaviour {
  	[Header("Stats UI")]
    public Text[] stats;

    [Header("Buttons UI")]
    public GameObject mainButtonRow;
    public GameObject marketButtonRow;
    public MenuButton[] marketButtons;

    [Header("Items UI")]
    public Transform contentPanel;
    public MarketButton buttonPrefab;
    
    [Header("Details UI")]
    public Text title;
    public Text description;
    public StatItemUI[] itemStatUI;
    public BuyButton buyButton;
    public GameObject colorSelectRow;

    public Transform anchor;
    public Transform pointLight, spotLight;
    private int currentMarket, currentItem;
    private MarketItem selectedItem;

    [Header("MARKET DATA")]
    [Space(20f)]
    public Dictionary<int, MarketItem[]> inventory = new Dictionary<int, MarketItem[]>();
    private bool firstRun=true;
    public Vector2 marketData = Vector2.zero;

    void Awake()
    {
        inventory.Add(0, Singleton<Skillz>.Instance.skillInventory);
        inventory.Add(1, Singleton<WeaponInventory>.Instance.weaponInventory);
        inventory.Add(2, Singleton<OutfitInventory>.Instance.outfits);
        inventory.Add(3, Singleton<CarInventory>.Instance.carInventory);
        inventory.Add(4, Singleton<CrewInventory>.Instance.crewInventory);
        inventory.Add(5, Singleton<DrugInventory>.Instance.drugInventory);

        marketButtons = marketButtonRow.GetComponentsInChildren<MenuButton>();
    }

    void Update()
    {
        // Uses unscaled time so the preview keeps spinning while the game is paused.
        anchor.RotateAround(Vector3.up, 0.5f * Time.unscaledDeltaTime);
    }

    public void ShowMarket(int marketIndex, int itemIndex)
    {
        // For market 3 the colour row is left as it was.
        if (marketIndex != 3)
        {
            colorSelectRow.SetActive(false);
        }
        // Walking backwards keeps the remaining indices valid while children are removed.
        // Immediate destruction clears the old preview before a new item builds its own.
        for (int i = anchor.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(anchor.GetChild(i).gameObject);
        }

        // Cleared so the item shown next is never skipped as already selected.
        selectedItem = null;

        currentMarket = marketIndex;
        UpdateStats();
        UpdateContentPanel();

        if (itemIndex != -1)
        {
            ShowItem(itemIndex);
        }
        
        foreach (MenuButton button in marketButtons)
        {
            button.Selected(button.pageNo == marketIndex);
        }
    }

    public void ShowItem(int itemIndex)
    {
        // Holds the requested index, not the one reached after skipping hidden items.
        currentItem = itemIndex;

        //Check if item exists
        if(inventory[currentMarket].Length > itemIndex)
        {
            MarketItem item = inventory[currentMarket][itemIndex];            

            // Advances past hidden items: with items 1 and 2 hidden, asking for 1 shows item 3.
            while(item.hidden && inventory[currentMarket].Length> (++itemIndex))
            {
                item = inventory[currentMarket][itemIndex];
            }

            InitItemData(item);
        }
    }

    public void ShowItem(int marketIndex, int itemIndex)
    {
        ShowMarket(marketIndex, itemIndex);
    }

    void OnEnable()
    {
        UI.Instance.mapHelper.fullMapCanvas.gameObject.SetActive(false);
        mainButtonRow.SetActive(false);

        if (firstRun)
        {
            // The first opening is deferred by 0.01 seconds of unscaled time, so it still fires
            // when timeScale is 0.
            LeanTween.delayedCall(0.01f, FirstShow).setUseEstimatedTime(true);
        }
        else
        {
            ShowMarket((int)marketData.x, (int)marketData.y);
        }
    }

    void FirstShow()
    {
        ShowMarket((int)marketData.x, (int)marketData.y);
        firstRun = false;        
    }

    void OnDisable()
    {
        // The next opening shows market 0, item 0 unless marketData is set beforehand.
        marketData = Vector2.zero;

        foreach (Transform child in anchor)
        {
            Destroy(child.gameObject);
        }

        selectedItem = null;
        UI.Instance.mapHelper.fullMapCanvas.gameObject.SetActive(true);
        mainButtonRow.SetActive(true);
    }

    public void ItemClicked(int itemNo)
    {
        ShowItem(itemNo);
    }

    public void MarketButtonClicked(int buttonNo)
    {
        // Switching tabs shows item 0, or the first visible item after it.
        ShowMarket(buttonNo, 0);
    }

    public void InitItemData(MarketItem item)
    {
        if (selectedItem != item)
        {
            selectedItem = item;
            item.ShowItemDetails(this);            
        }
    }

    private void UpdateStats()
    {
        stats[0].text = Singleton<WL>.Instance.Level.ToString();
        stats[1].text = Singleton<WL>.Instance.Cash.ToString();
        stats[2].text = Singleton<WL>.Instance.Weed.ToString();
    }

    private void UpdateContentPanel()
    {
        foreach (Transform child in contentPanel)
        {
            Destroy(child.gameObject);
        }
        MarketItem[] items = inventory[currentMarket];
        for (int i = 0; i < items.Length; i++)
        {
            // Hidden items get no button, but each button keeps its index into the full array.
            if (!items[i].hidden)
            {
                MarketButton mb = Instantiate(buttonPrefab);
                mb.transform.SetParent(contentPanel, false);
                mb.Init(this, items[i], i);
            }            
        }
    }

    public void Refresh(MarketItem item)
    {
        selectedItem = null;
        // -1 rebuilds the market without picking an item, then the given item is drawn directly.
        ShowMarket(currentMarket, -1);
        InitItemData(item);
    }    
}
