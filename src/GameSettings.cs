/*
 * Holds the game's settings in a lookup keyed by setting type and applies a setting's effect when
 * the player cycles it. Awake fills the dictionary from the inspector array, so lookups and
 * toggles only work after it has run. ToggleSetting(type) first moves the stored value to its next
 * state, then switches on the type to reach the quality, audio, aim, camera, ads, reset or
 * steering handler. The Ads and Reset cases open popups whose confirm callbacks run ShowShop or
 * ResetGame; the reset logs an analytics event, deletes saved data, clears cloud game data and
 * quits.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using RG_GameCamera.Modes;

public class GameSettings : dalreno.Singleton<GameSettings>
{
    public Setting[] settings;

    private Dictionary<Setting.Type, Setting> setDic;

    private void Awake()
    {
        setDic = new Dictionary<Setting.Type, Setting>();
        foreach (Setting setting in settings)
        {
            // Dictionary.Add throws if two entries share a settingType, so each type may appear
            // only once in the array.
            setDic.Add(setting.settingType, setting);
        }
    }

    public Setting GetSetting(Setting.Type type)
    {
        // An unknown type returns null here, and ToggleSetting silently does nothing for it.
        if (setDic.ContainsKey(type))
        {
            return setDic[type];
        }
        return null;
    }

    public void ToggleSetting(Setting.Type type)
    {
        if (setDic.ContainsKey(type))
        {
            Setting setting = setDic[type];
            // The value is advanced before the switch, so every handler below reads the new state.
            ToggleSetting(setting);

            switch (type)
            {
                case Setting.Type.Quality:

                    Velnotia.Notifications.AndroidNotifications.showToast("Please Wait!");
                    Velnotia.Notifications.IOS.IOSNotifications.showToast("Please Wait!");

                    dalreno.Singleton<QualityManager>.Instance.SetQualityTo(setting.Value);
                   
                    break;
                case Setting.Type.Sound:
                    // State 0 means muted and any other state unmutes.
                    if (setting.Value == 0)
                    {
                        dalreno.Singleton<AudioManager>.Instance.MuteSFX(true);
                    }
                    else
                    {
                        dalreno.Singleton<AudioManager>.Instance.MuteSFX(false);
                    }
                    break;
                case Setting.Type.Music:
                    if (setting.Value == 0)
                    {
                        dalreno.Singleton<AudioManager>.Instance.MuteMusic(true);
                    }
                    else
                    {
                        dalreno.Singleton<AudioManager>.Instance.MuteMusic(false);
                    }
                    break;
                case Setting.Type.InvertAim:
                    TouchpadInverter tInverter = GameObject.FindObjectOfType<TouchpadInverter>();
                    if (tInverter != null)
                    {
                        // Aim is inverted only when the state is exactly 1; without a
                        // TouchpadInverter in the scene the new value is stored but not applied.
                        tInverter.Invert(setting.Value == 1);
                    }
                    break;
                    case Setting.Type.AutoAimCam:
                        UniversalCameraMode uMode = FindObjectOfType<UniversalCameraMode>();
                    if (uMode != null)
                    {
                            uMode.autoAimCam = setting.Value == 1;
                    }
                        break;
                case Setting.Type.Ads:
                    // While this saved flag is 0 the toggle is undone by setting the value back to
                    // 0 and the player is sent toward the shop; otherwise the advanced value
                    // stands.
                    if (dalreno.Singleton<ASS>.Instance.GetInt("Dude", 0) == 0)
                    {
                        setting.Value = 0;
                        dalreno.Singleton<UI>.Instance.popupUI.Show("GET SOME ICE!", "Purchase some Diamonds from the Store to disable all the ads.", "GET SOME!", "LATER", () =>
                            {
                                ShowShop();
                            }, null);
                    }
                    break;
                case Setting.Type.Reset:
                    // The Reset setting's own value still cycles; progress is wiped only if the
                    // player confirms the popup.
                    dalreno.Singleton<UI>.Instance.popupUI.Show("RESET GAME PROGRESS!", "Warning this will reset all the game progress including your cash, weed and ice supply!", "RESET!", "NO WAY!", () =>
                        {
                            ResetGame();
                        }, null);
                    break;
                case Setting.Type.Steering:
                    dalreno.Singleton<UI>.Instance.carUI.SetSteeringMode(setting.Value);
                    break;
            }
        }
    }

    void ShowShop()
    {
        dalreno.Singleton<UI>.Instance.mainUI.ShowPage(2);
    }

    void ResetGame()
    {
        // Analytics runs first so the level, cash and weed it reports are read before the saved
        // data is deleted.
        ResetAnalytics();
        dalreno.Singleton<ASS>.Instance.DeleteData();
        // Cloud game data is emptied and saved before quitting, so old progress is not restored
        // from the cloud.
        Trollpants.CloudOnce.CloudVariables.GameData = string.Empty;
        Trollpants.CloudOnce.Cloud.Storage.Save();
        Application.Quit();
        
    }

    void ResetAnalytics()
    {
        string EventName = "ResetProgress";
        Dictionary<string, object> EventProperties = new Dictionary<string, object>();
        EventProperties.Add("Level", dalreno.Singleton<WL>.Instance.Level);
        EventProperties.Add("Cash", dalreno.Singleton<WL>.Instance.Cash);
        EventProperties.Add("Weed", dalreno.Singleton<WL>.Instance.Weed);
        EventProperties.Add("Time", dalreno.Singleton<TM>.Instance.GetTimeString());
        UnityEngine.Analytics.Analytics.CustomEvent(EventName, EventProperties);
    }

    /// <summary>
    /// Cycles through the states and wraps to 0: with 3 states, 0 becomes 1, 2 becomes 3, which is
    /// not below 3, so it becomes 0; with one state it always stays 0.
    /// </summary>
    void ToggleSetting(Setting setting)
    {
        int value = setting.Value;
        value += 1;
        if (value >= setting.states.Length)
        {
            value = 0;
        }
        setting.Value = value;
    }
}
