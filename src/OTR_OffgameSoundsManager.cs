/*
 * Plays menu, credits and reward sounds outside gameplay through AudioSources that Awake adds to
 * this object: looping music, single sources for clicks, jingles and two cutscene sounds, and a
 * pool of seven for rewards. Each play call sets a clip on one source and hands it to
 * SoundsManager.Instance instead of calling Play. The music choice depends on the OTR_Interface
 * found by tag in Start, so music calls must follow Start.
 */
using UnityEngine;

public class OTR_OffgameSoundsManager : MonoBehaviour
{
	public AudioClip click;
	public AudioClip music;
	public AudioClip interfaceMusic;
	public AudioClip creditMusic;
	public AudioClip endGame;
	public AudioClip impact;
	public AudioClip cutSceneTraffic;
	public AudioClip rewardAnim;
	public AudioClip rewardCounter;
	public AudioClip rewardCounterEnd;
	public AudioClip rewardCounterTotalScoreEnd;
	
	protected AudioSource musicSource;
	protected AudioSource logSource;
	protected AudioSource jingleSource;
	protected AudioSource bgSource;
	protected AudioSource animSource;
	
	protected OTR_Interface interfaces;
	
	protected AudioSource[] rewardSoundSources;
	protected int rewardSoundNumber = 7;
	
	public enum RewardSounds
	{
		RewardAnim,
		RewardCounter,
		RewardCounterEnd,
		RewardCounterTotalScoreEnd
	};
	
	void Awake()
	{          
		musicSource= gameObject.AddComponent<AudioSource>();
		musicSource.volume= 0.7f;
		musicSource.playOnAwake= false;
		musicSource.loop= true;
		
		logSource= gameObject.AddComponent<AudioSource>();
		logSource.playOnAwake= false;
		logSource.volume= 1f;
		
		jingleSource= gameObject.AddComponent<AudioSource>();
		jingleSource.playOnAwake= false;
		jingleSource.volume= 0.5f;
		
		bgSource= gameObject.AddComponent<AudioSource>();
		bgSource.volume= 0.5f;
		bgSource.playOnAwake= false;
		bgSource.loop= false;
		
		animSource= gameObject.AddComponent<AudioSource>();
		animSource.volume= 0.5f;
		animSource.playOnAwake= false;
		animSource.loop= false;
		
		rewardSoundSources = new AudioSource[rewardSoundNumber];
		for (int i=0 ; i<rewardSoundSources.Length; i++)
		{
			rewardSoundSources[i]= gameObject.AddComponent<AudioSource>();
			rewardSoundSources[i].playOnAwake= false;
			rewardSoundSources[i].volume = 1f;
			rewardSoundSources[i].loop = false;
		}                
	}
	
	void Start()
	{
		// Found by tag once; PlayMusic reads its State on each call, so the scene must hold an
		// object tagged Interface with an OTR_Interface.
		interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<OTR_Interface>();
	}
	
	public void SetMusicVolume(float vol)
	{
		musicSource.volume = vol;	
	}
	
	private void PlayCreditMusic()
	{
		musicSource.clip = creditMusic;
        // Unlike PlayMusic, the credit track is handed over at volume zero; SetMusicVolume is the
        // shown way to raise it.
        musicSource.volume = 0;
		SoundsManager.Instance.PlayMusicSource(musicSource);
	}
	
	private void PlayMusic()
	{
		Debug.Log("play music" + musicSource.isPlaying + "clip" + musicSource.clip + "int" + interfaceMusic);
		
		// Example: on the start page with interfaceMusic already playing, this test fails, the
		// IngamePage test below fails too, and the method returns without restarting the track;
		// switching from game music to the reward page passes both tests here and swaps the clip.
		if (musicSource.clip != interfaceMusic || !musicSource.isPlaying)
		{
			if (interfaces.State == OTR_Interface.StartPage || interfaces.State == OTR_Interface.RewardPage || interfaces.State == OTR_Interface.NegRewardPage)
			{
				musicSource.clip = interfaceMusic;
                SoundsManager.Instance.musicClip = interfaceMusic;
				musicSource.volume = 0.9f;
                SoundsManager.Instance.PlayMusicSource(musicSource);
                return;
			}
		}
		
		if (interfaces.State == OTR_Interface.IngamePage)
		{
            musicSource.volume = 0.9f;
            musicSource.clip = music;
            SoundsManager.Instance.musicClip = music;
            // Game music is rewound to the start each time, so calling this during play restarts
            // it.
            musicSource.time = 0;
		}else
			return;
		
        SoundsManager.Instance.PlayMusicSource(musicSource);
	}
	
	private void PlayClick()
	{
		logSource.clip = click;
		SoundsManager.Instance.PlaySource(logSource);
	}
	
	private void PlayAnimBg()
	{
		bgSource.clip = cutSceneTraffic;
		SoundsManager.Instance.PlaySource(bgSource);
	}
	
	private void PlayAnimSound()
	{
		animSource.clip = impact;
		SoundsManager.Instance.PlaySource(animSource);
	}
	
	private void SkipBrief()
	{
		// Stops the two cutscene sources started by PlayAnimBg and PlayAnimSound.
		bgSource.Stop();
		animSource.Stop();
	}
	
	private void PlayEndGame()
	{
		jingleSource.clip = endGame;
		SoundsManager.Instance.PlaySource(jingleSource);
	}
	
	private void StopMusic()
	{
		musicSource.Stop();
	}
	
	/// <summary>
	/// Returns the first source that is not playing, scanning in array order, or null when every
	/// source is busy or the array is empty.
	/// </summary>
	public AudioSource FreeAudioSource(AudioSource[] sources)
	{
		for (int i= 0; i<sources.Length; i++)
		{
			if (!sources[i].isPlaying)
				return sources[i];
		}
		return null;
	}
	
	private void PlayRewardSound(RewardSounds soundType)
	{
		// A null source means all seven are busy, and the sound is skipped rather than queued.
		AudioSource source= FreeAudioSource(rewardSoundSources);
		
		if (source!= null)
		{
			switch(soundType)
			{
			case RewardSounds.RewardAnim: source.clip = rewardAnim; break;
			case RewardSounds.RewardCounter: source.clip = rewardCounter; break;
			case RewardSounds.RewardCounterEnd: source.clip = rewardCounterEnd; break;
			case RewardSounds.RewardCounterTotalScoreEnd: source.clip = rewardCounterTotalScoreEnd; break;
			}
			
			SoundsManager.Instance.PlaySource(source);        
		}        
	}
}
