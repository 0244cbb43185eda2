using UnityEngine;

/// <summary>
/// A black screen cover: Show fades it in, Hide fades it out. Its object stays active; only the
/// CanvasGroup's alpha changes.
/// </summary>
public class FadeTimeUI : MonoBehaviour
{
	// GameStateManager teleports the player 0.5 s after Show, so the fade must be black by then.
	const float fadeTime = 0.5f;

	CanvasGroup canvasGroup;
	float target;

	void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();
		target = canvasGroup.alpha;
	}

	public void Show()
	{
		target = 1;
	}

	public void Hide()
	{
		target = 0;
	}

	void Update()
	{
		// Unscaled, so fades run the same while time is slowed on death or stopped in the menu.
		canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, target, Time.unscaledDeltaTime / fadeTime);
	}
}
