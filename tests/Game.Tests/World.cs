using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The tests' start: a new world through GameHost (a fresh prefs folder, the log kept), frames, the
/// screen as text, and the few drives the jobs share (a new game up to the race, holding the lane).
/// </summary>
public static class World
{
	public static readonly List<string> Log = new List<string>();
	public static string Prefs;

	/// <summary>A new world at the start page's scene; prefs: a folder to keep (null: a new one).</summary>
	public static void Start(string language = "en", int seed = 1, string prefs = null)
	{
		Log.Clear();
		EngineHost.Log = Log.Add;
		Prefs = prefs ?? Directory.CreateTempSubdirectory("gametest").FullName;
		GameHost.Start(Prefs, language, seed);
	}

	public static void Run(float seconds)
	{
		GameHost.Run(seconds);
	}

	/// <summary>Runs frames until the condition holds; false when it does not within maxSeconds.</summary>
	public static bool RunUntil(Func<bool> done, float maxSeconds)
	{
		for (float t = 0f; t < maxSeconds; t += GameHost.FrameTime)
		{
			if (done())
				return true;
			EngineHost.Step();
		}
		return done();
	}

	public static void Key(string key)
	{
		GameHost.Press(key);
		EngineHost.Step();
	}

	public static void Click(string clip)
	{
		Assert.True(GameHost.Click(clip), "no visible clip " + clip + " on\n" + Screen);
		EngineHost.Step();
	}

	public static string Screen
	{
		get { return GameHost.Stage.Dump(); }
	}

	public static string Page
	{
		get { return GameHost.Page; }
	}

	public static OTR_GameManager Game
	{
		get { return GameHost.GameManager; }
	}

	/// <summary>Fails with the logged errors (the engine logs a script's exception and goes on) if there were any.</summary>
	public static void NoErrors()
	{
		Assert.True(EngineHost.ErrorCount == 0, string.Join("\n", Log.FindAll(l => l.StartsWith("Error: "))));
	}

	/// <summary>The log since the start, one string (to look for a line).</summary>
	public static string Logged
	{
		get { return string.Join("\n", Log); }
	}

	public static GameObject Car
	{
		get { return GameObject.FindGameObjectWithTag("Player").transform.Find("veh_chassis_rb").gameObject; }
	}

	public static T Player<T>() where T : Component
	{
		return Car.GetComponent<T>();
	}

	/// <summary>From the start page through the briefing (skipped) to the level's race (after ready/go).</summary>
	public static void NewGameToRace(string button = "btPlaySP")
	{
		Run(0.5f);
		Click(button);
		Run(1f);
		Key("Space");
		Assert.True(RunUntil(() => Game.GameState == OTR_GameManager.GameStates.Race, 30f), "no race: " + GameHost.State());
	}

	/// <summary>
	/// Plays new worlds with seeds 1, 2... until play (started at the race of level 1) returns true:
	/// police and traffic can wreck a car driven blind, or spare it.
	/// </summary>
	public static void TrySeeds(Func<bool> play, string what, string prefs = null, string button = "btPlaySP")
	{
		string states = "";
		for (int seed = 1; seed <= 12; seed++)
		{
			Start(seed: seed, prefs: prefs);
			NewGameToRace(button);
			if (play())
				return;
			states += "\nseed " + seed + ": " + GameHost.State();
		}
		Assert.Fail("no seed " + what + ":" + states);
	}

	/// <summary>A new game in level 1 driven on one lane until that outcome; the world is left at its first frame.</summary>
	public static void PlayUntil(OTR_GameManager.GameOverTypes outcome, float lane = 0.75f, float throttle = 1f, string prefs = null)
	{
		TrySeeds(delegate
		{
			Drive(() => Game.GameState != OTR_GameManager.GameStates.Race, 200f, lane, throttle);
			return Game.GameOverType == outcome;
		}, "ended in " + outcome, prefs);
	}

	/// <summary>The active cars of that kind (PoliceAI, TrafficCar...).</summary>
	public static T[] Active<T>() where T : Component
	{
		return Array.ConvertAll(UnityEngine.Object.FindObjectsOfType(typeof(T)), o => (T)o);
	}

