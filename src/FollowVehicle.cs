using UnityEngine;
using DALTETEC.Math;

/// <summary>
/// The game camera's FollowVehicle state: behind and above the player car, in the car's level frame
/// (its heading, world up), following smoothly. SetupCamInterp blends to other offsets (the
/// end-of-level framing); OnCrash switches to the crash close-up for a crash near the player.
/// </summary>
public class FollowVehicle : MonoBehaviour
{
	/// <summary>Camera position in the car's level frame (x right, y up, z forward).</summary>
	public Vector3 sourceOffset = new Vector3(0.0f, 2.4f, -6.5f);
	/// <summary>Look-at point in the car's level frame.</summary>
	public Vector3 targetOffset = new Vector3(0.0f, 1.0f, 3.0f);
	/// <summary>How fast the camera closes in on its place (per second).</summary>
	public float smoothness = 8.0f;
	public float fieldOfView = 50.0f;
	/// <summary>How fast the view blends in from the previous camera state's (CameraInterpolator).</summary>
	public float interpSpeed = 2.0f;
	/// <summary>Crashes farther than this from the player get no close-up.</summary>
	public float crashCamDistance = 30.0f;

	protected Transform target;
	protected DALTETECVector3 interpSourceFrom;
	protected DALTETECVector3 interpTargetFrom;
	protected DALTETECVector3 interpSourceTo;
	protected DALTETECVector3 interpTargetTo;
	protected float interpStart = -1.0f;
	protected float interpDuration = 0.0f;

	protected Transform FindTarget()
	{
		if (null == target)
		{
			GameObject player = GameObject.FindGameObjectWithTag("Player");
			if (player != null)
				target = player.transform.Find("veh_chassis_rb");
		}
		return target;
	}

	/// <summary>The world point of offset in the car's level frame.</summary>
	protected DALTETECVector3 CarFramePoint(DALTETECVector3 offset)
	{
		DALTETECVector3 forward = target.forward;
		forward.y = 0.0f;
		if (forward.sqrMagnitude < DALTETECMath.SqrEpsilon)
			forward = DALTETECVector3.forward;
		forward.Normalize();
		DALTETECVector3 right = DALTETECVector3.Cross(DALTETECVector3.up, forward);
		return (DALTETECVector3)target.position + right * offset.x + DALTETECVector3.up * offset.y + forward * offset.z;
	}

	protected void CurrentOffsets(float time, out DALTETECVector3 source, out DALTETECVector3 lookAt)
	{
		source = sourceOffset;
		lookAt = targetOffset;
		if (interpStart < 0.0f)
			return;
		float t = interpDuration > 0.0f ? Mathf.Clamp01((time - interpStart) / interpDuration) : 1.0f;
		t = t * t * (3.0f - 2.0f * t);
		source = DALTETECVector3.Lerp(interpSourceFrom, interpSourceTo, t);
		lookAt = DALTETECVector3.Lerp(interpTargetFrom, interpTargetTo, t);
	}

	protected void Place(float time, float blend)
	{
		DALTETECVector3 source, lookAt;
		CurrentOffsets(time, out source, out lookAt);
		DALTETECVector3 wanted = CarFramePoint(source);
		transform.position = DALTETECVector3.Lerp(transform.position, wanted, blend);
		transform.LookAt(CarFramePoint(lookAt), Vector3.up);
	}

	public void OnFollowVehicleEnter(FiniteStateMachine.FSMObject self, float time)
	{
		Debug.Log("OnFollowVehicleEnter");
		interpStart = -1.0f;
		if (null == FindTarget())
			return;
		if (camera != null)
			camera.fieldOfView = fieldOfView;
		Vector3 fromPosition = transform.position;
		Quaternion fromRotation = transform.rotation;
		Place(time, 1.0f);
		// The camera comes from another state's view: the interpolator blends from it.
		CameraInterpolator interpolator = GetComponent<CameraInterpolator>();
		if (interpolator != null)
			interpolator.StartInterpolation(fromPosition, fromRotation, interpSpeed);
	}

	public void OnFollowVehicleExec(FiniteStateMachine.FSMObject self, float time)
	{
		if (null == FindTarget())
			return;
		float delta = TimeManager.Instance.MasterSource.DeltaTime;
		Place(time, 1.0f - Mathf.Exp(-smoothness * delta));
	}

	public void OnFollowVehicleExit(FiniteStateMachine.FSMObject self, float time)
	{
		Debug.Log("OnFollowVehicleExit");
		interpStart = -1.0f;
	}

	/// <summary>
	/// From time on, blends the camera offsets from where they are to sourceOffset/targetOffset (car
	/// level frame) over duration seconds, then holds them.
	/// </summary>
	public void SetupCamInterp(DALTETECVector3 sourceOffset, DALTETECVector3 targetOffset, float time, float duration)
	{
		CurrentOffsets(time, out interpSourceFrom, out interpTargetFrom);
		interpSourceTo = sourceOffset;
		interpTargetTo = targetOffset;
		interpStart = time;
		interpDuration = duration;
	}

	/// <summary>
	/// A car crashed: if it is near the player while the camera follows the player, the crash close-up
	/// shows it, from the side of the player car the crash is on.
	/// </summary>
	public void OnCrash(GameObject crashed, float time)
	{
		if (null == crashed || null == GameCamera.Instance || null == FindTarget())
			return;
		if (GameCamera.Instance.State != (int)GameCamera.States.FollowVehicle)
			return;
		Vector3 local = target.InverseTransformPoint(crashed.transform.position);
		if (local.magnitude > crashCamDistance)
			return;
		SpecialCrashCam crashCam = GetComponent<SpecialCrashCam>();
		if (null == crashCam)
			return;
		if (null == crashCam.target)
			crashCam.target = target;
		crashCam.SetupSpecialCrashCam(CrashType(local), crashed);
		GameCamera.Instance.State = (int)GameCamera.States.SpecialCrashCam;
	}

	/// <summary>
	/// The close-up for a crash at local (player car space): 3 ahead or behind in line with the car;
	/// on the right 1 (behind) or 2 (alongside or ahead); on the left 4 (behind) or 5.
	/// </summary>
	protected static int CrashType(Vector3 local)
	{
		if (Mathf.Abs(local.x) < 0.5f * Mathf.Abs(local.z))
			return 3;
		if (local.x > 0.0f)
			return local.z < 0.0f ? 1 : 2;
		return local.z < 0.0f ? 4 : 5;
	}
}
