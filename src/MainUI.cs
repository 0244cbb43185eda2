/*
 * Switches menu pages. ShowPage activates one page, records its index and highlights the buttons
 * for that page. Enabling the menu turns off the world bend, and disabling it turns the bend back
 * on.
 */
using UnityEngine;

public class MainUI : MonoBehaviour {
    public GameObject[] pages;
    public GameObject buttonRow;
    MenuButton[] buttons;

    public int currentPageNo = -1;

    public void ShowPage(int no)
    {
        if (buttons == null)
        {
            // The buttons are found once, on the first ShowPage call.
            buttons = buttonRow.GetComponentsInChildren<MenuButton>();
        }

        for (int i = 0; i < pages.Length; i++)
        {
            // An index outside the array deactivates every page and leaves currentPageNo at its
            // previous value.
            if (i != no)
            {
                pages[i].SetActive(false);
            }
            else
            {
                pages[i].SetActive(true);
                currentPageNo = i;
            }
        }

        foreach(MenuButton menuButton in buttons)
        {
            menuButton.Selected(menuButton.pageNo == no);
        }
    }

    public void GoBack()
    {
        UI.Instance.ResumeGame();
    }

    void OnEnable()
    {
        CurveIt.Instance.DisableBend();
    }

    void OnDisable()
    {
        CurveIt.Instance.EnableBend();
    }

    // Leaving the app with the menu open saves (the UI object, whose pause handler saves, is off).
    void OnApplicationPause(bool status)
    {
        if (status)
        {
            SaveManager.Instance.Save();
        }
    }
}
