/*
 * Only the first DeadMessage call does anything: it optionally increments the GangstersKilled Lua
 * variable, sends a message to this object, plays a sequence, increments a named Lua variable,
 * then refreshes the mission tracker UI.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;

public class OnDieTrigger : MonoBehaviour {

	bool dead;//stops multiple from triggering

	public bool incrementGangsterCount = true;

	public string incrementVariable;
	public string message;
	public string sequence;
	
	void Start ()
	{
	}
	
	public void DeadMessage ()
	{
		if (dead == false) {
			dead = true;
			if (incrementGangsterCount) {
				// Reads the current value as an int and writes it back plus one, so 3 becomes 4.
				DialogueLua.SetVariable ("GangstersKilled", DialogueLua.GetVariable ("GangstersKilled").AsInt + 1);
			}
			if (string.IsNullOrEmpty (message) == false)
				gameObject.SendMessage (message, SendMessageOptions.DontRequireReceiver);
			if (string.IsNullOrEmpty (sequence) == false) {
				DialogueManager.PlaySequence (sequence);		
			}
			if (string.IsNullOrEmpty (incrementVariable) == false) {
				DialogueLua.SetVariable (incrementVariable, DialogueLua.GetVariable (incrementVariable).AsInt + 1);
			}
			// Runs even when nothing was incremented.
			UI.Instance.missionTrackerUI.UpdateTracker ();                        

		}
	}
}
