/*
 * Represents one paint swatch. Init tints the swatch with the car's color at its index and shows
 * an owned or selected marker, and Select forwards that index to the car.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class PaintSelect : MonoBehaviour
{
	public Image owned;
	public Image selected;
	public Image bgr;

	int color;
	CarItem car;

	public void Init(CarItem car, int colorIndex)
	{
		this.car = car;

		color = colorIndex;
		bgr.color = car.availableColors[colorIndex];

		// When both conditions match, the owned marker takes priority over the selected one.
		if (colorIndex == car.carController.car.colorNo && car.owned > 0)
		{
			owned.enabled = true;
			selected.enabled = false;
		}
		else if (colorIndex == car.selectedColor)
		{
			owned.enabled = false;
			selected.enabled = true;
		}
		else
		{
			owned.enabled = false;
			selected.enabled = false;
		}
	}

	public void Select()
	{
		MasterAudio.PlaySound("click");
		car.SelectColor(color);
	}
}
