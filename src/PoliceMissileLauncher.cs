using UnityEngine;

/// <summary>
/// A police car's missile launcher: while enabled and ShootEnabled, fires a missile at the target
/// whenever it is reloaded.
/// </summary>
public class PoliceMissileLauncher : MissileLauncher
{
	/// <summary>The missile's starting speed toward the target, on top of the car's own velocity.</summary>
	public float launchSpeed = 20.0f;
	public float missileAcc = 2.5f;

	protected GameObject targetRef;
	protected bool shootEnabled = false;

	public GameObject TargetRef { get { return targetRef; } set { targetRef = value; } }

	public bool ShootEnabled { get { return shootEnabled; } set { shootEnabled = value; } }

	void Update()
	{
		if (!shootEnabled || null == targetRef || null == missileSource)
			return;
		if (!CanFire(TimeManager.Instance.MasterSource.TotalTime))
			return;
		Vector3 dir = (targetRef.transform.position - transform.position).normalized;
		Missile missile = Fire();
		if (null == missile)
			return;
		PlayLaunchSound();
		// Starts clear of the launching car.
		missile.transform.position = transform.position + dir * 3.0f;
		missile.SetDir(dir);
		missile.Acc = missileAcc;
		missile.SetInitialVel(CarVelocity() + dir * launchSpeed);
	}

	/// <summary>The velocity of the car carrying this launcher (the nearest rigidbody above it).</summary>
	protected Vector3 CarVelocity()
	{
		for (Transform t = transform; t != null; t = t.parent)
		{
			if (t.rigidbody != null)
				return t.rigidbody.velocity;
		}
		return Vector3.zero;
	}
}
