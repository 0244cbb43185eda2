/*
 * Fills a map legend row with an icon's sprite, tint and name. When the icon asks for a letter, it
 * shows the first character of the name in the same tint, so iconName must not be empty.
 */
using UnityEngine;
using DMM;
using UnityEngine.UI;

public class LegendItem : MonoBehaviour {

    public Image icon;

    public Text title, letter;

    public void Init(DMMapIcon iconData)
    {
        icon.sprite = iconData.icon;
        icon.color = iconData.tint;
        title.text = iconData.iconName;

        if (iconData.showLetter)
        {
            letter.text = iconData.iconName.Substring(0,1)[0].ToString();
            letter.color = iconData.tint;
            letter.enabled = true;
        }
    }

}
