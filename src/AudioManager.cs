using UnityEngine;
using DarkTonic.MasterAudio;
using dalreno;

/// <summary>
/// Picks the music through MasterAudio's playlists and mutes sound and music for the options.
/// Game music is the "BGM" playlist, or the current mission's missionMusic clip in it; "temp"
/// music (conversations, deals, the menu, intro clips) plays until ResumeGameMusic.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
	const string gamePlaylist = "BGM";
	const string menuPlaylist = "Menu";

	// "playlist/clip" of the music now playing, so resuming what already plays does not restart it.
	string playing;

	void Start()
	{
		// Saved options are applied once here; GameSettings applies them again when toggled.
		Setting sound = Singleton<GameSettings>.Instance.GetSetting(Setting.Type.Sound);
		Setting music = Singleton<GameSettings>.Instance.GetSetting(Setting.Type.Music);
		if (sound != null && sound.Value == 0)
		{
			MuteSFX(true);
		}
		if (music != null && music.Value == 0)
		{
			MuteMusic(true);
		}
	}

	/// <summary>
	/// Starts the game music again even if it is already playing.
	/// </summary>
	public void PlayBGM()
	{
		playing = null;
		ResumeGameMusic();
	}

	public void PlayMenu()
	{
		Play(menuPlaylist, null);
	}

	public void PlayTemp(string playlist, string clip)
	{
		Play(playlist, clip);
	}

	public void ResumeGameMusic()
	{
		Mission mission = Singleton<MissionManager>.Instance.currentMission;
		if (mission != null && !string.IsNullOrEmpty(mission.missionMusic))
		{
			Play(gamePlaylist, mission.missionMusic);
		}
		else
		{
			Play(gamePlaylist, null);
		}
	}

	/// <summary>
	/// A sound over the music, for a finished or failed mission or job and for death.
	/// </summary>
	public void PlayMissionOver(bool success)
	{
		MasterAudio.PlaySoundAndForget(success ? "missionSuccess" : "missionFail");
	}

	public void MuteSFX(bool mute)
	{
		// The mixer snapshot is the one UI.ShowMainMenu and UI.ResumeGame switch; ResumeGame
		// leaves it muted while the Sound option is off.
		Manager.Instance.sfx.audioMixer.FindSnapshot(mute ? "Mute" : "UnMute").TransitionTo(0);
		if (mute)
		{
			MasterAudio.MuteBus("SFX");
		}
		else
		{
			MasterAudio.UnmuteBus("SFX");
		}
	}

	public void MuteMusic(bool mute)
	{
		if (mute)
		{
			MasterAudio.MutePlaylist();
		}
		else
		{
			MasterAudio.UnmutePlaylist();
		}
	}

	/// <summary>
	/// A null clip plays the playlist from its first clip.
	/// </summary>
	void Play(string playlist, string clip)
	{
		string key = playlist + "/" + clip;
		if (key == playing)
		{
			return;
		}
		playing = key;

		if (string.IsNullOrEmpty(clip))
		{
			MasterAudio.ChangePlaylistByName(playlist);
		}
		else
		{
			MasterAudio.ChangePlaylistByName(playlist, false);
			MasterAudio.TriggerPlaylistClip(clip);
		}
	}
}
