/*
 * Plays in-game sounds from AudioSources that Awake adds to this object: looping music, background
 * and ambient sources, one jingle source and a pool of seven for short game sounds. Event methods
 * set a clip on the first idle pooled source and pass it to SoundsManager.Instance, and the sound
 * is dropped when all seven are busy. Private methods can be reached by message name, as
 * OTR_SpecialWeaponTrigger does with PlayGeneralGameSound. Jingles first silence the scene's
 * AudioSources except a final trap's one, and OnReset clears the intro fade flag, restores music
 * volume and stops the ambience.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class OTR_SoundsManager : MonoBehaviour
{
	public enum GeneralGameSounds
	{
		HurryUp,
		LifeReload,
		Weapon,
		WeaponReady,
		WeaponReload,
		BonusMoney,
		BonusTime,
		BonusEnergy,
		TrapActivation,
		Ready,
		Go,
		EnergyLow
	};
	
	public AudioClip hurryUp;
	public AudioClip posJingle;
	public AudioClip negJingle;
	public AudioClip lifeReload;
	public AudioClip weapon;
	public AudioClip weaponReady;
	public AudioClip weaponReload;
	public AudioClip bonusMoney;
	public AudioClip bonusTime;
	public AudioClip bonusEnergy;
	public AudioClip trapActivation;
	public AudioClip ready;
	public  AudioClip go;
	public AudioClip energyLow;
		
	public List<AudioClip> explosions;
	
	protected AudioSource musicSource;
	protected AudioSource ambientSource;
	protected AudioSource bgSource;
	protected AudioSource jingleSource;
	protected AudioSource[] gameSoundsSources;
	
	protected float fadeSource;
	protected float fadeTarget;
	protected float bgStartPitch;
	protected float fadeStartTime = -1;
	
	protected bool ingameSoundsEnabled;
	protected bool firstTime = true;
	
	protected OTR_Interface fkInterface;
	protected OTR_GameManager gameManager;
	
	protected int gameSourcesNumber = 7;
	
	protected bool fadeIntro;
	
	/// <summary>
	/// First source not playing, in array order; null when all are busy or the array is empty.
	/// </summary>
	public AudioSource FreeAudioSource(AudioSource[] sources)
	{
		for (int i = 0 ; i < sources.Length ; i++)
		{
			if (!sources[i].isPlaying) return sources[i];
		}
		return null;
	}
	
	private void PlayPosJingle()
	{
		// Runs before the clip is set, since the scan also stops this manager's own sources,
		// jingleSource included.
		StopSourcesForJingle();
		
		jingleSource.clip = posJingle;
		SoundsManager.Instance.PlaySource(jingleSource);
	}
	
	private void PlayNegJingle()
	{
		StopSourcesForJingle();
		
		jingleSource.clip = negJingle;
		SoundsManager.Instance.PlaySource(jingleSource);
	}	
	
	private void StopSourcesForJingle()
	{
		// Covers every AudioSource in the scene, this manager's music and ambient sources among
		// them.
		AudioSource [] sources = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
		
		foreach(AudioSource source in sources)
		{
			bool toStop = true;
			
			// Kept playing only when the source's object is named trap_go and carries a
			// TrapBehaviour of type Final; sources on trap_go with any other trap type are stopped
			// like the rest.
			if (source.name.Equals("trap_go") && source.gameObject.GetComponent<TrapBehaviour>() != null && source.gameObject.GetComponent<TrapBehaviour>().trapType == TrapBehaviour.TrapType.Final)
			{
				toStop = false;
			}
			
			if (toStop)
				source.Stop();
		}
	}
	
	private void PlayGameSound(AudioClip gameClip)
	{
		AudioSource source= FreeAudioSource(gameSoundsSources);
		
		if (source!= null)
		{
			source.clip = gameClip; 
			SoundsManager.Instance.PlaySource(source);
		}
	}
	
	/// <summary>
	/// Maps each of the twelve enum values to its clip; posJingle and negJingle have no value here
	/// and play only through the jingle methods.
	/// </summary>
	private void PlayGeneralGameSound(GeneralGameSounds soundType)
	{
		AudioSource source= FreeAudioSource(gameSoundsSources);
		
		if (source!= null)
		{
			switch(soundType)
			{
			case GeneralGameSounds.HurryUp: source.clip = hurryUp; break;
			case GeneralGameSounds.LifeReload: source.clip = lifeReload; break;
			case GeneralGameSounds.Weapon: source.clip = weapon; break;
			case GeneralGameSounds.WeaponReady: source.clip = weaponReady; break;
			case GeneralGameSounds.WeaponReload: source.clip = weaponReload; break;
			case GeneralGameSounds.BonusMoney: source.clip = bonusMoney; break;
			case GeneralGameSounds.BonusTime: source.clip = bonusTime; break;
			case GeneralGameSounds.BonusEnergy: source.clip = bonusEnergy; break;
			case GeneralGameSounds.TrapActivation: source.clip = trapActivation;break;
			case GeneralGameSounds.Ready: source.clip = ready; break;
			case GeneralGameSounds.Go: source.clip = go; break;
			case GeneralGameSounds.EnergyLow: source.clip = energyLow; break;
			}
			
			SoundsManager.Instance.PlaySource(source);        
		}        
	}
	
	private void OnInitSession()
	{
		// The ambient loop runs until StopAmbientSounds, OnReset or a jingle's scene-wide stop
		// ends it.
		SoundsManager.Instance.PlaySource(ambientSource);
	}
	
	private void StopAllSources()
	{
		bgSource.Stop();
	}
	
	private void StopAmbientSounds()
	{
		ambientSource.Stop();
	}
	
	private void PlayBgSound()
	{
	}
	
	public void OnBonusScore()
	{
		PlayGameSound(bonusMoney);
	}
	
	public void OnBonusEnergy()
	{
		PlayGameSound(bonusEnergy);
	}
	
	public void OnBonusSpecialWeapon()
	{
		// Uses the weaponReload clip, the same one OTR_SpecialWeaponTrigger requests when a weapon
		// bonus is grabbed.
		PlayGameSound(weaponReload);
	}	
	
	public void OnTrapActivation()
	{
		PlayGameSound(trapActivation);
	}
	
	public AudioClip GetRandomExplosion()
	{
		if (explosions.Count == 0)
			return null;
		
		// Random.Range with ints excludes the upper bound, so three clips give index 0, 1 or 2.
		var index = UnityEngine.Random.Range(0, explosions.Count);
		return explosions[index];
	}
	
	
	void OnReset()
	{
		fadeIntro = false;
		// Volume goes back to 1, the value Awake gave the music source.
		musicSource.volume = 1f;
		ambientSource.Stop();
	}
	
	private void Awake()
	{
		musicSource= gameObject.AddComponent<AudioSource>();
		musicSource.volume = 1f;
		musicSource.playOnAwake= false;
		musicSource.loop= true;
		
		bgSource= gameObject.AddComponent<AudioSource>();
		bgSource.volume = 0.5f;
		bgSource.playOnAwake= false;
		bgSource.loop= true;
		
		ambientSource= gameObject.AddComponent<AudioSource>();
		ambientSource.playOnAwake= false;
		ambientSource.loop= true;
		ambientSource.volume = 0.35f;
		
		jingleSource= gameObject.AddComponent<AudioSource>();
		jingleSource.volume= 0.55f;
		jingleSource.playOnAwake= false;
		jingleSource.loop= false;
		
		gameSoundsSources = new AudioSource[gameSourcesNumber];
		for (int i=0 ; i<gameSoundsSources.Length; i++)
		{
			gameSoundsSources[i]= gameObject.AddComponent<AudioSource>();
			gameSoundsSources[i].playOnAwake= false;
			gameSoundsSources[i].volume= 1f;
			gameSoundsSources[i].loop= false;
		}
	}
	
	private void EnableIngameSounds(bool state)
	{
		ingameSoundsEnabled = state;
	}
	
	private void FadeIntro()
	{
		fadeIntro = true;
	}
	
	private void Start()
	{  
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<OTR_GameManager>();
	}
	
	/// <summary>
	/// Keys 1 to 9 trigger sounds; key 9 plays Weapon, and Ready, Go and EnergyLow have no key.
	/// </summary>
	private void soundCheats()
	{
		if (Input.GetKeyDown(KeyCode.Alpha1))
			PlayGeneralGameSound(GeneralGameSounds.HurryUp);
		if (Input.GetKeyDown(KeyCode.Alpha2))
			PlayGeneralGameSound(GeneralGameSounds.LifeReload);
		if (Input.GetKeyDown(KeyCode.Alpha3))
			PlayGeneralGameSound(GeneralGameSounds.WeaponReady);
		if (Input.GetKeyDown(KeyCode.Alpha4))
			PlayGeneralGameSound(GeneralGameSounds.WeaponReload);
		if (Input.GetKeyDown(KeyCode.Alpha5))
			PlayGeneralGameSound(GeneralGameSounds.BonusMoney);
		if (Input.GetKeyDown(KeyCode.Alpha6))
			PlayGeneralGameSound(GeneralGameSounds.BonusTime);
		if (Input.GetKeyDown(KeyCode.Alpha7))
			PlayGeneralGameSound(GeneralGameSounds.BonusEnergy);
		if (Input.GetKeyDown(KeyCode.Alpha8))
			PlayGeneralGameSound(GeneralGameSounds.TrapActivation);
		if (Input.GetKeyDown(KeyCode.Alpha9))
			PlayGeneralGameSound(GeneralGameSounds.Weapon);
	}
	
	private void ResetTimer()
	{
	}
}
