/*
 * Drives the camera through three states: a slideshow before play, an idle look-around during
 * play, and an end-of-level view. Each state has Enter, Exec and Exit handlers that take a time
 * value. They share stateEnterTime, the saved idle pose and the camera's field of view. The
 * slideshow plays per-level camera clips in a loop until the player starts, then sends
 * StartGameplay to the game manager. The idle state turns the camera from its Awake rotation
 * toward the mouse, optionally blending in a smooth random jitter, and keeps the field of view
 * inside a fixed range. The end state restores the idle pose, waits, then broadcasts GoToReward
 * once.
 */
using System.Collections.Generic;
using UnityEngine;

public class OTR_CameraStates : MonoBehaviour
{
	public Vector3 IdleSourceOffset = new Vector3(0f, 0f, 0f);

	public Vector3 IdleTargetOffset = new Vector3(0f, 0f, 0f);

	public Vector3 IdlePivot = new Vector3(0f, 0f, 0f);

	/// <summary>
	/// Time the current state was entered, or -1 after a reset; the end state will not broadcast
	/// GoToReward while this is not above zero.
	/// </summary>
	protected float stateEnterTime = -1f;

	/// <summary>
	/// Scale applied to the noise offset before it is added to the mouse position; StartCameraNoise
	/// sets it back to 0.35.
	/// </summary>
	protected float noiseFactor = 0.35f;

	/// <summary>
	/// The idle state clamps the field of view to the range minFov to maxFov. Idle and end states
	/// start at maxFov.
	/// </summary>
	protected float maxFov = 47f;

	protected float minFov = 44.5f;

	protected OTR_GameManager gameManager;

	protected OTR_Interface interfaces;

	protected Camera cameraRef;

	/// <summary>
	/// Clip numbers for the current level, appended to "camera_anim_" to form a clip name.
	/// </summary>
	protected int[] slideShowCameras;

	protected int slideShowIdx;

	protected float slideShowEnterTime = -1f;

	protected OTR_SoundsManager soundsManager;

	protected GameObject player;

	protected bool canStart;

	protected bool interfacePlayPressed;

	protected float startRotationX;

	protected float startRotationY;

	private void OnChangeNoiseFactor(float newNoiseFactor)
	{
		noiseFactor = newNoiseFactor;
	}

	protected bool cameraLocked;

	protected bool noiseActive;

	/// <summary>
	/// Control points for the noise curve, filled by StartCameraNoise and read four at a time by
	/// OnIdleCameraExec.
	/// </summary>
	protected List<Vector3> zoomNoiseMap;

	protected float zoomNoiseTime;

	protected int zoomNoiseIndex;

	protected bool actionTaken;

	protected Transform prevTransform;

	protected Transform startTransform;

	protected Vector3 prevIdlePosition;

	protected Quaternion prevIdleRotation;

	protected Transform secondCameraTransform;

	protected Quaternion prevTargetRotation;

	/// <summary>
	/// Builds 40 control points: 30 random offsets in the XY plane with length 0 to 1, plus one
	/// negated sum after every three. Each group of four therefore adds up to zero, for example o0,
	/// o1, o2, -(o0+o1+o2). This keeps the jitter from drifting in one direction.
	/// </summary>
	private void StartCameraNoise()
	{
		noiseActive = true;
		noiseFactor = 0.35f;
		zoomNoiseMap.Clear();
		Vector3 a = new Vector3(0f, 0f, 0f);
		for (int i = 0; i < 30; i++)
		{
			if (i > 0 && i % 3 == 0)
			{
				zoomNoiseMap.Add(-a);
				a = new Vector3(0f, 0f, 0f);
			}
			Vector3 offset = Random.onUnitSphere;
			offset.z = 0f;
			offset.Normalize();
			offset = offset * Random.Range(0f, 100f) * 0.01f;
			zoomNoiseMap.Add(offset);
			a += offset;
		}
		zoomNoiseMap.Add(-a);
		zoomNoiseTime = 0f;
		zoomNoiseIndex = 0;
	}

	private void StopCameraNoise()
	{
		noiseActive = false;
	}

	/// <summary>
	/// Clearing stateEnterTime to -1 keeps a pending end state from broadcasting GoToReward.
	/// </summary>
	private void OnReset()
	{
		animation.Stop();
		stateEnterTime = -1f;
		prevTransform = startTransform;
		UnityEngine.Screen.showCursor = true;
	}

