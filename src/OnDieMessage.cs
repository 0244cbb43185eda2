/*
 * Only the first DeadMessage call does anything: it sends an optional message to a target object
 * and plays an optional Dialogue System sequence.
 */
using UnityEngine;
using PixelCrushers.DialogueSystem;

public class OnDieMessage : MonoBehaviour {

	bool dead;//stops multiple from triggering

	public GameObject target;
	public string message;
	public string sequence;
	
	void Start ()
	{
	}
	
	public void DeadMessage ()
	{
		if (dead == false) {
			print ("playing sequence");
			dead = true;
			// An unassigned target falls back to this object.
			if (target == null) {
				target = gameObject;
			}
			if (string.IsNullOrEmpty (message) == false)
				target.SendMessage (message, SendMessageOptions.DontRequireReceiver);
			if (string.IsNullOrEmpty (sequence) == false) {
				DialogueManager.PlaySequence (sequence);		
			}
		}
	}
}
