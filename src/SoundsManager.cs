using System.Collections.Generic;
using UnityEngine;
using DALTETEC.Core;

/// <summary>
/// Plays the game's audio sources honouring the player's switches: sounds only while SoundsActive,
/// music only while MusicActive. Switching one off stops what it started.
/// </summary>
public class SoundsManager : MonoBehaviour
{
	protected static SoundsManager instance = null;
	public static SoundsManager Instance { get { return instance; } }

	/// <summary>The clip the music source plays (set by the sound managers before PlayMusicSource).</summary>
	public AudioClip musicClip;

	protected bool soundsActive = true;
	protected bool musicActive = true;
	protected AudioSource musicSource = null;
	protected List<AudioSource> playedSources = new List<AudioSource>();

	public bool SoundsActive
	{
		get { return soundsActive; }
		set
		{
			soundsActive = value;
			if (!soundsActive)
			{
				foreach (AudioSource source in playedSources)
				{
					if (source != null)
						source.Stop();
				}
				playedSources.Clear();
			}
		}
	}

	/// <summary>Switching music off stops the music source; switching it back on plays it again.</summary>
	public bool MusicActive
	{
		get { return musicActive; }
		set
		{
			bool wasActive = musicActive;
			musicActive = value;
			if (musicSource == null)
				return;
			if (!musicActive)
				musicSource.Stop();
			else if (!wasActive)
				musicSource.Play();
		}
	}

	public void PlaySource(AudioSource source)
	{
		if (!soundsActive || source == null)
			return;
		playedSources.RemoveAll(delegate(AudioSource s) { return s == null || !s.isPlaying; });
		source.Play();
		playedSources.Add(source);
	}

	public void PlayMusicSource(AudioSource source)
	{
		musicSource = source;
		if (musicActive && source != null)
			source.Play();
	}

	void StopMusicSource()
	{
		if (musicSource != null)
			musicSource.Stop();
	}

	void Awake()
	{
		Asserts.Assert(null == instance);
		instance = this;
	}

	void OnDestroy()
	{
		Asserts.Assert(this == instance);
		instance = null;
	}
}
