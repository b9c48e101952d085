/*
 * Pickup that reacts when a VehiclePhysics object enters its trigger during a race: it grants
 * score, tops up Health energy or sends SpecialWeaponBonusGrabbed, plays the matching sound and
 * then deactivates itself. Manager references are found only in OnLevelStarted, which must arrive
 * before any trigger. Nothing happens while the flag set by IsPlayerAiEnabled is on.
 */
using UnityEngine;

public class Bonus : MonoBehaviour {

	public enum BonusType 
	{
		MONEY=0,	
		ENERGY,
		SPECIALWEAPON,
		TRAPACTIVATION
	}

	public Bonus.BonusType bonusType= BonusType.MONEY;

	protected OTR_GameManager gameManager;
	protected OTR_SoundsManager soundsManager;
	protected Vector3 startPos;
		
	void OnLevelStarted()
	{
		Debug.Log ("BONUS OnLevelStarted");
		gameManager = GameObject.FindGameObjectWithTag ("GameManagers").GetComponent<OTR_GameManager> ();
		soundsManager = GameObject.Find ("OTR_SoundsManager").GetComponent<OTR_SoundsManager> ();		
	}
		

	void OnTriggerEnter (Collider other) 
	{
		if(_aiEnabled) return;

		VehiclePhysics player = other.gameObject.GetComponent<VehiclePhysics>();
		if(player != null && gameManager.GameState == OTR_GameManager.GameStates.Race)
		{
			switch(bonusType)
			{
				case BonusType.MONEY:
					gameManager.AddScore(100);
					soundsManager.OnBonusScore();
				break;
				case BonusType.ENERGY:
					Health health = other.gameObject.GetComponent<Health>();
					float fEnergy = health.Energy + 50;
					// Energy is capped at 100, so 70 + 50 gives 100.
					if (fEnergy >100) fEnergy = 100;
					health.Energy = fEnergy;
					soundsManager.OnBonusEnergy();
				break;
				case BonusType.SPECIALWEAPON:
					other.gameObject.SendMessage("SpecialWeaponBonusGrabbed");
					soundsManager.OnBonusSpecialWeapon();
				break;
			}
			// TRAPACTIVATION has no case, but the pickup is still deactivated.
			gameObject.SetActiveRecursively(false);
		}
	}

	protected bool _aiEnabled;

	public void IsPlayerAiEnabled(bool flag)
	{
		_aiEnabled = flag;
	}
}
