/*
 * Fades a full-screen overlay around an intro and hides the HUD while active. Show fades the
 * overlay in, FadeIn clears it and starts IntroData's camera move, and Hide fades it back before
 * DisableUI.
 */
using UnityEngine;
using UnityEngine.UI;
using dalreno;

public class IntroUI : MonoBehaviour {
	public Text title;
	public CanvasGroup cg;
	IntroData intro;
	void OnEnable () {
		SendMessage("TryStartActions", transform, SendMessageOptions.DontRequireReceiver);
		UI.Instance.hudUI.Show(false);

	}
	void OnDisable () {
		UI.Instance.hudUI.Show(true);
	}
	public void Show (IntroData intro) {
		this.intro = intro;
		title.text = intro.title;
		gameObject.SetActive(true);
		// Alpha goes 0 to 1 over 0.5 seconds; the title appears only once the overlay is opaque.
		LeanTween.value(gameObject, 0f,1f,0.5f).setOnUpdate(SetAlphaScreen).setOnComplete(FadeIn);
	}
	void FadeIn () {
		title.enabled = true;
		LeanTween.value(gameObject, 1f,0f,1f).setOnUpdate(SetAlphaScreen);
		intro.SetCamera();
	}
	public void Hide (){
		LeanTween.value(gameObject, 0f,1f,1f).setOnUpdate(SetAlphaScreen).setOnComplete(DisableUI);

	}

	void DisableUI () {
		title.enabled = false;
		// End actions and mission skipping run before deactivation, which triggers OnDisable and
		// restores the HUD.
		SendMessage("TryEndActions", transform, SendMessageOptions.DontRequireReceiver);
		intro.FinishMission ();
		gameObject.SetActive(false);
	}

	void SetAlphaScreen (float value) {
		cg.alpha = value;
	}
}
