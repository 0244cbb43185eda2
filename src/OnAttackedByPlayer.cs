/*
 * Disables the Usable component passed to AttackedByPlayer.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;

public class OnAttackedByPlayer : MonoBehaviour {
	
	public void AttackedByPlayer (Usable usable)
	{
		usable.enabled = false;
	}
}
