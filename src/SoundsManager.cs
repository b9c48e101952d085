using System.Collections.Generic;
using UnityEngine;
using DALTETEC.Core;

/// <summary>
/// Plays the game's audio sources honouring the player's switches: while SoundsActive is off the sources
/// it plays are silent (muted, so a looping engine sound is heard again when it is switched back on); while
/// MusicActive is off the music is silent.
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
			playedSources.RemoveAll(delegate(AudioSource s) { return s == null || !s.isPlaying; });
			foreach (AudioSource source in playedSources)
				source.mute = !soundsActive;
		}
	}

	public bool MusicActive
	{
		get { return musicActive; }
		set
		{
			musicActive = value;
			if (musicSource != null)
				musicSource.mute = !musicActive;
		}
	}

	public void PlaySource(AudioSource source)
	{
		if (source == null)
			return;
		playedSources.RemoveAll(delegate(AudioSource s) { return s == null || !s.isPlaying; });
		source.mute = !soundsActive;
		source.Play();
		playedSources.Add(source);
	}

	public void PlayMusicSource(AudioSource source)
	{
		musicSource = source;
		if (source != null)
		{
			source.mute = !musicActive;
			source.Play();
		}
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
