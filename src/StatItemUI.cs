/*
 * Shows a title and a row of bar images, found once in Awake and coloured by progress, so Init
 * must run after Awake.
 */
using UnityEngine.UI;
using UnityEngine;

public class StatItemUI : MonoBehaviour {
    public Text title;
    public GameObject progressParent;

    Image[] progressBars;

    void Awake() {
        progressBars = progressParent.GetComponentsInChildren<Image>();
    }

    public void Init(string titleText, int progress) {

        title.text = titleText;

        // Starts at 1, skipping the first Image found, which is progressParent's own if it has
        // one; bar i is green while i <= progress.
        for (int i = 1; i < progressBars.Length; i++) {

            if (i <= progress)
                progressBars[i].color = Color.green;
            else
                progressBars[i].color = Color.red;
        }
    }

    public void Init(string titleText, int progress, int available) {

        title.text = titleText;

        for (int i = 1; i < progressBars.Length; i++) {

            // Progress 2 with available 4 gives bars 1–2 green, bars 3–4 yellow and the rest red.
            if (i <= progress)
                progressBars[i].color = Color.green;
            else if (i <= available)
                progressBars[i].color = Color.yellow;
            else
                progressBars[i].color = Color.red;
        }
    }
}
