/*
 * Sequencer command that sets the dialogue response timeout from its first parameter and then
 * stops at once. It only writes the value when display and input settings both exist.
 */
using UnityEngine;

namespace PixelCrushers.DialogueSystem.SequencerCommands {

	/// <summary>
	/// The sequencer SetTimeout() command uses this class.
	/// </summary>
	public class SequencerCommandSetTimeout : SequencerCommand {

		#region Unity Methods
		
		public void Start() {
			// A missing or unparsable parameter falls back to 0.
			float timeout = GetParameterAsFloat(0, 0);
			if (DialogueDebug.LogInfo) Debug.Log(string.Format("{0}: Sequencer: SetTimeout({1})", DialogueDebug.Prefix, timeout));
			if (DialogueManager.DisplaySettings != null && DialogueManager.DisplaySettings.inputSettings != null) {
				DialogueManager.DisplaySettings.inputSettings.responseTimeout = timeout;
			}
			Stop();
		}
		
		#endregion

	}

}
