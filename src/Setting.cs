using System;
using UnityEngine;

/// <summary>
/// One entry of the options page. Value is an index into states, kept in PlayerPrefs under
/// "Setting_" + settingType (LoadManager and IntroHelper read "Setting_Quality" themselves).
/// </summary>
[Serializable]
public class Setting
{
	public enum Type
	{
		Quality,
		Sound,
		Music,
		InvertAim,
		AutoAimCam,
		Ads,
		Reset,
		Steering,
		Notifications
	}

	public Type settingType;
	public string description;
	public string[] states;

	public int Value
	{
		// Sound and Music start on (1), as UI.ResumeGame expects; every other option starts at
		// its first state.
		get { return PlayerPrefs.GetInt("Setting_" + settingType, (settingType == Type.Sound || settingType == Type.Music) ? 1 : 0); }
		set { PlayerPrefs.SetInt("Setting_" + settingType, value); }
	}
}
