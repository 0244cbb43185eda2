/*
 * Holds the game's UI panels, filling unset ones in Awake by searching the scene, and switches
 * between play and the main menu. ShowMainMenu stores the running time scale and then freezes
 * time, hides this object, mutes effects, starts the menu music and saves. ResumeGame tweens the
 * time scale back and restores the audio and this object. The Escape key and backgrounding the app
 * both open the menu.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;
using DarkTonic.MasterAudio;

public class UI : dalreno.Singleton<UI>
{
	[Header("UI Components")]
	public HudUI hudUI;
	public InfoUI infoUI;
	public MainUI mainUI;
	public DeadUI deadUI;
	public FullMapHelper mapHelper;
	public PopupUI popupUI;
	public MissionTrackerUI missionTrackerUI;
    public FadeTimeUI fadeUI;
    public ThinkUI thinkUI;
    public IntroUI introUI;
    public UnityUIDialogueUI dialogueUI;
	public MarketUI marketUI;
    public CarUI carUI;
	public DrugInventoryUI drugUI;
    public NotificationUI notifyUI;

	[HideInInspector]
	public bool shareMode = false;

	float timeScale = 1;
	
	/// <summary>
	/// popupUI, fadeUI, thinkUI, introUI and marketUI are not searched for and are only set from
	/// the inspector.
	/// </summary>
	void Awake()
	{
		if(hudUI == null)
		{
			hudUI = FindObjectOfType<HudUI>();
		}

		if(infoUI == null)
		{
			infoUI = FindObjectOfType<InfoUI>();
		}

		if(deadUI == null)
		{
			deadUI = FindObjectOfType<DeadUI>();
		}

		if(mainUI == null)
		{
			mainUI = FindObjectOfType<MainUI>();
		}

		if(mapHelper == null)
		{
			mapHelper = FindObjectOfType<FullMapHelper>();
		}
		
		if(missionTrackerUI == null)
		{
			missionTrackerUI = FindObjectOfType<MissionTrackerUI>();
		}

		if(dialogueUI == null)
		{
			dialogueUI = FindObjectOfType<UnityUIDialogueUI>();
		}

        if (carUI == null)
        {
            carUI = FindObjectOfType<CarUI>();
        }

		if(drugUI == null)
		{
			drugUI = FindObjectOfType<DrugInventoryUI>();
		}

        if (notifyUI == null)
        {
            notifyUI = FindObjectOfType<NotificationUI>();
        }
	}

	public void UpdateTracker()
	{
		missionTrackerUI.UpdateTracker();
	}

	public void ShowGameoverScreen()
	{
		mapHelper.FullMap();
		hudUI.Show(false);
		deadUI.Show();
	}

	public void ShowHUD()
	{
		mapHelper.MiniMap();
		hudUI.Show(true);
	}

	public void ShowThought(string message)
	{
		thinkUI.ShowMessage(message);
	}

    public void ShowNotification(string title, string description = null)
    {
        notifyUI.ShowNotification(title, description);
    }

	public void ShowMainMenu(int page)
	{
        mapHelper.FullMap();
		gameObject.SetActive(false);
		dialogueUI.dialogue.panel.gameObject.SetActive(false);
		mainUI.gameObject.SetActive(true);
		mainUI.ShowPage(page);

		// If a resume tween is still running, it is cancelled and the stored timeScale is kept,
		// because Time.timeScale is then only partway back. With time already at 0, the stored
		// value is also kept.
		if(LeanTween.isTweening(gameObject))
		{
			LeanTween.cancel(gameObject);
		}
        else if (Time.timeScale != 0)
        {
            timeScale = Time.timeScale;
        }

    	MasterAudio.PauseBus("SFX");
    	Manager.Instance.sfx.audioMixer.FindSnapshot ("Mute").TransitionTo (0);
        AudioManager.Instance.PlayMenu();

        Time.timeScale = 0;
		SaveManager.Instance.Save();
	}

	public void ShowMarket(int market, int item)
	{
		// The market and item indices go to MarketUI as a Vector2 before page 3 of the main menu
		// opens.
		marketUI.marketData = new Vector2 (market, item);
		ShowMainMenu (3);
	}
	
	public void ResumeGame()
	{
		mapHelper.MiniMap();
		dialogueUI.dialogue.panel.gameObject.SetActive(true);

		// The time scale rises from its current value to the stored one over one second of real
		// time, because scaled time is 0 at the start.
		LeanTween.value(gameObject, SetTimescale, Time.timeScale, timeScale, 1).setUseEstimatedTime(true);

		mainUI.gameObject.SetActive(false);

    	// Effects are unmuted only when the sound setting is 1; otherwise the mixer stays on the
    	// mute snapshot even though the SFX bus is unpaused.
    	if(GameSettings.Instance.GetSetting (Setting.Type.Sound).Value == 1) {
    		Manager.Instance.sfx.audioMixer.FindSnapshot ("UnMute").TransitionTo (0.5f);
    	}

		MasterAudio.UnpauseBus("SFX");
		AudioManager.Instance.ResumeGameMusic();

		// While a conversation is active, this object stays off.
		if(!DialogueManager.IsConversationActive)
		{
			gameObject.SetActive(true);
		}
	}

	public void ShowMenu()
	{
		ShowMainMenu(0);
	}

	void SetTimescale(float scale)
	{
		Time.timeScale = scale;
	}

	void OnApplicationPause(bool status)
	{
		// Backgrounding the app opens the menu, which also saves. If sharing is in progress, it
		// only saves. With the menu open this object is off, and the menu (MainUI) saves.
		if(status && !mainUI.isActiveAndEnabled && !shareMode)
		{
			ShowMainMenu(0);
		} 
		else if(status)
		{
			SaveManager.Instance.Save();
		}
	}

	void Update()
	{
		// GetKey is true on every frame the key is held; once the menu is active, the second check
		// stops repeated calls.
		if(Input.GetKey(KeyCode.Escape) && !mainUI.gameObject.activeInHierarchy)
		{
			ShowMainMenu(0);
		}
	}
}
