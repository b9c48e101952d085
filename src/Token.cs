using UnityEngine;

/// <summary>
/// One piece of road. Set up: a child GameObject of the Track object (any name starting with "Token"),
/// carrying this component with type, length (m), width (m) and, for a CURVE, angle (degrees turned
/// over its length) and curveDir (+1 turns right, -1 turns left). Track.Build() lays the pieces end to
/// end in child order and moves each piece's transform to its start, facing its start heading, so road
/// art placed under a piece follows it. The road is flat, at the Track object's height; keep curves
/// gentle (radius = length / angle in radians, 300 m or more) for cars driven at 200 km/h and over.
/// </summary>
public class Token : MonoBehaviour
{
	public enum TokenType
	{
		STRAIGHT,
		CURVE,
		Bifork
	}

	public TokenType type	= TokenType.STRAIGHT;
	public float width		= 16.0f;
	public float length		= 100.0f;
	public float angle		= 0.0f;
	public float curveDir	= 0.0f;

	protected float startLength;
	protected Vector3 startPos;
	protected float startYaw;

	/// <summary>
	/// Distance along the road at which this piece starts.
	/// </summary>
	public float StartLength { get { return startLength; } }

	protected bool IsArc { get { return TokenType.CURVE == type && angle != 0.0f && curveDir != 0.0f; } }
	protected float Dir { get { return curveDir > 0.0f ? 1.0f : -1.0f; } }
	protected float Radius { get { return length / (Mathf.Abs(angle) * Mathf.Deg2Rad); } }

	/// <summary>
	/// Heading (radians about the up axis, 0 = +z, growing to the right) at the piece's end.
	/// </summary>
	public float EndYaw { get { return IsArc ? startYaw + Dir * Mathf.Abs(angle) * Mathf.Deg2Rad : startYaw; } }

	public Vector3 EndPosition
	{
		get
		{
			Vector3 pos, tangent;
			Evaluate(length, out pos, out tangent);
			return pos;
		}
	}

	public static Vector3 Forward(float yaw)
	{
		return new Vector3(Mathf.Sin(yaw), 0.0f, Mathf.Cos(yaw));
	}

	public static Vector3 RightOf(Vector3 tangent)
	{
		return new Vector3(tangent.z, 0.0f, -tangent.x);
	}

	/// <summary>
	/// Places the piece: called by Track.Build.
	/// </summary>
	public void Place(float trackLength, Vector3 position, float yaw)
	{
		startLength = trackLength;
		startPos = position;
		startYaw = yaw;
		transform.position = position;
		transform.rotation = Quaternion.Euler(0.0f, yaw * Mathf.Rad2Deg, 0.0f);
	}

	/// <summary>
	/// Centre line point and unit tangent at distance s from the piece's start; beyond either end the
	/// line goes on straight along the end tangent.
	/// </summary>
	public void Evaluate(float s, out Vector3 pos, out Vector3 tangent)
	{
		if (s < 0.0f || !IsArc)
		{
			tangent = Forward(startYaw);
			pos = startPos + tangent * s;
			return;
		}
		if (s > length)
		{
			Evaluate(length, out pos, out tangent);
			pos += tangent * (s - length);
			return;
		}
		float dir = Dir, radius = Radius;
		Vector3 centre = startPos + RightOf(Forward(startYaw)) * radius * dir;
		tangent = Forward(startYaw + dir * s / radius);
		pos = centre - RightOf(tangent) * radius * dir;
	}

	/// <summary>
	/// Projects p on the centre line: distance s along the piece (clamped to the piece unless that end
	/// is open), signed sideways offset (positive to the right) and horizontal squared distance.
	/// </summary>
	public float Project(Vector3 p, bool openStart, bool openEnd, out float s, out float lateral, out Vector3 tangent)
	{
		if (IsArc)
		{
			float dir = Dir, radius = Radius, sweep = length / radius;
			Vector3 centre = startPos + RightOf(Forward(startYaw)) * radius * dir;
			Vector3 v = p - centre;
			float yaw = Mathf.Atan2(v.x, v.z) + dir * Mathf.PI * 0.5f;
			float delta = Mathf.Repeat(yaw - (startYaw + dir * sweep * 0.5f) + Mathf.PI, 2.0f * Mathf.PI) - Mathf.PI;
			s = (sweep * 0.5f + delta * dir) * radius;
		}
		else
		{
			s = Vector3.Dot(p - startPos, Forward(startYaw));
		}
		if (s < 0.0f && !openStart)
			s = 0.0f;
		if (s > length && !openEnd)
			s = length;
		Vector3 pos;
		Evaluate(s, out pos, out tangent);
		Vector3 d = p - pos;
		d.y = 0.0f;
		lateral = Vector3.Dot(d, RightOf(tangent));
		return d.sqrMagnitude;
	}
}
