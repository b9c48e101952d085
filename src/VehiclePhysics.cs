using UnityEngine;
using DALTETEC.Racing;

/// <summary>
/// The player's car: VehiclePhysicsSimple driven by its VehicleInputs component (PlayerKeyboardInputs)
/// while that is enabled, or by itself while SetAIEnabled(true): full throttle along the lane it is
/// nearest to when the AI takes over, moving to the other lane of that side past a car ahead. Full
/// throttle gives maxDriveAcceleration * EngineTorqueCoeff m/s² plus nitroAcceleration *
/// EngineNitroPower (nitro is not limited by grip); with the defaults the top speed is about 230 km/h at
/// EngineTorqueCoeff 0.65 (170 at 0.35), 290 km/h with full nitro.
/// Set up on the player's "veh_chassis_rb" object as for VehiclePhysicsSimple (Rigidbody mass about 1200,
/// BoxCollider, WheelRay) plus VehicleInputs (PlayerKeyboardInputs) and VehicleTrackData. The wheel
/// graphics are the OTR_WheelGraphics (index = wheel) under the same root whose parentVehicle is this
/// object, unless wheelGraphics is set (in WheelRay order).
/// </summary>
public class VehiclePhysics : VehiclePhysicsSimple
{
	public float maxDriveAcceleration	= 20.0f;
	public float nitroAcceleration		= 8.0f;
	public Transform[] wheelGraphics;

	protected Engine engine = new Engine();
	protected VehicleInputs inputs;
	protected VehicleTrackData trackData;
	protected float engineTorqueCoeff = 0.65f;
	protected float engineNitroPower = 0.0f;
	protected float dynamicStart = 0.0f;
	protected bool initialized = false;
	protected bool aiEnabled = false;
	protected bool aiLaneChosen = false;
	protected float aiTrasversal = 0.25f;
	protected bool changeRoadLineEnabled = true;
	protected ContactData[] contacts = new ContactData[] { new ContactData(), new ContactData(), new ContactData(), new ContactData() };

	public VehiclePhysics()
	{
		airDrag = 0.0032f;
	}

	public Engine Engine { get { return engine; } }

	/// <summary>
	/// Speed in km/h.
	/// </summary>
	public float Speed { get { return Mathf.Abs(CurrentSpeed) / VehicleUtils.ToMetersPerSecs; } }

	public float EngineTorqueCoeff
	{
		get { return engineTorqueCoeff; }
		set { engineTorqueCoeff = value; }
	}

	public float EngineNitroPower
	{
		get { return engineNitroPower; }
		set { engineNitroPower = Mathf.Clamp01(value); }
	}

	/// <summary>
	/// Rolling start in km/h: setting it sends the car forward at that speed.
	/// </summary>
	public float DynamicStart
	{
		get { return dynamicStart; }
		set
		{
			dynamicStart = value;
			if (body != null)
				body.velocity = transform.forward * value * VehicleUtils.ToMetersPerSecs;
		}
	}

	public bool Initialized { get { return initialized; } }

	public bool IsOnGround { get { return wheelsOnGround > 0; } }

	protected override void Awake()
	{
		base.Awake();
		inputs = GetComponent<VehicleInputs>();
		trackData = GetComponent<VehicleTrackData>();
	}

	protected override void Start()
	{
		base.Start();
		if (null == wheelGraphics || 0 == wheelGraphics.Length)
		{
			wheelGraphics = new Transform[4];
			foreach (OTR_WheelGraphics wheel in transform.root.GetComponentsInChildren<OTR_WheelGraphics>())
			{
				int i = (int)wheel.index;
				if (wheel.parentVehicle == gameObject && i >= 0 && i < wheelGraphics.Length)
					wheelGraphics[i] = wheel.transform;
			}
		}
		initialized = true;
	}

	public void SetAIEnabled(bool flag)
	{
		aiEnabled = flag;
		aiLaneChosen = false;
	}

	/// <summary>
	/// A trap gate turns the AI's lane changes off while the car is inside it.
	/// </summary>
	public void ChangeRoadLineEnabled(bool value)
	{
		changeRoadLineEnabled = value;
	}

	protected override void UpdateInputs()
	{
		if (aiEnabled)
			DriveAlongLane();
		else if (inputs != null && inputs.enabled)
		{
			Throttle = inputs.Throttle;
			Steering = inputs.Steering;
		}
		else
			Throttle = Steering = 0.0f;
		engine.Update(CurrentSpeed, throttle);
	}

