/*
 * Sends a pointer-up with no event data to the sibling ETCButton whenever disabled.
 */
using UnityEngine;

public class OnDisableOnUp : MonoBehaviour
{
	ETCButton button;

	void Start()
	{
		button = GetComponent<ETCButton>();
	}

	void OnDisable()
	{
		if (button != null)
		{
			button.OnPointerUp(null);
		}
	}
}
