/*
 * Binds each paint button to a car, passing its array position as color index.
 */
using UnityEngine;

public class PaintRow : MonoBehaviour
{
	public PaintSelect[] paintSelectButtons;

	public void Setup(CarItem car)
	{
		for (int i=0; i<paintSelectButtons.Length; i++)
		{
			paintSelectButtons[i].Init(car, i);
		}
	}
}
