/*
 * Builds the legend whenever the map UI is enabled, one row per distinct icon name found under the
 * map's icon panel, and destroys those rows when it is disabled.
 */
using UnityEngine;
using DMM;
using System.Collections.Generic;

public class MapUI : MonoBehaviour {

    public DMMap map;

    public GameObject legendPanel;
    public GameObject legendItem;

    GameObject iconContainer;

    MapIcon[] icons;

    Dictionary<string, GameObject> itemDic = new Dictionary<string, GameObject>();

    void Awake()
    {
        iconContainer = map.iconPanel.gameObject;
    }

    void OnEnable()
    {
        // Awake sets iconContainer, so this guards an enable that comes before Awake has set it.
        if(iconContainer)
        {
           icons = iconContainer.GetComponentsInChildren<MapIcon>();

            foreach(MapIcon icon in icons)
            {
                // Skips the container named Icons, hidden icons and names already listed, so two
                // icons with the same name share one row.
                if(icon.name != "Icons" && icon.image.enabled && !itemDic.ContainsKey(icon.name))
                {
                   GameObject go = GameObject.Instantiate(legendItem);

                    go.transform.SetParent(legendPanel.transform, false);

                    LegendItem item = go.GetComponent<LegendItem>();

                    item.Init(icon.iconData);

                    itemDic.Add(icon.name, go);

                    if(icon.name == "Your Location")
                    {
                        // The player's own location row is moved to the top of the legend.
                        go.transform.SetAsFirstSibling();
                    }
                }
            }
        }
    }

    void OnDisable()
    {
        foreach(KeyValuePair<string, GameObject> kvp in itemDic)
        {
            Destroy(kvp.Value);
        }

        // A new dictionary lets the next enable rebuild every row.
        itemDic = new Dictionary<string, GameObject>();
    }
}
