/*
 * One-shot destruction hook: on its first call it sends the configured message, runs the Lua,
 * plays the sequence, adds one to each listed Dialogue System variable, and refreshes the mission
 * tracker.
 */
using dalreno;
using UnityEngine;
using PixelCrushers.DialogueSystem;

public class DestroyObserver : MonoBehaviour {

	public string lua;
	public string sequence;
	public string message;
	public string [] incrementVariable;
	private bool dead = false;

	public void DestroyMessage()
	{
		// The dead flag makes any later call do nothing.
		if (!dead)
		{
			dead = true;
			if (!string.IsNullOrEmpty(message))
				gameObject.SendMessage(message, SendMessageOptions.DontRequireReceiver);
			if (!string.IsNullOrEmpty(lua))
				Lua.Run(lua);
			if (!string.IsNullOrEmpty(sequence))
				DialogueManager.PlaySequence(sequence);
			if (incrementVariable.Length > 0)
			{
				foreach(string var in incrementVariable)
					DialogueLua.SetVariable(var, DialogueLua.GetVariable(var).AsInt + 1);
			}
			Singleton<UI>.Instance.missionTrackerUI.UpdateTracker();
		}
	}
}