	private void SetSecondCameraTransform(Transform newTransform)
	{
		secondCameraTransform = newTransform;
	}

	private void OnInterfacePlayPressed()
	{
		interfacePlayPressed = true;
	}

	private void LockCamera()
	{
		cameraLocked = true;
	}

	private void UnlockCamera()
	{
		cameraLocked = false;
	}

	private float MyCube(float num)
	{
		return num * num * num;
	}

	/// <summary>
	/// Cubic Bezier in Bernstein form: t=0 gives a, t=1 gives d, and t=0.5 gives (a+3b+3c+d)/8.
	/// Because the weights add up to one, the result stays inside the hull of the four points.
	/// </summary>
	private Vector3 CubicInt(Vector3 a, Vector3 b, Vector3 c, Vector3 d, float t)
	{
		float u = 1f - t;
		return a * MyCube(u) + b * 3f * u * u * t + c * 3f * t * t * u + d * MyCube(t);
	}

	/// <summary>
	/// Unfreezes all 20 clips at speed 0.6 and replays the current one. It sets canStart so that
	/// OnSlideshowCameraExec begins to run.
	/// </summary>
	private void StartSlideShow()
	{
		for (int i = 0; i <= 19; i++)
		{
			animation["camera_anim_" + (i + 1)].speed = 0.6f;
		}
		animation.Play("camera_anim_" + slideShowCameras[slideShowIdx]);
		canStart = true;
	}

	/// <summary>
	/// Every clip camera_anim_1 to camera_anim_20 must exist, because each one is indexed by name.
	/// </summary>
	public void OnSlideshowCameraEnter(float time)
	{
		UnityEngine.Debug.Log("SlideShowCamera enter");
		animation.Stop();
		canStart = false;
		stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
		// A level name outside level_1 to level_10 leaves slideShowCameras unchanged from its
		// previous value. On the first entry that value is null.
		switch (Application.loadedLevelName)
		{
		case "level_1":
			slideShowCameras = new int[2] { 1, 2 };
			break;
		case "level_2":
			slideShowCameras = new int[2] { 3, 4 };
			break;
		case "level_3":
			slideShowCameras = new int[2] { 5, 6 };
			break;
		case "level_4":
			slideShowCameras = new int[2] { 7, 8 };
			break;
		case "level_5":
			slideShowCameras = new int[2] { 9, 10 };
			break;
		case "level_6":
			slideShowCameras = new int[2] { 11, 12 };
			break;
		case "level_7":
			slideShowCameras = new int[2] { 13, 14 };
			break;
		case "level_8":
			slideShowCameras = new int[2] { 15, 16 };
			break;
		case "level_9":
			slideShowCameras = new int[2] { 17, 18 };
			break;
		case "level_10":
			slideShowCameras = new int[2] { 19, 20 };
			break;
		}
		slideShowIdx = 0;
		// At speed 0, Play followed by Sample shows the first frame of the first clip frozen,
		// until StartSlideShow sets the speed.
		for (int i = 0; i <= 19; i++)
		{
			animation["camera_anim_" + (i + 1)].speed = 0f;
		}
		animation.Play("camera_anim_" + slideShowCameras[slideShowIdx]);
		animation.Sample();
		interfacePlayPressed = false;
		UnityEngine.Screen.showCursor = true;
		slideShowEnterTime = TimeManager.Instance.MasterSource.TotalTime;
	}

	public void OnSlideshowCameraExec(float time)
	{
		if (!canStart || TimeManager.Instance.MasterSource.IsPaused)
		{
			return;
		}
		// Near the end of a clip, the next clip in the level's list starts, wrapping to the first.
		// For example, level_3 alternates clips 5 and 6.
		if (animation["camera_anim_" + slideShowCameras[slideShowIdx]].normalizedTime >= 0.995f)
		{
			slideShowIdx++;
			if (slideShowIdx >= slideShowCameras.Length)
			{
				slideShowIdx = 0;
			}
			animation.Play("camera_anim_" + slideShowCameras[slideShowIdx]);
		}
		// Mouse coordinates start at the bottom-left, so inCorner is a 149 by 36 pixel area in the
		// bottom-left corner of the screen.
		bool inCorner = Input.mousePosition.y < 36f && Input.mousePosition.x < 149f;
		// A click starts play only after 0.2 s in this state, only outside level_1 and level_9,
		// and only outside the corner. The space key or the interface play button starts play in
		// any level.
		bool clickToStart = TimeManager.Instance.MasterSource.TotalTime - slideShowEnterTime > 0.2f && Application.loadedLevelName != "level_1" && Application.loadedLevelName != "level_9" && Input.GetMouseButtonDown(0) && !inCorner;
		if (Input.GetKeyDown("space") || interfacePlayPressed || clickToStart)
		{
			animation.Stop();
			gameManager.SendMessage("StartGameplay");
			interfaces.SendMessage("RemovePopup");
		}
	}

