using UnityEngine;

namespace PixelCrushers.DialogueSystem.SequencerCommands {

	/// <summary>
	/// The sequencer LoadLevel() command uses this class.
	/// </summary>
	public class SequencerCommandLoadLevel : SequencerCommand {

		#region Unity Methods
		
		public void Start() {
			string levelName = GetParameter(0);
			// An empty name only logs a warning. Stop runs on every path.
			if (string.IsNullOrEmpty(levelName)) {
				if (DialogueDebug.LogWarnings) Debug.LogWarning(string.Format("{0}: Sequencer: LoadLevel() level name is an empty string", DialogueDebug.Prefix));
			} else {
				if (DialogueDebug.LogInfo) Debug.Log(string.Format("{0}: Sequencer: LoadLevel({1})", DialogueDebug.Prefix, levelName));
				// A LevelManager in the scene is used in preference to loading directly.
				var sceneManager = Object.FindObjectOfType<PixelCrushers.DialogueSystem.LevelManager>();
				if (sceneManager != null) {
					// If level manager is available, use it:
					sceneManager.LoadLevel(levelName);
				}
				else {
					// Otherwise try to do it ourselves:
					PixelCrushers.DialogueSystem.PersistentDataManager.Record();
					// State is recorded before the unload, and Apply runs once the new level has
					// loaded (the load completes at the end of the frame).
					PixelCrushers.DialogueSystem.PersistentDataManager.LevelWillBeUnloaded();
					Application.LoadLevel(levelName);
					UnityEngine.SceneManagement.SceneManager.sceneLoaded += ApplyOnLevelLoaded;
				}
			}
			Stop();
		}

		static void ApplyOnLevelLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode) {
			UnityEngine.SceneManagement.SceneManager.sceneLoaded -= ApplyOnLevelLoaded;
			PixelCrushers.DialogueSystem.PersistentDataManager.Apply();
		}
		
		#endregion

	}

}