	/// <summary>The nearest active car of that kind to the player's car and its distance (null: none).</summary>
	public static T Nearest<T>(out float distance) where T : Component
	{
		T best = null;
		distance = float.MaxValue;
		foreach (T car in Active<T>())
		{
			float d = Vector3.Distance(car.transform.position, Car.transform.position);
			if (d < distance)
			{
				distance = d;
				best = car;
			}
		}
		return best;
	}

	/// <summary>The audio sources playing a clip of that name.</summary>
	public static AudioSource[] Playing(string clip)
	{
		return Array.FindAll(Active<AudioSource>(), s => s.isPlaying && s.clip != null && s.clip.name == clip);
	}

	/// <summary>Puts the player's car on the road at a track position and trasversal, heading down the road at speed (m/s).</summary>
	public static void Teleport(float trackPos, float trasversal = 0.75f, float speed = 30f)
	{
		DALTETEC.Racing.Track track = RacingManager.Instance.track;
		Vector3 pos = Vector3.zero, tangent = Vector3.forward;
		track.EvaluateAt(track.GetRootBranch(), trackPos, trasversal, ~0, ref pos, ref tangent);
		Rigidbody body = Car.rigidbody;
		body.position = Car.transform.position = pos + Vector3.up * 0.6f;
		body.rotation = Car.transform.rotation = Quaternion.LookRotation(tangent);
		body.velocity = tangent * speed;
		body.angularVelocity = Vector3.zero;
	}

	/// <summary>Stops the traffic manager's spawning and takes every pooled car off the road.</summary>
	public static List<TrafficCar> ClearTraffic()
	{
		TrafficManager manager = TrafficManager.Instance;
		manager.spawnDeltaTime = 1000f;
		List<TrafficCar> pool = (List<TrafficCar>)typeof(TrafficManager).GetField("carsPool", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(manager);
		foreach (TrafficCar car in pool)
		{
			car.used = false;
			car.gameObject.SetActiveRecursively(false);
		}
		return pool;
	}

	/// <summary>Puts a pooled traffic car on a lane (0..3) at a track position with a cruise speed (km/h), as TrafficManager does.</summary>
	public static TrafficCar SpawnTraffic(TrafficCar car, int lane, float trackPos, float cruiseKmh)
	{
		TrafficCar.SpawnData data = new TrafficCar.SpawnData();
		data.roadLane = lane;
		data.trackPos = trackPos;
		data.trackBranch = RacingManager.Instance.track.GetRootBranch();
		car.used = true;
		car.spawnTime = Now;
		car.gameObject.SetActiveRecursively(true);
		car.gameObject.BroadcastMessage("Spawn", data);
		Set(car, "cruiseSpeedKmh", cruiseKmh);
		return car;
	}

	/// <summary>Sets a script's protected field (a state the test starts from).</summary>
	public static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}

	/// <summary>The game's clock (TimeManager's master time).</summary>
	public static float Now
	{
		get { return TimeManager.Instance.MasterSource.TotalTime; }
	}

	public static float TrackPos
	{
		get { return Player<VehicleTrackData>().TrackPosition; }
	}

	/// <summary>Holds the throttle and steers to keep the car on a lane (trasversal) while running.</summary>
	public static bool Drive(Func<bool> done, float maxSeconds, float lane = 0.25f, float throttle = 1f)
	{
		VehicleTrackData track = Player<VehicleTrackData>();
		GameHost.SetAxis("Vertical", throttle);
		bool reached = RunUntil(delegate
		{
			Vector3 tangent = track.TokenTangent, forward = track.transform.forward;
			float heading = Vector3.Dot(Vector3.Cross(tangent, forward), Vector3.up);
			GameHost.SetAxis("Horizontal", Mathf.Clamp((lane - track.Trasversal) * 2f - heading * 4f, -1f, 1f));
			return done();
		}, maxSeconds);
		GameHost.SetAxis("Horizontal", 0f);
		GameHost.SetAxis("Vertical", 0f);
		return reached;
	}
}
