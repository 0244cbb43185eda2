// Stand-in for Master Audio (DarkTonic.MasterAudio: MasterAudio, PlaySoundResult, SoundGroupVariation,
// PlaylistController). Nothing is heard: each sound is logged ("MasterAudio: play gunshot") and kept
// in MasterAudio.Played; the playlist, its clip, volume and mute, and the muted and paused buses are
// kept for tests. A playing variation counts as playing for VariationLength seconds or until stopped.
// Cleared on Engine.ResetHooks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public static class MasterAudio
	{
		public const float VariationLength = 1f;
		public static readonly List<string> Played = new List<string>();
		public static readonly HashSet<string> MutedBuses = new HashSet<string>();
		public static readonly HashSet<string> PausedBuses = new HashSet<string>();
		public static string CurrentPlaylist, CurrentClip;
		public static bool PlaylistMuted;
		internal static PlaylistController controller = new PlaylistController();

		static MasterAudio()
		{
			Engine.ResetHooks += () =>
			{
				Played.Clear();
				MutedBuses.Clear();
				PausedBuses.Clear();
				CurrentPlaylist = CurrentClip = null;
				PlaylistMuted = false;
				controller = new PlaylistController();
			};
		}

		public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f)
		{
			// Volume and pitch are ignored in every PlaySound variant and nothing is heard; Master
			// Audio applies both to the played variation.
			return Play(sType, delaySoundTime);
		}

		public static bool PlaySoundAndForget(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f)
		{
			Play(sType, delaySoundTime);
			return true;
		}

		public static bool PlaySound3DAndForget(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f)
		{
			Play(sType, delaySoundTime);
			return true;
		}

		public static PlaySoundResult PlaySound3DAtTransform(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f)
		{
			return Play(sType, delaySoundTime);
		}

		public static bool PlaySound3DAtTransformAndForget(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f)
		{
			Play(sType, delaySoundTime);
			return true;
		}

		public static PlaySoundResult PlaySound3DFollowTransform(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f)
		{
			return Play(sType, delaySoundTime);
		}

		public static bool PlaySound3DFollowTransformAndForget(string sType, Transform sourceTrans, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f)
		{
			Play(sType, delaySoundTime);
			return true;
		}

		public static bool PlaySound3DAtVector3AndForget(string sType, Vector3 sourcePosition, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f)
		{
			Play(sType, delaySoundTime);
			return true;
		}

		static PlaySoundResult Play(string sType, float delay)
		{
			Played.Add(sType);
			Debug.Log("MasterAudio: play " + sType);
			return new PlaySoundResult { SoundPlayed = true, ActingVariation = new SoundGroupVariation(Time.time + delay + VariationLength) };
		}

		public static void MuteBus(string busName) { MutedBuses.Add(busName); }
		public static void UnmuteBus(string busName) { MutedBuses.Remove(busName); }
		public static void PauseBus(string busName) { PausedBuses.Add(busName); }
		public static void UnpauseBus(string busName) { PausedBuses.Remove(busName); }
		public static void MutePlaylist() { PlaylistMuted = true; }
		public static void UnmutePlaylist() { PlaylistMuted = false; }

		/// <summary>Switches playlist; it plays from its first clip unless playFirstClip is false.</summary>
		public static void ChangePlaylistByName(string playlistName, bool playFirstClip = true)
		{
			// playFirstClip is ignored: the clip is cleared either way and nothing starts, whereas
			// Master Audio plays the first clip when it is true.
			CurrentPlaylist = playlistName;
			CurrentClip = null;
			Debug.Log("MasterAudio: playlist " + playlistName);
		}

		public static void TriggerPlaylistClip(string clipName)
		{
			CurrentClip = clipName;
			Debug.Log("MasterAudio: playlist clip " + clipName);
		}

		/// <summary>Sets the playlist volume at once.</summary>
		public static void FadePlaylistToVolume(float targetVolume, float fadeTime)
		{
			// fadeTime is ignored here, while Master Audio fades over it.
			controller.PlaylistVolume = targetVolume;
		}
	}

	public class PlaySoundResult
	{
		public bool SoundPlayed;
		public SoundGroupVariation ActingVariation;
	}

	public class SoundGroupVariation
	{
		float endsAt;

		internal SoundGroupVariation(float endsAt) { this.endsAt = endsAt; }

		public bool IsPlaying => Time.time < endsAt;

		public void Stop(bool stopEndDetection = false)
		{
			endsAt = 0f;
		}
	}

	/// <summary>The one playlist player.</summary>
	public class PlaylistController
	{
		public float PlaylistVolume = 1f;

		public static PlaylistController InstanceByName(string playlistControllerName, bool errorIfNotFound = true)
		{
			// The name is ignored and the single controller is always returned, never null; Master
			// Audio looks the controller up by that name.
			return MasterAudio.controller;
		}
	}
}
