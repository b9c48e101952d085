using UnityEngine;
using DALTETEC.Math;

/// <summary>
/// The wheels of a car, as rays cast down (along the car's -up) from local points on the object that
/// has the Rigidbody. Set up on the same object as VehiclePhysicsSimple/VehiclePhysics: positions = the
/// four local points where the wheels hang, in VehicleUtils.WheelPos order (0 front left, 1 front right,
/// 2 rear left, 3 rear right), e.g. the bottom corners of the car's BoxCollider; suspensionLength = the
/// spring's free length below each point (the car settles about 0.08 m lower). A wheel is on the ground
/// when its ray meets a collider within suspensionLength (the ray starts rayLift above the point, so a
/// wheel pushed into the ground still finds it: its distance is then negative). The car's own object is
/// put on the "Ignore Raycast" layer during the casts, so its own collider is skipped. The physics casts
/// once per physics step (Cast).
/// </summary>
public class WheelRay : MonoBehaviour
{
	public Vector3[] positions = new Vector3[]
	{
		new Vector3(-0.8f, 0.0f, 1.4f),
		new Vector3(0.8f, 0.0f, 1.4f),
		new Vector3(-0.8f, 0.0f, -1.4f),
		new Vector3(0.8f, 0.0f, -1.4f)
	};
	public float suspensionLength	= 0.6f;
	public float rayExtra			= 1.0f;
	public float rayLift			= 1.0f;

	protected float[] distances;
	protected Vector3[] groundPoints;
	protected Vector3[] groundNormals;
	protected bool[] onGround;

	protected void Allocate()
	{
		int n = positions.Length;
		if (distances != null && distances.Length == n)
			return;
		distances = new float[n];
		groundPoints = new Vector3[n];
		groundNormals = new Vector3[n];
		onGround = new bool[n];
		ResetWheels();
	}

	public void ResetWheels()
	{
		if (null == distances)
		{
			Allocate();
			return;
		}
		for (int i = 0; i < distances.Length; i++)
		{
			distances[i] = suspensionLength + rayExtra;
			groundPoints[i] = transform.TransformPoint(positions[i]) - transform.up * distances[i];
			groundNormals[i] = Vector3.up;
			onGround[i] = false;
		}
	}

	/// <summary>
	/// Casts every wheel's ray.
	/// </summary>
	public void Cast()
	{
		Allocate();
		int ignoreLayer = LayerMask.NameToLayer("Ignore Raycast");
		int ownLayer = gameObject.layer;
		gameObject.layer = ignoreLayer;
		Vector3 down = -transform.up;
		float rayLength = suspensionLength + rayExtra;
		for (int i = 0; i < positions.Length; i++)
		{
			Vector3 origin = transform.TransformPoint(positions[i]);
			RaycastHit hit;
			if (Physics.Raycast(origin - down * rayLift, down, out hit, rayLength + rayLift, ~(1 << ignoreLayer)))
			{
				distances[i] = hit.distance - rayLift;
				groundPoints[i] = hit.point;
				groundNormals[i] = hit.normal;
				onGround[i] = distances[i] <= suspensionLength;
			}
			else
			{
				distances[i] = rayLength;
				groundPoints[i] = origin + down * rayLength;
				groundNormals[i] = Vector3.up;
				onGround[i] = false;
			}
		}
		gameObject.layer = ownLayer;
	}

	/// <summary>
	/// World point where wheel i hangs.
	/// </summary>
	public Vector3 GetWheelPoint(int i)
	{
		return transform.TransformPoint(positions[i]);
	}

	public float GetGroundDistance(int i)
	{
		Allocate();
		return distances[i];
	}

	public DALTETECVector3 GetGroundNormal(int i)
	{
		Allocate();
		return groundNormals[i];
	}

	public DALTETECVector3 GetGroundPosition(int i)
	{
		Allocate();
		return groundPoints[i];
	}

	public bool GetWheelOnGround(int i)
	{
		Allocate();
		return onGround[i];
	}
}
