using UnityEngine;


/// <summary>
/// Added to every pooled traffic and police car: answers the special weapon wave's
/// SpecialWeaponWaveDamage by wrecking the car through its Health, once while it is alive.
/// </summary>
public class OTR_SpecialWeaponResponder : MonoBehaviour
{
	/// <summary>More than a full energy bar, so one hit always wrecks the car.</summary>
	public float waveDamage = 1000.0f;

	void SpecialWeaponWaveDamage()
	{
		Health health = GetComponent<Health>();
		if (health.Energy > 0.0f)
			health.ApplyDamage(waveDamage);
	}
}