	public void OnSlideshowCameraExit(float time)
	{
	}

	/// <summary>
	/// Calling Exec right away applies the mouse-driven rotation in the same frame that the stored
	/// pose is restored.
	/// </summary>
	public void OnIdleCameraEnter(float time)
	{
		stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
		base.transform.position = prevIdlePosition;
		base.transform.rotation = prevIdleRotation;
		cameraRef.fieldOfView = maxFov;
		OnIdleCameraExec(time);
	}

	public void OnIdleCameraExec(float time)
	{
		// While locked or paused, the rotation and field of view are left as they are and the
		// cursor is shown.
		if (cameraLocked || TimeManager.Instance.MasterSource.IsPaused)
		{
			UnityEngine.Screen.showCursor = true;
			return;
		}
		// The box is the middle 76% of the width and 72% of the height. On a 1000 by 600 screen it
		// runs from x 120 to 880 and from y 84 to 516.
		float centerX = UnityEngine.Screen.width * 0.5f;
		float centerY = UnityEngine.Screen.height * 0.5f;
		float boxRight = UnityEngine.Screen.width * 0.88f;
		float boxLeft = UnityEngine.Screen.width - boxRight;
		float boxTop = UnityEngine.Screen.height * 0.86f;
		float boxBottom = UnityEngine.Screen.height - boxTop;
		float mouseX = Input.mousePosition.x;
		float mouseY = Input.mousePosition.y;
		float deltaTime = TimeManager.Instance.MasterSource.DeltaTime;
		// Each segment lasts 1/1.666, about 0.6 s. Control points can be up to length 3, so with
		// factor 0.35 the mouse moves by at most about 1 pixel.
		if (noiseActive)
		{
			zoomNoiseTime += deltaTime * 1.666f;
			Vector3 noise = CubicInt(zoomNoiseMap[zoomNoiseIndex], zoomNoiseMap[(zoomNoiseIndex + 1) % zoomNoiseMap.Count], zoomNoiseMap[(zoomNoiseIndex + 2) % zoomNoiseMap.Count], zoomNoiseMap[(zoomNoiseIndex + 3) % zoomNoiseMap.Count], Mathf.Clamp(zoomNoiseTime, 0f, 1f));
			mouseX += noise.x * noiseFactor;
			mouseY += noise.y * noiseFactor;
		}
		// Stepping by 3 makes the last point of one segment the first point of the next, so the
		// curve stays continuous. Indices wrap: index 39 uses points 39, 0, 1 and 2.
		if (zoomNoiseTime >= 1.0)
		{
			zoomNoiseTime = 0f;
			zoomNoiseIndex = (zoomNoiseIndex + 3) % zoomNoiseMap.Count;
		}
		// The cursor is hidden only while the (noisy) mouse position is inside the box.
		if (mouseX <= boxRight && mouseX >= boxLeft && mouseY <= boxTop && mouseY >= boxBottom)
		{
			UnityEngine.Screen.showCursor = false;
		}
		else
		{
			UnityEngine.Screen.showCursor = true;
		}
		// Yaw reaches ±30° at the box edge. With a width of 1000 and mouse x 690: 190/380 = 0.5,
		// which gives +15° from startRotationY.
		float offsetX = mouseX - centerX;
		float yawCoef = offsetX / (boxRight - centerX);
		yawCoef = Mathf.Clamp(yawCoef, -1f, 1f);
		float yaw = startRotationY + yawCoef * 30f;
		// Screen y grows upward, so a mouse above the center gives a negative pitch offset, up to
		// 15° at the box top and clamped beyond it.
		float offsetY = centerY - mouseY;
		float pitchCoef = offsetY / (boxTop - centerY);
		pitchCoef = Mathf.Clamp(pitchCoef, -1f, 1f);
		float pitch = startRotationX + pitchCoef * 15f;
		base.transform.rotation = Quaternion.Euler(pitch, yaw, 0f);
		// The field of view widens at 16° per second and is clamped. From 44.5 it reaches 47 in
		// about 0.16 s.
		cameraRef.fieldOfView += deltaTime * 16f;
		cameraRef.fieldOfView = Mathf.Clamp(cameraRef.fieldOfView, minFov, maxFov);
	}

