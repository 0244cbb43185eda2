using UnityEngine;
using UnityEngine.UI;

namespace PixelCrushers.DialogueSystem {
	/// <summary>
	/// Unity UI-based dialogue UI for displaying subtitles inside 3D speech bubbles that don't face the camera.
	/// See Bark Lookat.prefab for usage.
	/// </summary>
	[AddComponentMenu("Dialogue System/UI/Unity UI/Dialogue/Bark Subtitle Dialogue UI")]
	public class UnityUIBarkSubtitleDialogueUI : UnityUIDialogueUI {

		public override void ShowSubtitle(Subtitle subtitle) {
			// The bubble is looked up among the speaker's children. If there is none, the line is
			// only logged. Responses are hidden in both cases.
			UnityUIBarkUI barkUI = subtitle.speakerInfo.transform.GetComponentInChildren<UnityUIBarkUI>();
			if (barkUI == null) {
				Debug.Log("Null bark UI: " + subtitle.formattedText.text);
			} else {
				barkUI.Bark(subtitle);
			}
			HideResponses();
		}

	}	
}
