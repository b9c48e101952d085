using UnityEngine;

/// <summary>
/// Energy 0..100 of a car. Reaching 0 sends "Die" to the object once, until Resurrect() fills it again.
/// </summary>
public class Health : MonoBehaviour
{
	public float maxEnergy = 100.0f;

	protected float energy = 100.0f;
	protected bool dead = false;

	public float Energy
	{
		get { return energy; }
		set
		{
			energy = Mathf.Clamp(value, 0.0f, maxEnergy);
			if (energy <= 0.0f && !dead)
			{
				dead = true;
				gameObject.SendMessage("Die", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public void ApplyDamage(float amount)
	{
		if (dead || amount <= 0.0f)
			return;
		Energy = energy - amount;
	}

	/// <summary>
	/// The push of the hit is the physics' business; only the damage counts here.
	/// </summary>
	public void ApplyDamage(float amount, Vector3 force)
	{
		ApplyDamage(amount);
	}

	public void Resurrect()
	{
		dead = false;
		energy = maxEnergy;
	}
}
