/*
 * Each Toggle call enables the next effect in fx and disables every other one.
 */
using UnityEngine;

public class FXToggleButton : MonoBehaviour 
{
    public MonoBehaviour[] fx;

    /// <summary>
    /// Starting at -1 makes the first Toggle enable index 0.
    /// </summary>
    int curFX = -1;

    public void Toggle()
    {
        curFX++;

        // With three effects, curFX goes 0, 1, 2, then 3, where no index matches and all are off,
        // then 4 wraps to 0.
        if (curFX > fx.Length)
            curFX = 0;

        for (int i = 0; i < fx.Length; i++)
        {
            if (i == curFX)
            {
                fx[i].enabled = true;
            }
            else
            {
                fx[i].enabled = false;
            }
        }
    }
}
