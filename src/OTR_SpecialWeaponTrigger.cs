/*
 * Runs the player's special weapon cycle: charge builds only while reload is unlocked, at a tenth
 * of master time per frame, and when it reaches rechargeTime the weapon becomes ready and the
 * WeaponReady sound plays. Pressing X while ready, usable and not AI-driven fires: charge resets,
 * SpecialWeaponFired is broadcast with this position under Root, and the Weapon sound plays.
 * Sounds go to OTR_SoundsManager by SendMessage.
 */
using UnityEngine;


public class OTR_SpecialWeaponTrigger : MonoBehaviour
{
	public float rechargeTime;
	
	protected OTR_Interface 		interfaces;
	
	protected bool readyToFire = false;
	protected float reloadingTime = 0f;
	protected bool isAllowedToReload = false;
	protected bool weaponIsUsable = true;
	protected bool _aiEnabled = false;
	
	protected OTR_SoundsManager soundsManager;
	
	private void Awake()
	{
	}
	
	private void Start()
	{
		soundsManager = GameObject.Find("OTR_SoundsManager").GetComponent<OTR_SoundsManager>();
		interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<OTR_Interface>();
	}
	
	private void Update()
	{
		// Firing is checked before reloading, so a shot's reset charge starts building in the same
		// frame.
		FireIfRequestedAndPossible();
		
		if (isAllowedToReload)
		{
			 ReloadWeaponIfFired();
		}
	}
	
	private void CheatReload()
	{
		if (Input.GetKeyDown(KeyCode.L))
		{
			readyToFire = true;
			reloadingTime = 0f;
		}
	}
	
	public void IsPlayerAiEnabled(bool flag)
	{
		_aiEnabled = flag;
	}
	
	private void SpecialWeaponBonusGrabbed()
	{
		// Adds a full rechargeTime to the charge: with reload unlocked and the weapon not ready,
		// the next reload step finds it recharged; while already ready, the extra sits unused
		// until Fire sets the charge back to 0.
		reloadingTime += rechargeTime;
		
		soundsManager.SendMessage("PlayGeneralGameSound", OTR_SoundsManager.GeneralGameSounds.WeaponReload);
	}
		
	private void DisableWeapon()
	{
		weaponIsUsable = false;
	}
	
	private void EnableWeapon()
	{
		weaponIsUsable = true;
	}
	
	private void LockWeaponReload()
	{
		isAllowedToReload = false;
	}
	
	private void UnlockWeaponReload()
	{
		isAllowedToReload = true;
	}
	
	private void FireIfRequestedAndPossible()
	{
		if (Input.GetKeyDown(KeyCode.X) && AllowedToFire()) 
		{
			Fire();
		}
	}
	
	private bool AllowedToFire()
	{
		return readyToFire && weaponIsUsable && !_aiEnabled; 
	}
	
	private void Fire()
	{
		readyToFire = false;
		reloadingTime = 0f;
		
		GameObject root = GameObject.Find("Root");
		root.BroadcastMessage("SpecialWeaponFired", this.transform.position);
		soundsManager.SendMessage("PlayGeneralGameSound", OTR_SoundsManager.GeneralGameSounds.Weapon);
	}
	
	private void ReloadWeaponIfFired()
	{
		if (readyToFire == false)
		{
			// Example: rechargeTime 3 at a steady master delta of 0.02 adds 0.002 per frame, so a
			// full charge takes 1500 frames, 30 seconds.
			reloadingTime += TimeManager.Instance.MasterSource.DeltaTime * 0.1f;
			
			if (HasRecharged())
			{
				readyToFire = true;
				reloadingTime = 0;
				soundsManager.SendMessage("PlayGeneralGameSound", OTR_SoundsManager.GeneralGameSounds.WeaponReady);
			}
		}
	}
	
	private bool HasRecharged()
	{
		return reloadingTime >= rechargeTime;
	}
	
	private void PrintRechargePercent()
	{
		string debugString = string.Empty;
		debugString += "WEAPON: ";
		if (readyToFire)
		{
			debugString += "...Ready!";
		}
		else
		{
			debugString += "...Reloading... " + (int)(100 * GetRechargePercentage()) + " %";
		}   
		GUILayout.BeginArea(new Rect( 0, 80, 500, 200));
		GUILayout.Label(debugString);
		GUILayout.EndArea();
	}
	
	///<summary>Returns a value between 0 and 1 representing weapon reloading %-age.</summary>
	public float GetRechargePercentage()
	{
		if (readyToFire)
		{
			return 1f;
		}
		
		float rechargePercentage = Mathf.Clamp01((reloadingTime) / (rechargeTime));
		
		return rechargePercentage; 
	}
}
