/*
 * Shows one game setting's description and current state text; a click plays a sound, toggles the
 * setting through GameSettings and redraws the text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DarkTonic.MasterAudio;

public class OptionsItem : MonoBehaviour
{
    public Setting.Type type;

	[Header("UI Elements")]
    public Image bgrImage;
    public Text settingTitle;
    public Text settingValue;

    Setting setting;
    
  void Awake ()
  {
      setting = GameSettings.Instance.GetSetting(type);
      UpdateInfo();
  }

    public void UpdateInfo()
    {
        settingTitle.text = setting.description;
        // Value indexes the states array, so it must stay within its bounds.
        settingValue.text = setting.states[setting.Value];
    }

    public void OnClick()
    {
		MasterAudio.PlaySound("click");
        GameSettings.Instance.ToggleSetting(type);
        UpdateInfo();
    }
}
