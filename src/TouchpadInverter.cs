using UnityEngine;

/// <summary>
/// On the aim touch pad: Invert flips its vertical axis, so dragging up looks down. The saved
/// InvertAim option is applied at start; GameSettings applies it again when toggled.
/// </summary>
public class TouchpadInverter : MonoBehaviour
{
	void Start()
	{
		Setting setting = GameSettings.Instance.GetSetting(Setting.Type.InvertAim);
		if (setting != null)
		{
			Invert(setting.Value == 1);
		}
	}

	public void Invert(bool invert)
	{
		GetComponent<ETCTouchPad>().axisY.invertedAxis = invert;
	}
}
