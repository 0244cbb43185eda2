using UnityEngine;
using PixelCrushers.DialogueSystem;

/// <summary>
/// On the Dialogue Manager's object: receives "HideDealUI", which DealUI broadcasts there when the
/// deal is made or dropped. The deal line of "Game/Deal" shows the panel and waits with
/// WaitForMessage(HideDealUI); the conversation then goes on to the lines that test DealSuccess.
/// </summary>
public class DealUIHider : MonoBehaviour
{
	void HideDealUI()
	{
		// The panel is active here, since its own buttons sent the message.
		DealUI dealUI = FindObjectOfType<DealUI>();
		if (dealUI != null)
		{
			dealUI.gameObject.SetActive(false);
		}
		Sequencer.Message("HideDealUI");
	}
}
