/*
 * UsableSelectorHUD scans each frame, outside conversations, for Usable components in a sphere
 * around its object and picks the one closest to the camera's line of sight, passing changes of
 * selection to a UsableUI instance. UsableUI follows the selected usable in world space and shows
 * its name or a nameless panel. It also fades its canvas group and wires the HUD action button to
 * broadcast OnUse to the usable. Selection changes, conversation messages and bark messages all
 * end in Show or Hide, which share one LeanTween fade on the UI object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PixelCrushers.DialogueSystem
{
public class UsableSelectorHUD : MonoBehaviour
{
	public UsableUI usableUI;
	public LayerMask targetLayers;
	public float radius;
	
	Usable usable;
	
	Camera cam;
	
	bool lastInRange;

	private bool inDialogue;

	void Start()
	{
		cam = Camera.main;
		// The field's prefab reference is replaced by a fresh instance parked 100 units below the
		// origin; from here on the selector talks only to that instance.
		usableUI = Instantiate(usableUI.gameObject, Vector3.up * -100, Quaternion.identity).GetComponent<UsableUI>();
	}
	
	public void Update()
	{
		if (inDialogue) return;

		SelectUsable(radius);
	}

	void SelectUsable(float radius)
	{
		Transform bestChoice = null;
		Usable closest = null;
		float minDist = 99999;
		float minAngle = 99999;
		
		Collider[] possibleUsable = null;
		
		// Read once per scan so every candidate is filtered against the same input mode.
		InputR.Mode currentMode = Manager.Instance.stoner.input.mode;

		possibleUsable = Physics.OverlapSphere(transform.position, radius, targetLayers);

		for(int i = 0; i < possibleUsable.Length; i++)
		{
			Vector3 targetDir = possibleUsable[i].transform.position - cam.transform.position;
			float angle = Vector3.Angle(cam.transform.forward, targetDir);
			
			// The smallest angle between the camera's forward and the direction to the collider
			// wins. minAngle moves only when a candidate passes every check, so a better-aligned
			// but rejected collider does not shut out a valid one.
			if (angle < minAngle)
			{	
				// The component may sit on the collider's object or on a parent.
				Usable usable = possibleUsable[i].gameObject.GetComponent<Usable>();
				if(usable == null)
				{
					usable = possibleUsable[i].gameObject.GetComponentInParent<Usable>();
				}

				if(usable != null && usable.enabled && usable.IsShow(currentMode) && IsUsableInRange(usable))
				{
					minAngle = angle;
					
					closest = usable;
				}
			}
		}

		OnSelectedUsable(closest);
	}

	void OnSelectedUsable(Usable usable)
	{
		// The reference is compared: a usable destroyed meanwhile (a harvested plant) equals null.
		if ((object)this.usable != usable || (this.usable != null && !this.usable.enabled))
		{
			// The selection was lost, or the held usable was disabled with nothing to replace it,
			// so the UI is cleared and hidden.
			if (usable == null)
			{
				this.usable = usable;
				HideControls();
				return;
			}
		}

		// A new usable, including a switch from one to another, shows the UI again; keeping the
		// same one selected causes no calls.
		if (this.usable != usable)
		{
			this.usable = usable;
			
			ShowControls();
		}
	}

	void ShowControls()
	{
		if(usable == null)
		{
			return;
		}
		
		usableUI.ShowIt(usable, transform.parent);
	}

	void HideControls()
	{
		usableUI.HideIt();
	}
	
	/// <summary>
	/// Measured from this object, not the camera, against the usable's own maxUseDistance, so a
	/// usable must be both inside the sphere radius and within that distance.
	/// </summary>
	bool IsUsableInRange(Usable usable)
	{
		return  UT.SqrDistance(usable.transform.position, transform.position) < UT.Sqr(usable.maxUseDistance);
	}

	/// <summary>
	/// Conversation messages pause scanning; when the conversation ends, the current usable, if
	/// any, is shown again without waiting for the next scan.
	/// </summary>
	public void OnConversationStart(Transform actor)
	{
		inDialogue = true;

		HideControls();
	}

	public void OnConversationEnd(Transform actor)
	{
		inDialogue = false;
	
		ShowControls();
	}
}

public class UsableUI : MonoBehaviour
{
	public Text nameText;
	public float animationDuration = 0.5f;

	public GameObject namePanel;
	public GameObject noNamePanel;

	private Canvas canvas;
	private CanvasGroup canvasGroup;
	private Button actionButton;

	private bool inRange;
	private Usable usable;
	private Transform target;

	public void Awake()
	{
		canvas = GetComponent<Canvas>();
		canvasGroup = GetComponent<CanvasGroup>();
	}

	public void Start()
	{
		Usable usable = Tools.GetComponentAnywhere<Usable>(gameObject);
		if (usable != null && nameText != null)
		{
			nameText.text = usable.GetName();
		}

		if (canvas != null) canvas.enabled = false;

		if (actionButton == null)
		{
			actionButton = UI.Instance.hudUI.actionButton;
		}
	}

	/// <summary>
	/// Keeps the panel at the usable's position plus its offset and picks up name changes while it
	/// is shown.
	/// </summary>
	void Update()
	{
		if(usable != null && usable.transform != null)
		{
			transform.position = usable.transform.position + usable.offset;

			if (usable.GetName() != nameText.text)
				nameText.text = usable.GetName();
		}	
	}

	public void ShowIt(Usable usable, Transform target)
	{
		this.usable = usable;
		this.target = target;

		string usableName = usable.GetName();
		// A null or empty name switches to the nameless panel.
		if (!string.IsNullOrEmpty(usableName))
		{
			namePanel.SetActive(true);
			noNamePanel.SetActive(false);
			nameText.text = usableName;
		}
		else
		{
			namePanel.SetActive(false);
			noNamePanel.SetActive(true);
		}

		inRange  = true;
		Show();
	}

	public void HideIt()
	{
		inRange = false;
		Hide();
	}

	public void Show()
	{
		if (canvas != null) canvas.enabled = true;
		if (CanTriggerAnimations())
		{
			LeanTween.cancel(gameObject);
			// Starting from the current alpha lets a show interrupt a hide without a jump.
			LeanTween.value(gameObject, UpdateAnim, canvasGroup.alpha, 1f, animationDuration);
		}

		actionButton.gameObject.SetActive(true);
		actionButton.image.sprite = usable.useSprite;

		// Listeners are replaced so that one click sends OnUse only to the usable shown last.
		actionButton.onClick.RemoveAllListeners();
		actionButton.onClick.AddListener(() =>
		{
			OnUseSend();
		});
	}

	public void Hide()
	{
		if (CanTriggerAnimations())
		{
			LeanTween.cancel(gameObject);
			// The fade-out takes 0.1 seconds regardless of animationDuration; without a
			// CanvasGroup the canvas is simply disabled.
			LeanTween.value(gameObject, UpdateAnim, canvasGroup.alpha, 0f, 0.1f).setOnComplete(DisableElements);
		}
		else if (canvas != null) canvas.enabled = false;

		UI.Instance.hudUI.actionButton.gameObject.SetActive(false);
	}

	public void OnBarkStart(Transform actor)
	{
		Hide();
	}

	public void OnBarkEnd(Transform actor)
	{
		// After a bark the UI comes back only if the selector has not hidden it in the meantime.
		if (inRange) Show();
	}

	private bool CanTriggerAnimations()
	{
		return canvasGroup != null; 
	}

	public void OnUseSend()
	{
		// The broadcast reaches the usable and its children, passing the selector's parent
		// transform as the target; objects without an OnUse method are ignored.
		usable.transform.BroadcastMessage("OnUse", target, SendMessageOptions.DontRequireReceiver);
	}

	private void DisableElements()
	{
		canvas.enabled = false;
		actionButton.gameObject.SetActive(false);
	}

	private void UpdateAnim(float value)
	{
		canvasGroup.alpha = value;
		// The action button scales with the fade, so an alpha of 0.5 gives half size.
		actionButton.transform.localScale = Vector3.one * value;
	}
}
}
