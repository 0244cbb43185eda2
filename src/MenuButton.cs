/*
 * A menu tab button. Awake applies its sprite and label, and Selected colours it with the
 * highlight colour or black. OnClick plays a click sound and routes by pageNo, where -1 means back
 * and market buttons use market sub-pages.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class MenuButton : MonoBehaviour {
    public Image buttonImage, underlineImage;
    public Text buttonTitle;
    
    public int pageNo;
    public Color highlightColor;
    public Sprite sprite;
    public string title;
    public bool marketButton;

    void Awake()
    {
        buttonImage.sprite = sprite;
        buttonTitle.text = title;

        underlineImage.enabled = false;
    }

    public void Selected(bool active)
    {
        if (active)
            buttonImage.color = highlightColor;
        else
            buttonImage.color = Color.black;
    }

    public void OnClick()
    {
        MasterAudio.PlaySound("click");

        if (!marketButton)
        {
            if (pageNo != -1)
            {
                // Page 3 is refused while a mission is active; a popup explains this instead of
                // opening the page.
                if(pageNo == 3 && MissionManager.Instance.IsMissionActive())
                {
                    UI.Instance.popupUI.Show("BLACK MARKET UNAVAILABLE", "Black Market orders only get filled during free-roam mode. Finish your current mission first and then get to shopping!", "GOT IT!");
                }
                else
                    UI.Instance.mainUI.ShowPage(pageNo);
            }
            else
            {
                UI.Instance.mainUI.GoBack();
            }
        }
        else
        {
            if (pageNo != -1)
            {
                UI.Instance.marketUI.MarketButtonClicked(pageNo);
            }
            else
            {
                // A market button with pageNo -1 returns to main page 0 rather than leaving the
                // menu.
                UI.Instance.mainUI.ShowPage(0);
            }
        }
    }
}
