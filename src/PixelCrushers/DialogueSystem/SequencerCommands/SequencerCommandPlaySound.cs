using UnityEngine;
using DarkTonic.MasterAudio;

namespace PixelCrushers.DialogueSystem.SequencerCommands
{
	/// <summary>
	/// Sequencer command to play a sound. 
	/// 
	/// Syntax: PlaySound(name[, transform])
	///
	/// Parameters:
	///   0: Sound name in Master Audio prefab
	///   1: (optional) Transform to play sound at, or scene object name.
	/// 
	/// Example usage:
	/// 
	///   PlaySound(EnemyHitCritical,Enemy) // Plays sound from enemy's transform.
	/// 
	///   PlaySound(EnemyHitCritical,subject) // Plays sound from subject's transform.
	/// 
	/// </summary>
	public class SequencerCommandPlaySound : SequencerCommand
	{
		public void Start()
		{
			string soundName = GetParameter(0);
			Transform transform = null;
			// With one parameter, the last parameter is the sound name itself, so that name is
			// also looked up as a subject.
			string target = (Parameters.Length > 0) ? GetParameter(Parameters.Length - 1) : string.Empty;
			if (!string.IsNullOrEmpty(target))
			{
				transform = GetSubject(Parameters.Length - 1);
				// A target that cannot be resolved falls back to the conversation speaker.
				if (transform == null) transform = Sequencer.Speaker;
			}
			if (transform != null)
			{
				MasterAudio.PlaySound3DAtTransformAndForget(soundName, transform);
			}
			else
			{
				MasterAudio.PlaySound3DAndForget(soundName);
			}
			// Stop ends the command at once; the sound plays on and is not awaited.
			Stop();
		}
	}
}
