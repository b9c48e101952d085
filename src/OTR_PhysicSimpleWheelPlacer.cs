/*
 * Each frame, lifts a wheel mesh by the average ground distance of its WheelRay rays, clamped to
 * yMin..yMax, and rolls it about local X by how far the vehicle moved.
 */
using UnityEngine;

public class OTR_PhysicSimpleWheelPlacer : MonoBehaviour
{
	public int[] wheelRayIndices;
	public GameObject parentVehicle;
	
	protected VehiclePhysicsSimple vehiclePhysicsSimple;
	protected WheelRay wheelRay;
	protected float wheelRadius;
	protected float restPosY;
	
	protected float wheelDistX;
	protected float inclAngle;
	protected Quaternion inclQ;
	
	public float yMin = 0.25f;
	public float yMax = 0.75f;
	
	void Awake()
	{
		vehiclePhysicsSimple = parentVehicle.GetComponent<VehiclePhysicsSimple>();
		wheelRay = parentVehicle.GetComponent<WheelRay>();
		wheelRadius = ((renderer.bounds.size.y* 0.5f)); 
		restPosY = transform.localPosition.y;
	}
	
	void Start()
	{
		wheelDistX = (wheelRay.positions[wheelRayIndices[0]]-wheelRay.positions[wheelRayIndices[1]]).magnitude;
		inclQ = new Quaternion();
	}
	
	void Update()
	{
		if (null == vehiclePhysicsSimple) return;
		
		float timeDelta = TimeManager.Instance.MasterSource.DeltaTime;
		
		float totalGroundCarDistance = 0;
		for (int i = 0;i<wheelRayIndices.Length; i++)
		{
			totalGroundCarDistance+= wheelRay.GetGroundDistance(wheelRayIndices[i]);		
		}
		
		totalGroundCarDistance /= wheelRayIndices.Length;
		
		// Example: restPosY 0.5, average distance 0.6 and radius 0.35 give 0.25, exactly yMin; any
		// larger distance stays at 0.25. The local X is forced to 0.
		transform.localPosition = new Vector3(0f, Mathf.Clamp(restPosY - totalGroundCarDistance + wheelRadius, yMin, yMax), transform.localPosition.z);

		// Speed times frame time over radius is the roll angle in radians, and AngleAxis expects
		// degrees, hence the ToDegrees factor.
		Quaternion spinQ = Quaternion.AngleAxis(vehiclePhysicsSimple.CurrentSpeed * timeDelta * DALTETEC.Math.DALTETECMath.ToDegrees / wheelRadius, Vector3.right);
		transform.localRotation *= spinQ;
	}
}
