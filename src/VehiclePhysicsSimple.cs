using UnityEngine;
using DALTETEC.Racing;

/// <summary>
/// A car for traffic and police: a Rigidbody held at ride height by its WheelRay (a spring and damper
/// at each wheel) and driven by Throttle (-1..1: below 0 it brakes, then reverses) and Steering (-1 left
/// .. 1 right, front wheels). The tyres of each axle pull the car's sideways motion there to zero within
/// maxGrip (times the axle's weight), and the drive or brake force gets what grip is left; they push
/// at the height of the centre of mass, so the car neither rolls nor pitches from them.
/// Set up on one GameObject: Rigidbody (mass about 1200; no drag needed), BoxCollider (the body; its
/// bottom above the wheel points' ground clearance), WheelRay (see there), this component (traffic and
/// police also VehicleTrackData, VehicleAIBase, VehicleAISensor, Health, VehicleRestore,
/// MovableLevelObject). The car adds itself to VehiclesManager when it starts. At full throttle it
/// accelerates at traction * 0.1 m/s² (traction 100: 10 m/s²), air drag (airDrag * v²) sets the top speed:
/// the defaults give about 400 km/h, so the police can pace the player; traffic holds its own speed.
/// </summary>
public class VehiclePhysicsSimple : MonoBehaviour, IVehiclePhysics
{
	public float traction			= 100.0f;
	public float maxGripFront		= 1.5f;
	public float maxGripRear		= 1.6f;
	public float brakeDeceleration	= 12.0f;
	public float airDrag			= 0.0008f;
	public float rollingResistance	= 0.3f;
	public float maxReverseSpeed	= 10.0f;
	public float maxSteerAngle		= 30.0f;
	public float steerOverGrip		= 1.5f;
	public float springFrequency	= 1.8f;
	public float springDamping		= 0.6f;
	public float lateralResponse	= 0.5f;

	protected const float Gravity = 9.81f;

	protected Rigidbody body;
	protected WheelRay wheelRay;
	protected float throttle;
	protected float steering;
	protected int wheelsOnGround;
	protected float[] wheelSlide = new float[4];

	public float Throttle
	{
		get { return throttle; }
		set { throttle = Mathf.Clamp(value, -1.0f, 1.0f); }
	}

	public float Steering
	{
		get { return steering; }
		set { steering = Mathf.Clamp(value, -1.0f, 1.0f); }
	}

	/// <summary>
	/// Signed speed along the car's forward, m/s.
	/// </summary>
	public float CurrentSpeed
	{
		get { return null == body ? 0.0f : Vector3.Dot(body.velocity, transform.forward); }
	}

	public Vector3 Velocity
	{
		get { return null == body ? Vector3.zero : body.velocity; }
	}

	protected virtual void Awake()
	{
		body = GetComponent<Rigidbody>();
		wheelRay = GetComponent<WheelRay>();
	}

	protected virtual void Start()
	{
		if (VehiclesManager.Instance != null)
			VehiclesManager.Instance.AddVehicle(gameObject);
	}

	/// <summary>
	/// Clears the controls and stops any spin. The body's velocity is left alone: the cars' Start sends
	/// this on their first frame, after Spawn gave them their starting speed.
	/// </summary>
	public void ResetPhysics()
	{
		throttle = steering = 0.0f;
		if (body != null)
			body.angularVelocity = Vector3.zero;
	}

	/// <summary>
	/// Full steering lock (degrees): maxSteerAngle at low speed, at speed steerOverGrip times the angle
	/// that turns the car as tightly as the front grip allows.
	/// </summary>
	protected float MaxSteerAngle(float speed)
	{
		float v2 = Mathf.Max(0.01f, speed * speed);
		float gripAngle = Mathf.Atan(WheelBase * Mathf.Max(0.1f, maxGripFront) * Gravity / v2) * Mathf.Rad2Deg;
		return Mathf.Min(maxSteerAngle, steerOverGrip * gripAngle);
	}

	protected bool IsFront(int wheel)
	{
		VehiclesManager manager = VehiclesManager.Instance;
		VehiclesManager.WheelsDesc desc = null == manager ? null : manager.GetWheels(gameObject, VehiclesManager.WheelsPosition.FRONT);
		if (null == desc)
			return wheel < wheelRay.positions.Length / 2;
		return wheel >= desc.first && wheel < desc.first + desc.count;
	}

	protected float WheelBase
	{
		get
		{
			float front = 0.0f, rear = 0.0f;
			int frontCount = 0, rearCount = 0;
			for (int i = 0; i < wheelRay.positions.Length; i++)
			{
				if (IsFront(i))
				{
					front += wheelRay.positions[i].z;
					frontCount++;
				}
				else
				{
					rear += wheelRay.positions[i].z;
					rearCount++;
				}
			}
			return Mathf.Max(1.0f, front / Mathf.Max(1, frontCount) - rear / Mathf.Max(1, rearCount));
		}
	}

	/// <summary>
	/// The Steering that turns the car onto a circle through a world point (pure pursuit); full lock
	/// toward a point behind.
	/// </summary>
	public float SteeringTowards(Vector3 target)
	{
		if (null == wheelRay)
			return 0.0f;
		Vector3 local = transform.InverseTransformPoint(target);
		float dist2 = local.x * local.x + local.z * local.z;
		if (dist2 < 0.01f)
			return 0.0f;
		if (local.z < 0.0f)
			return local.x >= 0.0f ? 1.0f : -1.0f;
		float angle = Mathf.Atan(2.0f * local.x / dist2 * WheelBase) * Mathf.Rad2Deg;
		return Mathf.Clamp(angle / MaxSteerAngle(CurrentSpeed), -1.0f, 1.0f);
	}

