using UnityEngine;

/// <summary>
/// Finds the nearest other active car VehiclesManager holds in a region around this car. Regions are
/// taken in the road's frame at this car (forward = the road's direction there, right = its right), so a
/// car driving against the road asks for REAR to see what is ahead of it. FRONT/REAR: in the same lane
/// strip (within laneHalfWidth sideways) up to range metres; LEFT/RIGHT: beside it (sideways from
/// laneHalfWidth to sideReach, within sideLength ahead or behind); LEFT_BEHIND/RIGHT_BEHIND: off to that
/// side and behind, up to behindRange metres.
/// </summary>
public class VehicleAISensor : MonoBehaviour
{
	public enum Region
	{
		FRONT,
		REAR,
		LEFT,
		RIGHT,
		LEFT_BEHIND,
		RIGHT_BEHIND
	}

	public float range			= 60.0f;
	public float laneHalfWidth	= 2.2f;
	public float sideReach		= 9.0f;
	public float sideLength		= 8.0f;
	public float behindRange	= 30.0f;

	protected VehicleTrackData trackData;

	void Awake()
	{
		trackData = GetComponent<VehicleTrackData>();
	}

	public GameObject GetNearestNeighbour(Region region)
	{
		VehiclesManager manager = VehiclesManager.Instance;
		if (null == manager)
			return null;

		Vector3 forward = transform.forward;
		if (trackData != null && trackData.Token != null)
			forward = trackData.TokenTangent;
		forward.y = 0.0f;
		forward.Normalize();
		Vector3 right = new Vector3(forward.z, 0.0f, -forward.x);
		Vector3 position = transform.position;

		GameObject nearest = null;
		float nearestDist = float.MaxValue;
		foreach (GameObject other in manager.Vehicles)
		{
			if (null == other || other == gameObject || !other.active)
				continue;
			Vector3 d = other.transform.position - position;
			float z = Vector3.Dot(d, forward), x = Vector3.Dot(d, right);
			if (!InRegion(region, x, z))
				continue;
			float dist = x * x + z * z;
			if (dist < nearestDist)
			{
				nearestDist = dist;
				nearest = other;
			}
		}
		return nearest;
	}

	protected bool InRegion(Region region, float x, float z)
	{
		switch (region)
		{
			case Region.FRONT: return z > 0.0f && z < range && Mathf.Abs(x) < laneHalfWidth;
			case Region.REAR: return z <= 0.0f && z > -range && Mathf.Abs(x) < laneHalfWidth;
			case Region.LEFT: return x <= -laneHalfWidth && x > -sideReach && Mathf.Abs(z) < sideLength;
			case Region.RIGHT: return x >= laneHalfWidth && x < sideReach && Mathf.Abs(z) < sideLength;
			case Region.LEFT_BEHIND: return x < -laneHalfWidth * 0.5f && x > -sideReach && z <= 0.0f && z > -behindRange;
			case Region.RIGHT_BEHIND: return x > laneHalfWidth * 0.5f && x < sideReach && z <= 0.0f && z > -behindRange;
		}
		return false;
	}
}
