/*
 * Drives the title screen. On start it keeps the display awake and stores a default quality on
 * first run. It then shows a random title-screen pair and drifts the two images back and forth.
 * StartGame plays a sound, swaps the play button for the loading screen and hands off to the cloud
 * setup. LoadGame loads scene build index 1 asynchronously and shows its progress as a percentage.
 */
using DarkTonic.MasterAudio;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadManager : MonoBehaviour
{
    public Image bgrImage;
    public Image castImage;
    public GameObject loadingScreen;
    public GameObject playButton;
    public Text loadingText;

    public TitleScreen[] screens;

    // Use this for initialization
    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        SetQuality();

        TitleScreen screen = screens[UnityEngine.Random.Range(0, screens.Length)];
        bgrImage.sprite = screen.bgr;
        castImage.sprite = screen.cast;
        // The cast image moves 50 units left and the background 40 units right, each over 25
        // seconds, ping-ponging forever.
        float xPos = castImage.transform.localPosition.x - 50f;
        LeanTween.moveLocalX(castImage.gameObject, xPos, 25f).setLoopType(LeanTweenType.pingPong);

        xPos = bgrImage.transform.localPosition.x + 40f;
        LeanTween.moveLocalX(bgrImage.gameObject, xPos, 25f).setLoopType(LeanTweenType.pingPong);
    }

    void SetQuality()
    {
        // -1 means the key is absent, so a quality already saved by the player is never
        // overwritten.
        if (PlayerPrefs.GetInt("Setting_Quality", -1) == -1)
        {
            if (OldAndroid() || OldIPhone())
            {
                PlayerPrefs.SetInt("Setting_Quality", 0);
            }
            else
            {
                PlayerPrefs.SetInt("Setting_Quality", 1);
            }
        }
    }

    private bool OldAndroid()
    {
        if (Application.platform != RuntimePlatform.Android)
        {
            return false;
        }
        // Memory is in megabytes: a 1024 MB device, or API level 21 or lower, counts as old and
        // gets quality 0.
        if (SystemInfo.systemMemorySize <= 1024 || GetSDKLevel() <= 21)
        {
            return true;
        }
        return false;
    }

    public int GetSDKLevel()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            IntPtr versionClass = AndroidJNI.FindClass("android.os.Build$VERSION");
            IntPtr sdkField = AndroidJNI.GetStaticFieldID(versionClass, "SDK_INT", "I");
            return AndroidJNI.GetStaticIntField(versionClass, sdkField);
        }

        // Non-Android platforms report 100, which clears the API-level threshold.
        return 100;
    }

    private bool OldIPhone()
    {
        if (Application.platform != RuntimePlatform.IPhonePlayer)
        {
            return false;
        }

        return false;
    }

    public void StartGame()
    {
        MasterAudio.PlaySound("gunshot");
        playButton.SetActive(false);
        loadingScreen.SetActive(true);

        //Init Cloud
        Play.Instance.InitCloud(this);
    }

    public void LoadGame()
    {
        StartCoroutine("Load");
    }

    IEnumerator Load()
    {
        AsyncOperation async = SceneManager.LoadSceneAsync(1);
        async.allowSceneActivation = true;

        while (!async.isDone)
        {
            yield return new WaitForSeconds(0.1f);
            // Progress is truncated, so 0.457 shows "LOADING 45% COMPLETE!".
            loadingText.text = "LOADING " + (int)(async.progress * 100) + "% COMPLETE!";
        }
    }
}