	/// <summary>
	/// Sets Throttle and Steering before a step (the player's car reads its driver here).
	/// </summary>
	protected virtual void UpdateInputs()
	{
	}

	/// <summary>
	/// Drive acceleration (m/s²) at full throttle.
	/// </summary>
	protected virtual float DriveAcceleration(float speed)
	{
		return traction * 0.1f;
	}

	/// <summary>
	/// Forces that do not go through the tyres (the player's nitro).
	/// </summary>
	protected virtual void ApplyExtraForces(float speed)
	{
	}

	protected float LongitudinalAcceleration(float speed, float dt)
	{
		if ((throttle < 0.0f && speed > 0.5f) || (throttle > 0.0f && speed < -0.5f))
		{
			float stop = Mathf.Abs(speed) / dt;
			return Mathf.Clamp(throttle * brakeDeceleration, -stop, stop);
		}
		if (throttle < 0.0f)
			return speed < -maxReverseSpeed ? 0.0f : throttle * DriveAcceleration(speed) * 0.5f;
		return throttle * DriveAcceleration(speed);
	}

	protected virtual void FixedUpdate()
	{
		if (null == body || null == wheelRay)
			return;
		UpdateInputs();
		wheelRay.Cast();

		float dt = Time.fixedDeltaTime;
		float mass = body.mass;
		int n = wheelRay.positions.Length;
		Vector3 up = transform.up;
		Vector3 forward = transform.forward;
		Vector3 com = body.worldCenterOfMass;

		float omega = 2.0f * Mathf.PI * springFrequency;
		float k = mass / n * omega * omega;
		float c = 2.0f * springDamping * Mathf.Sqrt(k * mass / n);
		Vector3 frontPoint = Vector3.zero, rearPoint = Vector3.zero;
		int frontCount = 0, rearCount = 0, frontOn = 0, rearOn = 0;
		for (int i = 0; i < n; i++)
		{
			bool front = IsFront(i);
			Vector3 p = wheelRay.GetWheelPoint(i);
			if (front)
			{
				frontPoint += p;
				frontCount++;
			}
			else
			{
				rearPoint += p;
				rearCount++;
			}
			if (!wheelRay.GetWheelOnGround(i))
				continue;
			if (front) frontOn++;
			else rearOn++;
			float compression = wheelRay.suspensionLength - wheelRay.GetGroundDistance(i);
			float force = k * compression - c * Vector3.Dot(body.GetPointVelocity(p), up);
			if (force > 0.0f)
				body.AddForceAtPosition(up * force, p);
		}
		wheelsOnGround = frontOn + rearOn;

		float speed = CurrentSpeed;
		float accel = LongitudinalAcceleration(speed, dt);
		float frontSlide = ApplyAxle(frontPoint / Mathf.Max(1, frontCount), frontOn, frontCount, steering * MaxSteerAngle(speed), maxGripFront, accel, com, dt);
		float rearSlide = ApplyAxle(rearPoint / Mathf.Max(1, rearCount), rearOn, rearCount, 0.0f, maxGripRear, accel, com, dt);
		for (int i = 0; i < n && i < wheelSlide.Length; i++)
			wheelSlide[i] = wheelRay.GetWheelOnGround(i) ? (IsFront(i) ? frontSlide : rearSlide) : 0.0f;

		Vector3 v = body.velocity;
		if (wheelsOnGround > 0)
			body.AddForce(-forward * Mathf.Clamp(speed / dt, -rollingResistance, rollingResistance) * mass);
		body.AddForce(-v * v.magnitude * airDrag * mass);
		ApplyExtraForces(speed);
	}

	/// <summary>
	/// The tyre force of one axle; returns how much it slides (0..1).
	/// </summary>
	protected float ApplyAxle(Vector3 point, int onGround, int count, float steerAngle, float grip, float accel, Vector3 com, float dt)
	{
		if (0 == onGround)
			return 0.0f;
		float mass = body.mass;
		Vector3 up = transform.up;
		Vector3 axleForward = Quaternion.AngleAxis(steerAngle, up) * transform.forward;
		Vector3 axleRight = Vector3.Cross(up, axleForward);
		point += up * Vector3.Dot(com - point, up);

		float lateralSpeed = Vector3.Dot(body.GetPointVelocity(point), axleRight);
		float arm = Vector3.Dot(point - com, transform.forward);
		float inertia = Mathf.Max(0.01f, body.inertiaTensor.y);
		float effectiveMass = 1.0f / (1.0f / mass + arm * arm / inertia);
		float share = 0.5f * onGround / count;
		float lateral = -lateralSpeed * effectiveMass * lateralResponse / dt;
		float longitudinal = accel * mass * share;
		float limit = grip * mass * Gravity * share;
		lateral = Mathf.Clamp(lateral, -limit, limit);
		float longitudinalLimit = Mathf.Sqrt(limit * limit - lateral * lateral);
		longitudinal = Mathf.Clamp(longitudinal, -longitudinalLimit, longitudinalLimit);
		body.AddForceAtPosition(axleForward * longitudinal + axleRight * lateral, point);
		return Mathf.Clamp01((Mathf.Abs(lateralSpeed) - 0.5f) / 5.0f);
	}
}
