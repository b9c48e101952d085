using System;
using System.Collections.Generic;
using System.Text;
using pumpkin.display;
using pumpkin.swf;
using UnityEngine;

/// <summary>
/// The engine player's part, reusable by the program and by tests: registers the scenes, loads the
/// start scene, steps frames of 0.02 s (no sleeping), feeds input and tells the game's state as text.
/// </summary>
public static class GameHost
{
	public const float FrameTime = 0.02f;

	static readonly string[] pages = { "Void", "Loading", "StartPage", "IngamePage", "RewardPage", "NegRewardPage", "FinalRewardPage", "EmptyPage" };

	/// <summary>
	/// A new world at the start page's scene: prefs kept in prefsFolder, the player's language (null:
	/// the setting as it is), the random seed (null: unseeded).
	/// </summary>
	public static void Start(string prefsFolder, string language, int? seed)
	{
		// A world before this one ends as a scene does (OnDestroy clears the scripts' singletons).
		foreach (GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
			if (go != null && go.transform.parent == null)
				UnityEngine.Object.DestroyImmediate(go);
		Localizations.Instance.listeners.Clear();
		EngineHost.Reset();
		EngineHost.PrefsFolder = prefsFolder;
		if (language != null)
			Environment.SetEnvironmentVariable(Localizations.LanguageVariable, language);
		if (seed.HasValue)
			UnityEngine.Random.seed = seed.Value;
		Prefabs.Build();
		EngineHost.RegisterScene(FrontEndBuilder.SceneName, FrontEndBuilder.Build);
		EngineHost.RegisterScene("empty_scene", LevelBuilder.BuildEmpty);
		for (int i = 1; i <= LevelBuilder.Levels; i++)
		{
			int level = i;
			EngineHost.RegisterScene("level_" + i, delegate { LevelBuilder.Build(level); });
		}
		EngineHost.LoadScene(FrontEndBuilder.SceneName);
	}

	/// <summary>Runs frames for that many simulated seconds.</summary>
	public static void Run(float seconds)
	{
		int frames = Mathf.RoundToInt(seconds / FrameTime);
		for (int i = 0; i < frames; i++)
			EngineHost.Step();
	}

	/// <summary>Holds an input axis ("Vertical", "Horizontal") at a value.</summary>
	public static void SetAxis(string axis, float value)
	{
		EngineHost.SetAxis(axis, value);
	}

	/// <summary>Presses a key for the next frame (KeyCode name, e.g. Space, X, P).</summary>
	public static void Press(string key)
	{
		EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), key, true));
	}

	/// <summary>Clicks the first visible clip of that name on the stage; false when there is none.</summary>
	public static bool Click(string clip)
	{
		return Stage.Click(clip);
	}

	public static Stage Stage
	{
		get { return MovieClipOverlayCameraBehaviour.instance.stage; }
	}

	public static OTR_Interface Interface
	{
		get { return Find<OTR_Interface>("Interface"); }
	}

	public static OTR_GameManager GameManager
	{
		get { return Find<OTR_GameManager>("GameManagers"); }
	}

	static T Find<T>(string tag) where T : Component
	{
		GameObject go = GameObject.FindGameObjectWithTag(tag);
		return go == null ? null : go.GetComponent<T>();
	}

	/// <summary>The interface page's name (OTR_Interface.State).</summary>
	public static string Page
	{
		get
		{
			OTR_Interface ui = Interface;
			int state = ui == null ? int.MinValue : ui.State;
			return state >= -2 && state < pages.Length - 2 ? pages[state + 2] : "none";
		}
	}

	/// <summary>
	/// One line of the game's state: page, level, game state, time left, score, energy, weapon charge,
	/// track position, across the road (half widths, + right), heading to the road (degrees, + right), speed, cars.
	/// </summary>
	public static string State()
	{
		StringBuilder sb = new StringBuilder();
		OTR_GameManager gm = GameManager;
		sb.Append("page ").Append(Page).Append(" | scene ").Append(Application.loadedLevelName);
		if (gm != null)
			sb.AppendFormat(" | level {0} | game {1} {2} | time left {3:0.0} | score {4}", gm.LevelId + 1, gm.GameState, gm.GameOverType, gm.GameplayTime, gm.Score);
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		if (player != null)
		{
			Health health = player.GetComponentInChildren<Health>();
			VehiclePhysics car = player.GetComponentInChildren<VehiclePhysics>();
			OTR_SpecialWeaponTrigger weapon = player.GetComponentInChildren<OTR_SpecialWeaponTrigger>();
			VehicleTrackData track = car.GetComponent<VehicleTrackData>();
			Vector3 forward = car.transform.forward, tangent = track.TokenTangent;
			float heading = Mathf.Atan2(forward.x * tangent.z - forward.z * tangent.x, forward.x * tangent.x + forward.z * tangent.z) * Mathf.Rad2Deg;
			sb.AppendFormat(" | energy {0:0} | weapon {1:0}% | track pos {2:0.0} across {3:0.00} heading {4:0} | speed {5:0} km/h", health.Energy, (int)(weapon.GetRechargePercentage() * 100f), track.TrackPosition, track.Trasversal, heading, car.Speed);
			sb.AppendFormat(" | police {0} | traffic {1}", Count<PoliceAI>(), Count<TrafficCar>());
		}
		if (TimeManager.Instance != null && TimeManager.Instance.MasterSource.IsPaused)
			sb.Append(" | paused");
		return sb.ToString();
	}

	static int Count<T>() where T : Component
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(T)).Length;
	}
}
