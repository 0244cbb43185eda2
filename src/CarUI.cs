/*
 * Runs the driving HUD. ShowCarUI switches between the walking and driving layouts. UpdateMeter
 * turns the fuel needle and starts or stops a blinking low-fuel icon, and ServiceWarning blinks
 * the service icon with a chime. The steering mode is stored at any time but only laid out while
 * inCar is true, so ShowCarUI(true) reads the setting again. The warning flags stop repeat calls
 * from restarting a running tween.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using UnityEngine.UI;
using dalreno;

public class CarUI : MonoBehaviour
{
	public ETCButton exitButton;
	public Image gasIcon;
	public Image serviceIcon;
	public Image joystick;
	public Sprite walkThumb, driveThumb;
	public GameObject steerButtons;
	public GameObject joystickObject;

	public RectTransform gasArrowRect, carStatsRect, warningRect;

	int mode = 0;
	bool inCar = false;
	bool gasWarning, serviceWarning;

	bool ding;

	void Awake()
	{
		serviceIcon.color = Color.black;
		gasIcon.color = Color.black;
	}

	void Start()
	{
		mode = GameSettings.Instance.GetSetting(Setting.Type.Steering).Value;
	}

	void OnDisable()
	{
		// Stops the service blink and chime so they do not keep looping while the HUD is disabled.
		ServiceWarning(false);
	}

	public void ShowCarUI(bool show)
	{
		inCar = show;
		if(show)
		{
			joystick.sprite = driveThumb;
			exitButton.OnPointerUp(null);
			this.SetSteeringMode(GameSettings.Instance.GetSetting(Setting.Type.Steering).Value);
		}
		else
		{
			ServiceWarning(false);
			joystickObject.SetActive(true);
			joystick.sprite = walkThumb;
		}
	}

	public void UpdateMeter(float percent)
	{
		// Percent 0 gives 58 degrees, 0.5 gives 0 and 1 gives -58; Lerp clamps values outside 0 to
		// 1 to these ends.
		float angle = Mathf.Lerp(58, -58, percent);
		gasArrowRect.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));

		// A value of exactly 0.2 matches neither branch, so the current warning state stays as it
		// is.
		if(percent < 0.2f && !gasWarning)
		{
			gasWarning = true;
			LeanTween.cancel(gasIcon.gameObject);
			LeanTween.value(gasIcon.gameObject, SetGasColor, Color.black, Color.red, 0.5f).setLoopPingPong(-1);
		}
		else if(gasWarning && percent > 0.2f)
		{
			LeanTween.cancel(gasIcon.gameObject);
			// Fades from the icon's current colour, which may be mid-blink, so the icon does not
			// jump to black.
			LeanTween.value(gasIcon.gameObject, SetGasColor, gasIcon.color, Color.black, 0.5f);

			gasWarning = false;
		}
	}

	void SetGasColor(Color value)
	{
		gasIcon.color = value;
	}

	public void ServiceWarning(bool turnOn)
	{
		if(turnOn && !serviceWarning)
		{
			ding = true;
			serviceWarning = true;
			LeanTween.cancel(serviceIcon.gameObject);
			// The complete callback fires on each ping-pong leg, and PlayDing toggles ding, so the
			// chime sounds once per full black-red-black cycle.
			LeanTween.value(serviceIcon.gameObject, SetServiceColor, Color.black, Color.red, 0.5f).setLoopPingPong(-1).setOnComplete(PlayDing).setOnCompleteOnRepeat(true);
		}
		else if(!turnOn && serviceWarning)
		{
			LeanTween.cancel(serviceIcon.gameObject);
			LeanTween.value(serviceIcon.gameObject, SetServiceColor, serviceIcon.color, Color.black, 0.5f);

			serviceWarning = false;
		}
	}

	void SetServiceColor(Color value)
	{
		serviceIcon.color = value;
	}

	void PlayDing()
	{
		if(ding)
		{
			MasterAudio.PlaySound3DAtTransformAndForget("carWarning", Manager.Instance.stoner.player, 1.0f);
		}
		ding = !ding;
	}

	public void SetSteeringMode(int mode)
	{
		this.mode = mode;

		// Out of the car the mode is only stored and takes effect on the next ShowCarUI(true).
		if(!inCar) return;

		// Mode 1 uses the joystick; any other value shows the steering buttons and moves the
		// warning and stats panels.
		if(mode == 1)
		{
			joystickObject.SetActive(true);
			steerButtons.SetActive(false);

			warningRect.anchoredPosition = new Vector2(warningRect.anchoredPosition.x, -50);
			carStatsRect.anchoredPosition = new Vector2(100, carStatsRect.anchoredPosition.y);
		}
		else
		{
			joystickObject.SetActive(false);
			steerButtons.SetActive(true);

			warningRect.anchoredPosition = new Vector2(warningRect.anchoredPosition.x, 12);
			carStatsRect.anchoredPosition = new Vector2(120, carStatsRect.anchoredPosition.y);
		}
	}
}
