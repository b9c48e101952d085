using System.Collections.Generic;
using UnityEngine;
using DALTETEC.Core;

/// <summary>
/// One per level: the cars the AI sensors look at (each VehiclePhysicsSimple adds itself when it
/// starts; TrafficCar and PoliceAI add theirs too) and which WheelRay wheels make each car's axles.
/// </summary>
public class VehiclesManager : MonoBehaviour
{
	public enum WheelsPosition
	{
		FRONT,
		BACK
	}

	/// <summary>
	/// A run of wheels: count wheels of body (0: the car's own body) from WheelRay index first.
	/// </summary>
	public class WheelsDesc
	{
		public int body;
		public int first;
		public int count;

		public WheelsDesc(int body, int first, int count)
		{
			this.body = body;
			this.first = first;
			this.count = count;
		}
	}

	protected static VehiclesManager instance;

	protected List<GameObject> vehicles = new List<GameObject>();
	protected Dictionary<GameObject, WheelsDesc[]> wheels = new Dictionary<GameObject, WheelsDesc[]>();

	public static VehiclesManager Instance
	{
		get { return instance; }
	}

	public List<GameObject> Vehicles
	{
		get { return vehicles; }
	}

	void Awake()
	{
		Asserts.Assert(null == instance);
		instance = this;
	}

	void OnDestroy()
	{
		Asserts.Assert(this == instance);
		instance = null;
	}

	public void AddVehicle(GameObject vehicle)
	{
		if (!vehicles.Contains(vehicle))
			vehicles.Add(vehicle);
	}

	public void SetWheels(GameObject vehicle, WheelsPosition position, WheelsDesc desc)
	{
		WheelsDesc[] descs;
		if (!wheels.TryGetValue(vehicle, out descs))
		{
			descs = new WheelsDesc[2];
			wheels[vehicle] = descs;
		}
		descs[(int)position] = desc;
	}

	/// <summary>
	/// The wheels set for that axle, or null when none were set.
	/// </summary>
	public WheelsDesc GetWheels(GameObject vehicle, WheelsPosition position)
	{
		WheelsDesc[] descs;
		return wheels.TryGetValue(vehicle, out descs) ? descs[(int)position] : null;
	}
}
