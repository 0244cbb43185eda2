/*
 * Shows a diamond-to-cash exchange label; clicking only plays a sound.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class IceButton : MonoBehaviour {

    public Text diamonds;
    public Button button;

    int diamond;
    int cash;

    public void Init(int diamond, int cash)
    {
        this.diamond = diamond;
        this.cash = cash;

        // Init(5, 1000) shows "5 = 1000".
        diamonds.text = diamond.ToString() + " = " + cash.ToString();


    }

    public void OnClick()
    {
        MasterAudio.PlaySound("click", 1);
    }
}
