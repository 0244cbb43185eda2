/*
 * Shows a gang's wanted level as a row of bar images tinted with the gang colour, showing as many
 * bars as the level.
 */
using UnityEngine;
using UnityEngine.UI;

public class WantedBar : MonoBehaviour {
	public GanglandManager.GangName gang;
	public Color color;
	public Image gangLogo;
	public Image[] bars;

	private int curLevel;

	void Awake () 
	{
		gangLogo.color = color;
		for (int i=1;i<bars.Length;i++)
		{
			bars[i].color = color;
		}
	}

	public void UpdateLevel(int level)
	{
		//if not same level, update bars
		if (curLevel != level)
		{
			// curLevel starts at 0, so a first call with 0 leaves the bars untouched.
			curLevel = level;
			// With level 2 and four bars, bars 0 and 1 are shown and bars 2 and 3 are hidden.
			for (int i=0;i<bars.Length;i++)
			{
				if (i < curLevel)
				{
					bars[i].gameObject.SetActive(true);
				} else {
					bars[i].gameObject.SetActive(false);
				}
			}
		}
	}
}
