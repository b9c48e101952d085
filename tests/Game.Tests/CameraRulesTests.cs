using UnityEngine;
using Xunit;

/// <summary>The cameras' rules: the crash close-up's choice and timing, OTR_CameraStates' states when called.</summary>
public class CameraRulesTests
{
	[Fact]
	public void CrashCloseUpSidesRangeAndReturn()
	{
		World.Start();
		World.NewGameToRace();
		World.Teleport(300f, 0.75f, 0f);
		World.Run(0.5f);
		Transform car = World.Car.transform, camera = Camera.mainCamera.transform;
		FollowVehicle follow = camera.GetComponent<FollowVehicle>();
		GameObject crashed = new GameObject("crashed");
		// Behind on the right: camera at (1.3, 0.1, 2) from the car; behind on the left: mirrored; in line: (0, 0.5, 3.2).
		Vector3[] places = { new Vector3(6f, 0f, -4f), new Vector3(-6f, 0f, -4f), new Vector3(0.5f, 0f, 12f) };
		Vector3[] cameras = { new Vector3(1.3f, 0.1f, 2f), new Vector3(-1.3f, 0.1f, 2f), new Vector3(0f, 0.5f, 3.2f) };
		for (int i = 0; i < places.Length; i++)
		{
			Assert.True(World.RunUntil(() => GameCamera.Instance.State == (int)GameCamera.States.FollowVehicle, 3f));
			World.Run(0.6f);
			crashed.transform.position = car.TransformPoint(places[i]);
			follow.OnCrash(crashed, World.Now);
			Assert.Equal((int)GameCamera.States.SpecialCrashCam, GameCamera.Instance.State);
			World.Run(0.02f);
			Assert.True(Vector3.Distance(camera.position, car.TransformPoint(cameras[i])) < 0.3f, "crash " + i + ": " + car.InverseTransformPoint(camera.position));
			Assert.False(World.Player<PlayerKeyboardInputs>().enabled);
		}
		World.Run(1.6f);
		Assert.Equal((int)GameCamera.States.FollowVehicle, GameCamera.Instance.State);
		Assert.True(World.Player<PlayerKeyboardInputs>().enabled);
		crashed.transform.position = car.TransformPoint(new Vector3(0f, 0f, -31f));
		follow.OnCrash(crashed, World.Now);
		Assert.Equal((int)GameCamera.States.FollowVehicle, GameCamera.Instance.State);
		World.NoErrors();
	}

	[Fact]
	public void CameraStatesSlideshowIdleHappy()
	{
		World.Start();
		World.NewGameToRace();
		Camera camera = Camera.mainCamera;
		OTR_CameraStates states = camera.GetComponent<OTR_CameraStates>();
		// The slideshow poses level 1's first tour clip, plays it once started and loops level 1's two clips.
		states.OnSlideshowCameraEnter(0f);
		Assert.True(camera.animation.IsPlaying("camera_anim_1"));
		Assert.Equal(0f, camera.animation["camera_anim_1"].speed);
		camera.SendMessage("StartSlideShow");
		Assert.Equal(0.6f, camera.animation["camera_anim_1"].speed, 3);
		Assert.True(World.RunUntil(delegate { states.OnSlideshowCameraExec(0f); return camera.animation.IsPlaying("camera_anim_2"); }, 15f));
		Assert.True(World.RunUntil(delegate { states.OnSlideshowCameraExec(0f); return camera.animation.IsPlaying("camera_anim_1"); }, 15f));
		// Idle: the mouse turns the camera up to 30 degrees each side, the field of view stays within 44.5..47.
		states.OnIdleCameraEnter(0f);
		EngineHost.SetMousePosition(new Vector3(UnityEngine.Screen.width * 0.5f, UnityEngine.Screen.height * 0.5f, 0f));
		states.OnIdleCameraExec(0f);
		float yaw = camera.transform.eulerAngles.y;
		EngineHost.SetMousePosition(new Vector3(UnityEngine.Screen.width, UnityEngine.Screen.height * 0.5f, 0f));
		states.OnIdleCameraExec(0f);
		Assert.Equal(30f, Mathf.DeltaAngle(yaw, camera.transform.eulerAngles.y), 1);
		Assert.InRange(camera.fieldOfView, 44.5f, 47f);
		// Happy: after 4.35 s it sends the interface to the reward (with no outcome, the start page).
		states.OnHappyCameraEnter(0f);
		Assert.Equal(47f, camera.fieldOfView);
		Assert.True(World.RunUntil(delegate { states.OnHappyCameraExec(0f); return World.Log.Contains("GO TO REWARD"); }, 4.5f));
		Assert.InRange(World.Log.FindAll(l => l == "GO TO REWARD").Count, 1, 1);
		World.Run(0.1f);
		Assert.Equal("StartPage", World.Page);

		// On the last level, once finished, the happy state frames the final scene from FinalCameraTransform and drifts.
		string prefs = System.IO.Directory.CreateTempSubdirectory("gametest").FullName;
		System.IO.File.WriteAllText(System.IO.Path.Combine(prefs, "prefs.txt"), "cl=9\ntutorialShown=1\n");
		World.Start(prefs: prefs);
		World.NewGameToRace("btContinueSP");
		World.Teleport(2895f);
		Assert.True(World.RunUntil(() => World.Game.GameOverType == OTR_GameManager.GameOverTypes.Finished, 1f));
		camera = Camera.mainCamera;
		states = camera.GetComponent<OTR_CameraStates>();
		Transform mark = GameObject.Find("FinalCameraTransform").transform;
		states.OnHappyCameraEnter(0f);
		Assert.Equal(mark.position, camera.transform.position);
		states.OnHappyCameraExec(0f);
		Assert.Equal(mark.position.x - 0.2f * TimeManager.Instance.MasterSource.DeltaTime, camera.transform.position.x, 4);
		World.NoErrors();
	}
}
