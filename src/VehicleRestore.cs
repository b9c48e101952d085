using UnityEngine;

/// <summary>
/// While enabled, puts its car back on the road when it has stayed flipped, fallen below the ground or
/// far off the road for restoreDelay seconds: on the nearest lane at the same track position, facing the
/// way the road runs (a TrafficCar: the way its lane runs), at rest. Needs VehicleTrackData and a
/// Rigidbody on the object.
/// </summary>
public class VehicleRestore : MonoBehaviour
{
	public float restoreDelay		= 2.0f;
	public float minUp				= 0.3f;
	public float fallenBelow		= -3.0f;
	public float maxTrasversal		= 2.0f;
	public float liftOnRestore		= 1.0f;

	protected VehicleTrackData trackData;
	protected float troubleTime = -1.0f;

	void Awake()
	{
		trackData = GetComponent<VehicleTrackData>();
	}

	void OnEnable()
	{
		troubleTime = -1.0f;
	}

	void FixedUpdate()
	{
		if (null == trackData || null == trackData.Token || null == RacingManager.Instance)
			return;
		bool trouble = transform.up.y < minUp || transform.position.y < fallenBelow || Mathf.Abs(trackData.Trasversal) > maxTrasversal;
		float now = Time.time;
		if (!trouble)
			troubleTime = -1.0f;
		else if (troubleTime < 0.0f)
			troubleTime = now;
		else if (now - troubleTime > restoreDelay)
		{
			Restore();
			troubleTime = -1.0f;
		}
	}

	protected void Restore()
	{
		float lane = Mathf.Clamp(Mathf.Floor(trackData.Trasversal * 2.0f) * 0.5f + 0.25f, -0.75f, 0.75f);
		Vector3 pos = Vector3.zero, tangent = Vector3.forward;
		RacingManager.Instance.track.EvaluateAt(trackData.TrackBranch, trackData.TrackPosition, lane, trackData.branchesMask, ref pos, ref tangent);
		TrafficCar traffic = GetComponent<TrafficCar>();
		if (traffic != null && traffic.Direction < 0.0f)
			tangent = -tangent;
		Rigidbody body = rigidbody;
		if (body != null)
		{
			body.velocity = Vector3.zero;
			body.angularVelocity = Vector3.zero;
		}
		transform.position = pos + Vector3.up * liftOnRestore;
		transform.rotation = Quaternion.LookRotation(tangent);
		SendMessage("ResetWheels", SendMessageOptions.DontRequireReceiver);
	}
}