	/// <summary>
	/// Full throttle along the chosen lane; a car ahead in it sends this one to the other lane of its
	/// side of the road when that is free and lane changes are on, else it eases off behind it.
	/// </summary>
	protected void DriveAlongLane()
	{
		Throttle = 1.0f;
		RacingManager manager = RacingManager.Instance;
		if (null == manager || null == manager.track || null == trackData)
		{
			Steering = 0.0f;
			return;
		}
		if (!aiLaneChosen)
		{
			aiTrasversal = Mathf.Clamp(Mathf.Floor(trackData.Trasversal * 2.0f) * 0.5f + 0.25f, -0.75f, 0.75f);
			aiLaneChosen = true;
		}
		float speed = Mathf.Max(0.0f, CurrentSpeed);
		float range = 15.0f + 1.5f * speed;
		float gap = LaneGap(aiTrasversal, 0.0f, range);
		if (gap < range)
		{
			float otherLane = Mathf.Abs(aiTrasversal) < 0.5f ? aiTrasversal * 3.0f : aiTrasversal / 3.0f;
			if (changeRoadLineEnabled && LaneGap(otherLane, -8.0f, range) >= range)
				aiTrasversal = otherLane;
			else if (gap < 8.0f + 0.5f * speed)
				Throttle = gap < 8.0f + 0.25f * speed ? -1.0f : 0.0f;
		}
		Vector3 pos = Vector3.zero, tangent = Vector3.forward;
		float lookAhead = 15.0f + 0.8f * speed;
		manager.track.EvaluateAt(trackData.TrackBranch, trackData.TrackPosition + lookAhead, aiTrasversal, trackData.branchesMask, ref pos, ref tangent);
		Steering = SteeringTowards(pos);
	}

	/// <summary>
	/// Track distance to the nearest other active car in a lane between from and to metres ahead, or to
	/// when there is none.
	/// </summary>
	protected float LaneGap(float lane, float from, float to)
	{
		float nearest = to;
		if (null == VehiclesManager.Instance)
			return nearest;
		float here = trackData.TrackPosition;
		foreach (GameObject other in VehiclesManager.Instance.Vehicles)
		{
			if (null == other || other == gameObject || !other.active)
				continue;
			VehicleTrackData data = other.GetComponent<VehicleTrackData>();
			if (null == data || Mathf.Abs(data.Trasversal - lane) > 0.3f)
				continue;
			float gap = data.TrackPosition - here;
			if (gap > from && gap < nearest)
				nearest = gap;
		}
		return nearest;
	}

	protected override float DriveAcceleration(float speed)
	{
		return maxDriveAcceleration * engineTorqueCoeff;
	}

	protected override void ApplyExtraForces(float speed)
	{
		if (engineNitroPower > 0.0f && wheelsOnGround > 0)
			body.AddForce(transform.forward * engineNitroPower * nitroAcceleration * body.mass);
	}

	public Transform GetWheelGraphics(int i)
	{
		return wheelGraphics != null && i < wheelGraphics.Length && wheelGraphics[i] != null ? wheelGraphics[i] : transform;
	}

	public float GetTyreSlide(int i)
	{
		return wheelSlide[i];
	}

	/// <summary>
	/// What wheel i touches (grass off the road's width), null in the air.
	/// </summary>
	public ContactData GetWheelContactProperties(int i)
	{
		if (null == wheelRay || !wheelRay.GetWheelOnGround(i))
			return null;
		RacingManager manager = RacingManager.Instance;
		ContactData.SurfaceType surface = ContactData.SurfaceType.TARMAC;
		if (manager != null && manager.track != null)
		{
			float trackPos, trasversal;
			Vector3 tangent;
			if (manager.track.Project(wheelRay.GetGroundPosition(i), out trackPos, out trasversal, out tangent) != null && Mathf.Abs(trasversal) > 1.0f)
				surface = ContactData.SurfaceType.GRASS;
		}
		contacts[i].TypeOfSurface = surface;
		return contacts[i];
	}

	public Vector3 GetWheelVelocity(int i)
	{
		return null == body || null == wheelRay ? Vector3.zero : body.GetPointVelocity(wheelRay.GetWheelPoint(i));
	}
}
