using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// Sound effects and background music by clip name, from Resources/Sounds. Music obeys EnableBGM
/// and effects obey EnableSFX; both switches start from the saved settings.
/// </summary>
public static class BMSoundHelper
{
	#region Variables (static)

	const string SOUND_PATH = "Sounds/";

	/// <summary>
	/// Length of a fade-in asked of PlayBGM.
	/// </summary>
	const float FADE_TIME = 0.5f;

	static GameObject speaker;
	static AudioSource bgmSource;
	static Dictionary<string, AudioSource> sfxSources = new Dictionary<string, AudioSource>();

	/// <summary>
	/// The music that should be playing, kept while music is switched off so it comes back when
	/// switched on; null once StopBGM ran.
	/// </summary>
	static string bgmName;
	static bool bgmLoop;

	static bool enableBGM;
	static bool enableSFX;
	#endregion


	#region Properties

	public static bool EnableBGM
	{
		get
		{
			Prepare();
			return enableBGM;
		}
		set
		{
			Prepare();
			enableBGM = value;

			if (!enableBGM)
			{
				StopMusic(0f);
			}
			else if (bgmName != null && !bgmSource.isPlaying)
			{
				StartMusic(0f);
			}
		}
	}

	public static bool EnableSFX
	{
		get
		{
			Prepare();
			return enableSFX;
		}
		set
		{
			Prepare();
			enableSFX = value;

			if (!enableSFX)
			{
				foreach (AudioSource source in sfxSources.Values)
				{
					source.Stop();
				}
			}
		}
	}
	#endregion


	#region Methods

	/// <summary>
	/// Plays a sound effect once (or looping) at the given volume.
	/// </summary>
	public static void Play(string name, bool loop = false, float volume = 1f)
	{
		Prepare();
		if (!enableSFX)
			return;

		AudioClip clip = Resources.Load<AudioClip>(SOUND_PATH + name);
		if (clip == null)
			return;

		AudioSource source;
		if (!sfxSources.TryGetValue(name, out source))
		{
			source = speaker.AddComponent<AudioSource>();
			sfxSources[name] = source;
		}
		source.clip = clip;
		source.loop = loop;
		source.volume = volume;
		source.Play();
	}

	/// <summary>
	/// Starts the music after delay seconds, fading it in if asked.
	/// </summary>
	public static void PlayBGM(string name, float delay = 0f, bool loop = true, bool fadeIn = false)
	{
		Prepare();
		bgmName = name;
		bgmLoop = loop;

		if (delay > 0f)
			TaskManager.DoSecondsAfter(() => StartMusic(fadeIn ? FADE_TIME : 0f), delay);
		else
			StartMusic(fadeIn ? FADE_TIME : 0f);
	}

	/// <summary>
	/// Stops the music after delay seconds, fading it out over fadeTime if asked.
	/// </summary>
	public static void StopBGM(float delay = 0f, bool fadeOut = false, float fadeTime = 0f)
	{
		Prepare();
		bgmName = null;

		if (delay > 0f)
			TaskManager.DoSecondsAfter(() => StopMusic(fadeOut ? fadeTime : 0f), delay);
		else
			StopMusic(fadeOut ? fadeTime : 0f);
	}

	/// <summary>
	/// Music counts as playing from PlayBGM to StopBGM while music is on; an effect while its
	/// clip plays.
	/// </summary>
	public static bool IsPlaying(string name)
	{
		Prepare();
		if (name == bgmName)
			return enableBGM;

		AudioSource source;
		return sfxSources.TryGetValue(name, out source) && source.isPlaying;
	}

	static void StartMusic(float fadeTime)
	{
		// Stopped or switched off while the start was waiting.
		if (bgmName == null || !enableBGM)
			return;

		// A fade-out still running ends before the new music starts.
		HOTween.Complete(bgmSource);

		AudioClip clip = Resources.Load<AudioClip>(SOUND_PATH + bgmName);
		if (clip == null)
		{
			bgmSource.Stop();
			return;
		}

		bgmSource.clip = clip;
		bgmSource.loop = bgmLoop;
		bgmSource.volume = fadeTime > 0f ? 0f : 1f;
		bgmSource.Play();

		if (fadeTime > 0f)
			HOTween.To(bgmSource, fadeTime, new TweenParms().Prop("volume", 1f));
	}

	static void StopMusic(float fadeTime)
	{
		if (fadeTime > 0f && bgmSource.isPlaying)
			HOTween.To(bgmSource, fadeTime, new TweenParms().Prop("volume", 0f).OnComplete(OnFadedOut));
		else
			bgmSource.Stop();
	}

	static void OnFadedOut()
	{
		// Music started again during the fade keeps playing.
		if (bgmName == null || !enableBGM)
			bgmSource.Stop();
	}

	/// <summary>
	/// Makes the hidden object the sounds play on, and reads the switches from the saved
	/// settings.
	/// </summary>
	static void Prepare()
	{
		if (speaker != null)
			return;

		speaker = new GameObject("BMSoundHelper");
		Object.DontDestroyOnLoad(speaker);
		bgmSource = speaker.AddComponent<AudioSource>();
		sfxSources.Clear();

		Data.Setting setting = DataContainer<Data.Root>.Data.gameData.record.setting;
		enableBGM = setting.isMusicOn;
		enableSFX = setting.isSoundOn;
	}
	#endregion
}
