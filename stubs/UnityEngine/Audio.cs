// Stand-in for UnityEngine's audio: AudioSource (keeps its settings and play state; no sound) and
// UnityEngine.Audio's mixer group, mixer and snapshot (a snapshot transition is logged).
using System;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public partial class AudioSource : Behaviour
	{
		public float volume = 1f;
		public float pitch = 1f;
		public float maxDistance = 500f;
		public AudioRolloffMode rolloffMode;
		bool playing;
		/// <summary>Playing from Play until Stop, while the source is enabled on an active object.</summary>
		public bool isPlaying => playing && isActiveAndEnabled;
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		public AudioMixerSnapshot FindSnapshot(string name) => new AudioMixerSnapshot { name = name };
	}
	public class AudioMixerGroup : Object { public AudioMixer audioMixer = new AudioMixer(); }
	public class AudioMixerSnapshot : Object
	{
		public void TransitionTo(float timeToReach) { Debug.Log("AudioMixer snapshot " + name); }
	}
}