	/// <summary>
	/// The saved pose is restored by the next OnIdleCameraEnter or OnHappyCameraEnter.
	/// </summary>
	public void OnIdleCameraExit(float time)
	{
		prevIdlePosition = base.transform.position;
		prevIdleRotation = base.transform.rotation;
	}

	/// <summary>
	/// Reads gameManager, so OnLevelStarted must have run first.
	/// </summary>
	public void OnHappyCameraEnter(float time)
	{
		UnityEngine.Debug.Log("Happy enter");
		switch (gameManager.GameOverType)
		{
		case OTR_GameManager.GameOverTypes.Finished:
			break;
		case OTR_GameManager.GameOverTypes.Timeout:
			UnityEngine.Debug.Log("MANDO IL FLYIER DI TIMEOUT E VADO AL REWARD NEGATIVO!");
			break;
		}
		base.transform.position = prevIdlePosition;
		base.transform.rotation = prevIdleRotation;
		cameraRef.fieldOfView = maxFov;
		stateEnterTime = TimeManager.Instance.MasterSource.TotalTime;
		actionTaken = false;
		UnityEngine.Screen.showCursor = true;
		// Only a finished level_10 moves the camera to the FinalCameraTransform scene object,
		// which must exist in that case.
		if (Application.loadedLevelName == "level_10" && gameManager.GameOverType == OTR_GameManager.GameOverTypes.Finished)
		{
			base.transform.position = GameObject.Find("FinalCameraTransform").transform.position;
			base.transform.rotation = GameObject.Find("FinalCameraTransform").transform.rotation;
		}
	}

	/// <summary>
	/// In the final case the camera drifts along -x at 0.2 units per second, and the wait grows
	/// from 4.35 s to 6 s. actionTaken makes the broadcast happen once per entry.
	/// </summary>
	public void OnHappyCameraExec(float time)
	{
		float totalTime = TimeManager.Instance.MasterSource.TotalTime;
		float deltaTime = TimeManager.Instance.MasterSource.DeltaTime;
		float waitTime = 4.35f;
		if (Application.loadedLevelName == "level_10" && gameManager.GameOverType == OTR_GameManager.GameOverTypes.Finished)
		{
			base.transform.position -= Vector3.right * deltaTime * 0.2f;
			waitTime = 6f;
		}
		if (totalTime - stateEnterTime > waitTime && !actionTaken && stateEnterTime > 0f)
		{
			actionTaken = true;
			UnityEngine.Debug.Log("GO TO REWARD");
			LevelRoot.Instance.BroadcastMessage("GoToReward");
		}
	}

	public void OnHappyCameraExit(float time)
	{
	}

	/// <summary>
	/// The idle yaw and pitch are offsets from these starting angles. The starting pose also seeds
	/// the first idle and end poses.
	/// </summary>
	private void Awake()
	{
		cameraRef = base.gameObject.GetComponent<Camera>();
		startRotationX = base.transform.localEulerAngles.x;
		startRotationY = base.transform.localEulerAngles.y;
		zoomNoiseMap = new List<Vector3>();
		prevIdlePosition = base.transform.position;
		prevIdleRotation = base.transform.rotation;
	}

	private void Start()
	{
		interfaces = GameObject.FindGameObjectWithTag("Interface").GetComponent<OTR_Interface>();
		player = GameObject.FindGameObjectWithTag("Player");
		soundsManager = GameObject.Find("OTR_SoundsManager").GetComponent<OTR_SoundsManager>();
	}

	/// <summary>
	/// gameManager is looked up only here, so any handler that uses it depends on this message
	/// having arrived.
	/// </summary>
	private void OnLevelStarted()
	{
		gameManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<OTR_GameManager>();
	}
}
