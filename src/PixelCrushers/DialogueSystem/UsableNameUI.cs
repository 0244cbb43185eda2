/*
 * Shows a floating name label for a Usable and hooks the HUD's shared action button to it. ShowIt
 * stores the usable and target and fades the label in. HideIt fades it out and deactivates the
 * button. Barks hide the label, and it returns afterwards only while in range. Update keeps the
 * label at the usable's position plus its offset.
 */
using UnityEngine;
using UnityEngine.UI;
using dalreno;

namespace PixelCrushers.DialogueSystem
{

	/// <summary>
	/// Displays the name of a Usable and a clickable button to use it.
	/// Expects to be the child of a prefab (generally named "UsableUI") that
	/// also contains the canvas, texts, and other elements.
	/// </summary>
    public class UsableNameUI : MonoBehaviour 
	{
			
		public Text nameText = null;
			
		public float animationDuration = .5f; // Seconds.
			
		private Canvas canvas = null;
		private CanvasGroup canvasGroup = null;
		private Button actionButton;

		bool inRange;

		Usable usable;

		Transform target;
			
		public void Awake()
		{
			canvas = GetComponent<Canvas>();
			canvasGroup = GetComponent<CanvasGroup>();
		}
			
		public void Start() 
		{
			// Only a local is set here, so the usable field stays null until ShowIt and Update
			// does not follow anything before then.
			var usable = Tools.GetComponentAnywhere<Usable>(gameObject);
			if ((usable != null) && (nameText != null)) 
			{
				nameText.text = usable.GetName();
			}
			if (canvas != null) 
			{
				canvas.enabled = false;
			}

			if (actionButton == null)
			{ 
				// The HUD's single action button is shared, so whichever instance shows last owns
				// it.
				actionButton = Singleton<UI>.Instance.hudUI.actionButton;
			}
		}

		void Update()
		{
			if (usable != null && usable.transform != null) 
			{
				transform.position = usable.transform.position + usable.offset;
			}
		}
			
		public void ShowIt(Usable usable, Transform target) 
		{
			this.usable = usable;
			this.target = target;
			nameText.text = usable.GetName();
			inRange = true;
			Show();
		}
			
		public void HideIt() 
		{
			inRange = false;
			Hide();
		}
			
		public void Show() 
		{	
			if (canvas != null) 
			{
				canvas.enabled = true;
			}
			if (CanTriggerAnimations()) 
			{
                // Cancelling first stops a running fade-out from calling DisableElements after the
                // label is shown again.
                LeanTween.cancel(gameObject);
                LeanTween.value(gameObject, UpdateAnim, canvasGroup.alpha, 1f, animationDuration);
            }

			actionButton.gameObject.SetActive (true);
			actionButton.image.sprite = usable.useSprite;
			// Clearing listeners first means a click only reaches this instance's OnUseSend, not
			// those of earlier instances.
			actionButton.onClick.RemoveAllListeners ();
			actionButton.onClick.AddListener (() => {
				OnUseSend ();
			});
		}
			
		public void Hide() 
		{
			if (CanTriggerAnimations()) 
			{
                LeanTween.cancel(gameObject);
				LeanTween.value(gameObject, UpdateAnim, canvasGroup.alpha, 0, 0.1f).setOnComplete(DisableElements);
            }

			else if (canvas != null) 
			{				
				canvas.enabled = false;
			}

			// The button goes off at once rather than after the 0.1 second fade.
			Singleton<UI>.Instance.hudUI.actionButton.gameObject.SetActive (false);
		}
			
		public void OnBarkStart(Transform actor) 
		{
			Hide();
		}
			
		public void OnBarkEnd(Transform actor) 
		{
			// inRange is true only between ShowIt and HideIt, so a bark ending after HideIt leaves
			// the label hidden.
			if (inRange) Show();
		}

		private bool CanTriggerAnimations() 
		{
			return (canvasGroup != null);			
		}

			
		public void OnUseSend() 
		{
			// Sends OnUse to the usable and its children; DontRequireReceiver avoids an error when
			// nothing handles it.
			usable.transform.BroadcastMessage("OnUse", target, SendMessageOptions.DontRequireReceiver);
		}
			
		private void DisableElements() 
		{
			canvas.enabled = false;
			actionButton.gameObject.SetActive (false);
		}

		private void UpdateAnim(float value)
		{
			canvasGroup.alpha = value;
			// Alpha and button scale share the tween value, so 0.5 gives half opacity at half
			// size.
			actionButton.transform.localScale = Vector3.one * value;
		}
	}
}
