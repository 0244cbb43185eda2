using UnityEngine;
using UnityEngine.UI;

namespace PixelCrushers.DialogueSystem
{
    /// <summary>
    /// This component displays a bark UI. It starts hidden. To add your graphics,
    /// you'll probably want to use a nested hierarchy with parent transforms to 
    /// handle programmatic transforms and positioning. To handle other functionality
    /// not supplied here, you can write your own script to use the UI component.
    /// </summary>
    public class BarkUI : MonoBehaviour {

        /// <summary>
        /// Override default animation duration of 0.5 seconds.
        /// </summary>
        public float animationDuration = 0.5f;

        /// <summary>
        /// Close automatically after this time.
        /// </summary>
        public float duration = 4f;

        /// <summary>
        /// Set true to include the actor's name in the main barkText field.
        /// If you want to have a separate field for name, set this to false and
        /// use the Actor Name Text field below.
        /// </summary>
        public bool includeName = false;

        /// <summary>
        /// Waits until the end of a sequence before closing.
        /// </summary>
        public bool waitUntilSequenceEnds = false;

        /// <summary>
        /// Waits for the player to click a Continue button before closing.
        /// The Continue button should call this bark UI's OnContinue() method.
        /// </summary>
        public bool waitForContinueButton = false;

        public BarkSubtitleSetting textDisplaySetting = BarkSubtitleSetting.Standard;

        public Vector3 offset = Vector3.zero;

        public Text barkText;

        public Text nameText;

        [Header("UI Elements")]
        public CanvasGroup canvasGroup;

        public RectTransform mainPanelRect;

        private Canvas canvas;
        private Barkable bark;
        private RectTransform rect;
        private float doneTime;
        private PathologicalGames.SpawnPool pool;

        public bool IsPlaying
        {
            // Playing means the canvas is shown and the bark's nominal duration has not yet run
            // out.
            get { return (canvas != null) && canvas.enabled && DialogueTime.time < doneTime; }
        }

        public void Awake()
        {
            canvas = GetComponentInChildren<Canvas>();
            rect = GetComponent<RectTransform>();
        }

        public void Start()
        {
            // Continue-button clicks need an event camera, so a missing world camera is filled
            // with the main camera.
            if ((canvas != null) && waitForContinueButton && (canvas.worldCamera == null)) canvas.worldCamera = Camera.main;
        }

        private Transform followTransform = null;

        /// <summary>
        /// The bubble follows its speaker each frame with a fixed offset.
        /// </summary>
        private void Update()
        {
            if (followTransform != null) transform.position = followTransform.position + offset;
        }

        public virtual void OnSpawned(PathologicalGames.SpawnPool pool)
        {
            // Pooled instances start scaled to zero so that ShowBark can grow them from nothing.
            mainPanelRect.localScale = Vector3.zero;
            this.pool = pool;
        }

        public virtual void OnDespawned()
        {
            mainPanelRect.localScale = Vector3.zero;
        }

        public void ShowBark(Subtitle subtitle, Barkable bark)
        {
            this.bark = bark;
            followTransform = bark.transform;
            SetUIElementsActive(false);
            var fullText = subtitle.formattedText.text;
            if (includeName)
            {
                if (nameText != null)
                {
                    // includeName is true on this branch, so the name field is always shown.
                    nameText.gameObject.SetActive(includeName);
                    nameText.text = subtitle.speakerInfo.Name;
                }
                else
                {
                    fullText = string.Format("{0}: {1}", subtitle.speakerInfo.Name, subtitle.formattedText.text);
                }
            }
            if (barkText != null)
            {
                barkText.text = FormattedText.Parse(fullText, DialogueManager.MasterDatabase.emphasisSettings).text;
            }
            SetUIElementsActive(true);
            // Stops any running grow or shrink tween before starting a new one, so a re-bark
            // cannot be despawned midway.
            LeanTween.cancel(gameObject);
            // Grows from the current scale, which keeps an interrupted bubble smooth.
            LeanTween.value(gameObject, UpdateAnim, mainPanelRect.localScale.x, 1, animationDuration).setEase(LeanTweenType.easeOutBack);
            CancelInvoke("Hide");
            // Automatic hiding is skipped when the bark waits for a sequence or for a button.
            if (!waitUntilSequenceEnds && !waitForContinueButton) Invoke("Hide", duration);
            doneTime = DialogueTime.time + duration;
        }

        private void SetUIElementsActive(bool value)
        {
            if ((nameText != null) && (nameText.gameObject != gameObject)) nameText.gameObject.SetActive(value);
            if ((barkText != null) && (barkText.gameObject != gameObject)) barkText.gameObject.SetActive(value);
            if ((canvas != null) && (canvas.gameObject != gameObject)) canvas.gameObject.SetActive(value);
            if (value && canvas != null) canvas.enabled = true;
        }

        /// <summary>
        /// Optionally call this on a Continue button to allow the player to skip ahead.
        /// This allows you to use a separate fast-forward button or to add a skippable
        /// animation to the continue.
        /// </summary>
        public void OnContinue()
        {
            Hide();
        }

        private void Hide()
        {
            LeanTween.cancel(gameObject);
            // The shrink is 0.2s shorter than the grow, so animationDuration has to stay above
            // 0.2.
            LeanTween.value(gameObject, UpdateAnim, mainPanelRect.localScale.x, 0, animationDuration - 0.2f).setOnComplete(DisableElements).setEase(LeanTweenType.easeInBack);
        }

        private void DisableElements()
        {
            SetUIElementsActive(false);
			followTransform = null;
            // Frees the speaker's slot before the instance goes back to the pool.
            bark.barkUI = null;
            if (pool != null) pool.Despawn(transform);
        }

        private void UpdateAnim(float value)
        {
            mainPanelRect.localScale = Vector3.one * value;
        }
    }
}
