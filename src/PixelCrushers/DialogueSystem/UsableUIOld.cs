/*
 * Shows a Usable's name and button sprite, fading a CanvasGroup in and out with LeanTween. While
 * visible, it enables an AlwaysFaceCamera component. ShowIt and HideIt set the inRange flag, so a
 * label hidden during a bark reappears only if still in range. A click sends OnUse up the
 * hierarchy with the stored target.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PixelCrushers.DialogueSystem
{
	/// <summary>
	/// Displays the name of a Usable and a clickable button to use it.
	/// Expects to be the child of a prefab (generally named "UsableUI") that
	/// also contains the canvas, texts, and other elements.
	/// </summary>
    [AddComponentMenu("Dialogue System/UI/Unity UI/Selection/Usable Unity UI")]
    public class UsableUIOld : MonoBehaviour 
	{
			
		public Text nameText = null;
			
		public Image buttonImage = null;
			
		public PixelCrushers.DialogueSystem.Examples.AlwaysFaceCamera faceCamera = null;

		public float animationDuration = .5f; // Seconds.
			
		private Canvas canvas = null;

		private CanvasGroup canvasGroup = null;

		private Animator animator = null;

		private Transform target;
		private bool inRange;
			
		public void Awake()
		{
			canvas = GetComponent<Canvas>();
			canvasGroup = GetComponent<CanvasGroup>();
			animator = GetComponent<Animator>();
		}
			
		public void Start() 
		{
			var usable = Tools.GetComponentAnywhere<Usable>(gameObject);
			if ((usable != null) && (nameText != null)) 
			{
				nameText.text = usable.GetName();
			}
			if (canvas != null) 
			{
				canvas.enabled = false;
			}
			if (faceCamera != null) 
			{
				faceCamera.enabled = false;
			}
		}
			
		public void ShowIt(Sprite buttonSprite, Transform target) 
		{
			this.target = target;
			// A null sprite keeps whichever sprite the button already shows.
			if (buttonSprite != null) 
			{
				buttonImage.sprite = buttonSprite;
			}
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
			// faceCamera must be assigned here, since Show, DisableElements and the non-animated
			// Hide branch use it without a null check.
			faceCamera.enabled = true;
			if (canvas != null) 
			{
				canvas.enabled = true;
			}
			if (CanTriggerAnimations()) 
			{
                LeanTween.cancel(gameObject);
                LeanTween.value(gameObject, UpdateAnim, canvasGroup.alpha, 1f, animationDuration);
            }
		}
			
		public void Hide() 
		{
			if (CanTriggerAnimations()) 
			{
                LeanTween.cancel(gameObject);
				// The fade-out uses the same animationDuration as the fade-in, and the canvas and
				// faceCamera turn off only when it completes.
				LeanTween.value(gameObject, UpdateAnim, canvasGroup.alpha, 0, animationDuration).setOnComplete(DisableElements);
            }

			else if (canvas != null) 
			{				
				canvas.enabled = false;
				faceCamera.enabled = false;
			}
		}
			
		public void OnBarkStart(Transform actor) 
		{
			Hide();
		}
			
		public void OnBarkEnd(Transform actor) 
		{
			if (inRange) Show();
		}

		private bool CanTriggerAnimations() 
		{
			return (canvasGroup != null);			
		}

			
		public void OnUseSend() 
		{
			// Sends OnUse to this object and its ancestors rather than to the usable's children.
			SendMessageUpwards("OnUse", target, SendMessageOptions.DontRequireReceiver);
		}
			
		private void DisableElements() 
		{
			faceCamera.enabled = false;
			canvas.enabled = false;
		}

		private void UpdateAnim(float value)
		{
			canvasGroup.alpha = value;
		}
	}
}
