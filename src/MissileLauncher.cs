/*
 * Spawns Missile instances from missileSource at its own transform and copies damage and radius
 * onto them. A reload gate and an ammo count apply, where -1 means unlimited. CanFire and Fire
 * share one rule: never fired (lastShotTime -1), or more than reloadTime seconds since the last
 * shot. With reloadTime 1 and a last shot at 10, firing succeeds only after 11. Fire returns null
 * when blocked, so callers must check the result.
 */
using UnityEngine;

using SBS.Core;
using SBS.Math;


public class MissileLauncher : MonoBehaviour
{
	public GameObject missileSource;
	
	public float reloadTime = 1;
	
	public int ammoCount = -1; //unlimited
	
	public float damage= 5;
	
	public float damageRadius = 10;
	
		
	
	private float lastShotTime = -1;
	
	public float LastShotTime{ get{ return lastShotTime; } set { lastShotTime = value; } }

	public bool CanFire(float time)
	{
		return (lastShotTime == -1 || time > (reloadTime + lastShotTime) );
	}
	
	
	public void PlayLaunchSound()
	{
		if(audio != null)
		{
			SoundsManager.Instance.PlaySource(audio);
		}
	}
	
	public Missile Fire()
	{		
		Missile res = null;
		
		if (ammoCount > 0 || ammoCount == -1)
		{
		float time = TimeManager.Instance.MasterSource.TotalTime;
			if (lastShotTime == -1 || time > (reloadTime + lastShotTime) )
			{				
				GameObject missile_go = (GameObject)Instantiate(missileSource, transform.position, transform.rotation);
				Missile missile = missile_go.GetComponent<Missile>();
				
				missile.SetShooter(gameObject);
				
				missile.Damage = damage;
				missile.DamageRadius = damageRadius;
				
				res = missile;
				lastShotTime = time;
				if (ammoCount != -1) ammoCount--;
			}					
		}
		
		return res;
	}
}
