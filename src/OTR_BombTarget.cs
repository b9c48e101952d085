using UnityEngine;

/// <summary>
/// The ground mark under a falling missile: follows it on x/z, sits on the ground below it, and is
/// removed when the missile is gone or has exploded.
/// </summary>
public class OTR_BombTarget : MonoBehaviour
{
	public GameObject Missile;

	/// <summary>Height of the mark above the ground hit.</summary>
	public float groundOffset = 0.1f;

	void LateUpdate()
	{
		if (null == Missile || !Missile.active || !Missile.renderer.enabled)
		{
			Destroy(gameObject);
			return;
		}
		Vector3 missilePos = Missile.transform.position;
		Vector3 pos = transform.position;
		pos.x = missilePos.x;
		pos.z = missilePos.z;
		RaycastHit hit;
		if (Physics.Raycast(missilePos, Vector3.down, out hit, 1000.0f, ~(1 << LayerMask.NameToLayer("Ignore Raycast"))) && hit.collider.gameObject != Missile)
			pos.y = hit.point.y + groundOffset;
		transform.position = pos;
	}
}
