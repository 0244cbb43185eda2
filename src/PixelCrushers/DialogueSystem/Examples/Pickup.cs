using UnityEngine;
using PixelCrushers.DialogueSystem;

namespace PixelCrushers.DialogueSystem.Examples {

	/// <summary>
	/// This script is attached to the sphere gameObjects to show that you can
	/// message back to the dialogue system.
	/// </summary>
	public class Pickup : MonoBehaviour {
		
		public string message;
		
		/// <summary>
		/// Any collider fires this. The message is sent before the object is destroyed.
		/// </summary>
		public void OnTriggerEnter(Collider other) {
			DialogueManager.ShowAlert("Got " + name);
			Sequencer.Message(message);
			Destroy(gameObject);
		}

	}

}
