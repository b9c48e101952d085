using UnityEngine;

/// <summary>
/// Drives the VehiclePhysicsSimple of its object toward targetPosition at targetSpeed (m/s) while
/// enabled: steers onto the point (pure pursuit), throttles by the speed error and brakes when over the
/// target speed (fully when forceBrake). With cruiseGain above 0 it is a cruise control: within
/// cruiseRange (m/s) of the target it also integrates the speed error into a held throttle, so the car
/// settles on the target speed itself against drag and rolling resistance (traffic). Its owner
/// (TrafficCar, PoliceAI) sets the targets each frame.
/// Set up beside VehiclePhysicsSimple; sensor is the object's VehicleAISensor (added when missing).
/// </summary>
public class VehicleAIBase : MonoBehaviour
{
	public Vector3 targetPosition;
	public float targetSpeed		= 0.0f;
	public bool forceBrake			= false;
	public VehicleAISensor sensor;
	public float speedGain			= 0.5f;
	public float cruiseGain			= 0.0f;
	public float cruiseRange		= 2.0f;

	protected VehiclePhysicsSimple controller;
	protected float cruiseThrottle	= 0.0f;

	void Awake()
	{
		controller = GetComponent<VehiclePhysicsSimple>();
		if (null == sensor)
			sensor = GetComponent<VehicleAISensor>();
		if (null == sensor)
			sensor = gameObject.AddComponent<VehicleAISensor>();
		targetPosition = transform.position + transform.forward * 10.0f;
	}

	public void Reset()
	{
		forceBrake = false;
		targetSpeed = cruiseThrottle = 0.0f;
		targetPosition = transform.position + transform.forward * 10.0f;
		if (controller != null)
			controller.Throttle = controller.Steering = 0.0f;
	}

	public void SetAIEnabled(bool flag)
	{
		enabled = flag;
		if (!flag && controller != null)
			controller.Throttle = controller.Steering = 0.0f;
	}

	void FixedUpdate()
	{
		if (null == controller)
			return;
		float speed = controller.CurrentSpeed;
		if (Mathf.Abs(targetSpeed - speed) < cruiseRange)
			cruiseThrottle = Mathf.Clamp(cruiseThrottle + (targetSpeed - speed) * cruiseGain * Time.fixedDeltaTime, -1.0f, 1.0f);
		float throttle = Mathf.Clamp((targetSpeed - speed) * speedGain + cruiseThrottle, -1.0f, 1.0f);
		if (forceBrake && speed > targetSpeed)
			throttle = -1.0f;
		if (targetSpeed <= 0.5f && speed < 1.0f)
			throttle = 0.0f;
		controller.Throttle = throttle;
		controller.Steering = controller.SteeringTowards(targetPosition);
	}
}
