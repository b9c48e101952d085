using UnityEngine;

/// <summary>
/// A police gunner's gun: while enabled and ShootEnabled, a shot every shotInterval seconds: the gun's
/// muzzle flashes, the target gets "Shooted" (sparkles, ricochet sound) and loses damagePerShot energy.
/// </summary>
public class ShooterFake : MonoBehaviour
{
	public float shotInterval = 0.5f;
	public float damagePerShot = 1.0f;

	protected GameObject targetRef;
	protected bool shootEnabled = false;
	protected float lastShotTime = -1.0f;

	public GameObject TargetRef { get { return targetRef; } set { targetRef = value; } }

	public bool ShootEnabled { get { return shootEnabled; } set { shootEnabled = value; } }

	void Update()
	{
		if (!shootEnabled || null == targetRef)
			return;
		float time = TimeManager.Instance.MasterSource.TotalTime;
		if (lastShotTime >= 0.0f && time - lastShotTime < shotInterval)
			return;
		lastShotTime = time;
		Muzzle muzzle = GetComponentInChildren<Muzzle>();
		if (muzzle != null)
			muzzle.startMuzzle(time);
		targetRef.SendMessage("Shooted", SendMessageOptions.DontRequireReceiver);
		targetRef.GetComponent<Health>().ApplyDamage(damagePerShot);
	}
}
