/*
 * Tests the race rules by driving the running game through the World helper. Each section calls
 * World.Start, then usually World.NewGameToRace, before it reads RacingManager, TrafficManager,
 * PoliceManager or other singletons. It places the player with World.Teleport(track position,
 * trasversal, third value) and advances game time with Run, RunUntil or Drive. It then checks
 * components, private fields and the log. World.NoErrors closes each scenario.
 */
using System.Collections.Generic;
using DALTETEC.Racing;
using UnityEngine;
using Xunit;

/// <summary>The race's rules: track, traffic, police, helicopter, special weapon, missiles, traps.</summary>
public class RaceRulesTests
{
	/// <summary>
	/// Checks road geometry from Track.EvaluateAt and the projection VehicleTrackData makes back
	/// onto the road.
	/// </summary>
	[Fact]
	public void TrackEvaluationAndTrackData()
	{
		World.Start();
		World.NewGameToRace();
		Track track = RacingManager.Instance.track;
		Assert.Equal(3000f, track.Length, 1);
		Vector3 pos = Vector3.zero, tangent = Vector3.zero;
		track.EvaluateAt(track.GetRootBranch(), 500f, 0.5f, ~0, ref pos, ref tangent);
		Assert.Equal(new Vector3(4f, 0f, 500f), pos);
		Assert.Equal(Vector3.forward, tangent);
		// The first curve turns 20 degrees to the right over its 400 m, then the road runs straight again.
		track.EvaluateAt(track.GetRootBranch(), 2100f, 0f, ~0, ref pos, ref tangent);
		Assert.Equal(20f, Vector3.Angle(Vector3.forward, tangent), 1);
		Assert.True(tangent.x > 0f);
		Assert.Equal(1f, tangent.magnitude, 4);
		// The center point (trasversal 0) is copied because the next call overwrites pos through
		// its ref argument.
		Vector3 right = pos;
		track.EvaluateAt(track.GetRootBranch(), 2100f, -1f, ~0, ref pos, ref tangent);
		// Trasversal runs from -1 to 1 across the road, so twice the 0-to-(-1) distance gives the
		// 16 m full width.
		Assert.Equal(16f, Vector3.Distance(pos, right) * 2f, 1);
		// A car's track data projects its place back on the road, for the player and a static object alike.
		World.Teleport(2100f, -0.5f, 0f);
		// One short run lets the player's VehicleTrackData update after the jump.
		World.Run(0.1f);
		VehicleTrackData data = World.Player<VehicleTrackData>();
		Assert.Equal(2100f, data.TrackPosition, 0);
		Assert.InRange(data.Trasversal, -0.55f, -0.45f);
		Assert.Equal(20f, Vector3.Angle(Vector3.forward, data.TokenTangent), 1);
		Assert.Equal(Token.TokenType.STRAIGHT, data.Token.type);
		// The Finish object never moves, yet it carries its own track data fixed at 2900 m.
		Assert.Equal(2900f, GameObject.Find("Finish").GetComponent<VehicleTrackData>().TrackPosition, 0);
		World.NoErrors();
	}

	[Fact]
	public void TrafficLanesAndRecycling()
	{
		// Lanes 0 to 3 map to trasversals in 0.5 steps from -0.75 to 0.75; an unknown lane such as
		// 7 gives 0.
		Assert.Equal(new float[] { -0.75f, -0.25f, 0.25f, 0.75f, 0f }, new float[] { TrafficCar.GetTrasversalFromLane(0), TrafficCar.GetTrasversalFromLane(1), TrafficCar.GetTrasversalFromLane(2), TrafficCar.GetTrasversalFromLane(3), TrafficCar.GetTrasversalFromLane(7) });
		// Lanes 0 and 1 run one way (-1) and lanes 2 and 3 the other (+1); lane -1 gives 0.
		Assert.Equal(new float[] { -1f, -1f, 1f, 1f, 0f }, new float[] { TrafficCar.GetDirectionFromLane(0), TrafficCar.GetDirectionFromLane(1), TrafficCar.GetDirectionFromLane(2), TrafficCar.GetDirectionFromLane(3), TrafficCar.GetDirectionFromLane(-1) });
		// Only the outer lanes have a passing lane, the next lane inward (0→1, 3→2); inner lanes
		// give -1.
		Assert.Equal(new int[] { 1, -1, -1, 2, -1 }, new int[] { TrafficCar.GetSurpassLane(0), TrafficCar.GetSurpassLane(1), TrafficCar.GetSurpassLane(2), TrafficCar.GetSurpassLane(3), TrafficCar.GetSurpassLane(4) });
		// The inverse mapping: inner lanes fall back to their outer lane (1→0, 2→3), and other
		// lanes give -1.
		Assert.Equal(new int[] { -1, 0, 3, -1, -1 }, new int[] { TrafficCar.GetLowSpeedLane(0), TrafficCar.GetLowSpeedLane(1), TrafficCar.GetLowSpeedLane(2), TrafficCar.GetLowSpeedLane(3), TrafficCar.GetLowSpeedLane(9) });

		// Spawns take the lanes in turn: oncoming cars at the window's far end, same-way cars behind a slow player.
		World.Start();
		World.NewGameToRace();
		// Trasversal 0.75 places the player in lane 3.
		World.Teleport(300f, 0.75f, 0f);
		TrafficManager traffic = TrafficManager.Instance;
		Dictionary<TrafficCar, float> spawned = new Dictionary<TrafficCar, float>();
		List<float> lanes = new List<float>();
		World.RunUntil(delegate
		{
			foreach (TrafficCar car in World.Active<TrafficCar>())
			{
				float at;
				// A pooled car reused later gets a new spawnTime, so it counts again. Cars already
				// recorded at that spawnTime, or spawned over 0.05 s ago, are skipped, so only
				// fresh spawns are measured.
				if (spawned.TryGetValue(car, out at) && at == car.spawnTime || World.Now - car.spawnTime > 0.05f)
					continue;
				spawned[car] = car.spawnTime;
				lanes.Add(car.GetComponent<VehicleTrackData>().Trasversal);
				// Same-direction cars are expected at 0.95 of the window's near edge and oncoming
				// cars at its far edge.
				float from = car.TrackPosition - World.TrackPos, expected = car.Direction > 0f ? traffic.trackPosRangeMin * 0.95f : traffic.trackPosRangeMax;
				// A spawn passes if it is within 2 m of that place, or up to 150 m beyond it on
				// the side the car's direction points to.
				Assert.True(Mathf.Abs(from - expected) < 2f || (from - expected) * car.Direction > 0f && Mathf.Abs(from - expected) < 150f, car.name + " spawned at " + from);
			}
			return lanes.Count >= 4;
		}, 20f);
		Assert.Equal(4, lanes.Count);
		for (int i = 1; i < lanes.Count; i++)
			Assert.Equal(0.5f, Mathf.Repeat(lanes[i] - lanes[i - 1], 2f), 1);

		// A pool asked for more cars than there are prefabs takes the prefabs in turn.
		World.Start();
		// This path enters the race through the menu rather than NewGameToRace. That lets
		// carsCount be changed once TrafficManager exists but before the Race state is reached.
		World.Run(0.5f);
		World.Click("btPlaySP");
		World.Run(1f);
		World.Key("Space");
		Assert.True(World.RunUntil(() => TrafficManager.Instance != null, 5f));
		TrafficManager.Instance.carsCount = Prefabs.Traffic.Length + 2;
		Assert.True(World.RunUntil(() => World.Game.GameState == OTR_GameManager.GameStates.Race, 30f));
		// ClearTraffic returns the whole pool, so its size shows how many cars were built.
		Assert.Equal(Prefabs.Traffic.Length + 2, World.ClearTraffic().Count);

		// Cars left out of the window around the player are recycled once they have lived 3 s, not before.
		World.Start();
		World.NewGameToRace();
		World.Run(2f);
		TrafficManager manager = TrafficManager.Instance;
		// The 0.1 s margin keeps only cars that are clearly past carMinLifeTime.
		List<TrafficCar> old = new List<TrafficCar>(System.Array.FindAll(World.Active<TrafficCar>(), c => World.Now - c.spawnTime > manager.carMinLifeTime + 0.1f));
		Assert.NotEmpty(old);
		// A 600 m jump leaves every existing car outside the window around the player.
		World.Teleport(World.TrackPos + 600f, 0.75f, 0f);
		World.Run(0.06f);
		foreach (TrafficCar car in old)
			Assert.False(car.used || car.gameObject.active);
		foreach (TrafficCar car in World.Active<TrafficCar>())
		{
			float at = car.TrackPosition - World.TrackPos;
			// Any car still active must be either too young to recycle or inside the
			// [trackPosRangeMin, trackPosRangeMax] window.
			Assert.True(World.Now - car.spawnTime <= manager.carMinLifeTime + 0.1f || at >= manager.trackPosRangeMin && at <= manager.trackPosRangeMax, car.name + " at " + at);
		}
		World.NoErrors();
	}

	[Fact]
	public void FasterTrafficFollowsASlowerCarAndPassesOnceTheNextLaneIsFree()
	{
		World.Start();
		World.NewGameToRace();
		// The road is emptied and the pool returned, so the test places every car itself.
		List<TrafficCar> pool = World.ClearTraffic();
		// The window's far edge is set to 1000 m.
		TrafficManager.Instance.trackPosRangeMax = 1000f;
		// The player sits in lane 0, away from the lanes under test.
		World.Teleport(300f, -0.75f, 0f);
		// The outer lane: a 90 km/h car with a 150 km/h one behind it, and the lane beside that one taken.
		TrafficCar front = World.SpawnTraffic(pool[0], 3, 420f, 90f), rear = World.SpawnTraffic(pool[1], 3, 380f, 150f);
		// This car takes lane 2, the only passing lane for lane 3, and sits 7 m behind the rear
		// car.
		TrafficCar beside = World.SpawnTraffic(pool[3], 2, 373f, 90f);
		World.Run(6f);
		float frontSpeed = front.GetComponent<VehiclePhysicsSimple>().CurrentSpeed, rearSpeed = rear.GetComponent<VehiclePhysicsSimple>().CurrentSpeed;
		// After 6 s the rear car has matched the front one's speed exactly, still more than 8 m
		// back and still in lane 3.
		Assert.Equal(90f * VehicleUtils.ToMetersPerSecs, frontSpeed, 3);
		Assert.Equal(frontSpeed, rearSpeed, 4);
		Assert.True(front.TrackPosition - rear.TrackPosition > 8f);
		Assert.InRange(rear.trackData.Trasversal, 0.7f, 0.8f);
		Assert.DoesNotContain("canSurpass 2", World.Log);
		// The lane beside comes free: it pulls out and goes past.
		beside.used = false;
		beside.gameObject.SetActiveRecursively(false);
		Assert.True(World.RunUntil(() => rear.TrackPosition > front.TrackPosition + 5f, 8f));
		Assert.Contains("canSurpass 2", World.Log);
		// Once past, the rear car is found near 0.25, lane 2's trasversal, and it has taken no
		// damage.
		Assert.InRange(rear.trackData.Trasversal, 0.2f, 0.3f);
		Assert.Equal(100f, rear.GetComponent<Health>().Energy);
		World.NoErrors();
	}

	[Fact]
	public void PoliceStagesSpawnBehindAndRetire()
	{
		World.Start();
		World.NewGameToRace();
		PoliceManager.SpawnSetup[] stages = PoliceManager.Instance.spawnSetupData;
		float length = RacingManager.Instance.track.Length;
		// Stages advance one per spawn tick, however far the player jumps; the last, at the road's end, is never reached.
		World.Teleport(length * stages[stages.Length - 2].trackPositionPerc + 20f, 0.75f, 50f);
		World.Run(0.05f);
		int count = World.Log.FindAll(l => l.StartsWith("*-*-*-**-**-* ")).Count;
		World.Run(0.7f);
		// Within 0.7 s at most one more stage line is logged, so a long jump does not skip stages
		// in one tick.
		Assert.True(World.Log.FindAll(l => l.StartsWith("*-*-*-**-**-* ")).Count <= count + 1);
		// The predicate never returns true, so Drive simply runs the full 4 s.
		World.Drive(() => false, 4f);
		Assert.Equal(stages.Length - 1, World.Log.FindAll(l => l.StartsWith("*-*-*-**-**-* ")).Count);
		// The stage numbered stages.Length, the last one, must never appear.
		Assert.DoesNotContain("*-*-*-**-**-* " + stages.Length + " ", World.Logged);
		// Each car comes in behind the player.
		HashSet<PoliceAI> seen = new HashSet<PoliceAI>();
		World.Drive(delegate
		{
			foreach (PoliceAI police in World.Active<PoliceAI>())
				if (seen.Add(police) && World.Now - police.spawnTime < 0.05f)
					Assert.InRange(World.TrackPos - police.GetComponent<VehicleTrackData>().TrackPosition, 10f, 60f);
			return false;
		}, 6f);
		Assert.NotEmpty(seen);
		// Left 40 m behind after their 4 s, they are retired.
		World.Teleport(World.TrackPos + 300f, 0.75f, 50f);
		World.Run(0.1f);
		foreach (PoliceAI police in World.Active<PoliceAI>())
			Assert.True(World.Now - police.spawnTime < PoliceManager.Instance.carMinLifeTime + 0.2f, police.name + " not retired");

		// A setup of a single stage applies it once the player passes it.
		World.Start();
		World.NewGameToRace();
		// A single stage at 10 % of the road allows one base1 car and nothing else.
		PoliceManager.SpawnSetup only = new PoliceManager.SpawnSetup();
		only.trackPositionPerc = 0.1f;
		only.base1 = 1;
		PoliceManager.Instance.spawnSetupData = new PoliceManager.SpawnSetup[] { only };
		World.Teleport(length * 0.15f, 0.75f, 50f);
		World.Drive(() => World.Logged.Contains("SPAWN BASE1"), 3f);
		// The stage line records the limits the setup gave it.
		Assert.Contains("*-*-*-**-**-* 1 maxBase1 1 maxBase2 0 maxShooter 0 maxKamikaze 0", World.Log);
		Assert.Single(World.Active<PoliceAI>());
		World.NoErrors();
	}

	[Fact]
	public void KamikazeSlidesTowardAPlayerOnItsLowerSide()
	{
		World.Start();
		World.NewGameToRace();
		World.ClearTraffic();
		// Calls the non-public instance method SpawnPolice through reflection to create a kamikaze
		// car directly.
		typeof(PoliceManager).GetMethod("SpawnPolice", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(PoliceManager.Instance, new object[] { PoliceManager.PoliceType.KAMIKAZE });
		PoliceAI kamikaze = World.Active<PoliceAI>()[0];
		VehicleTrackData track = kamikaze.GetComponent<VehicleTrackData>();
		// Sideways across the road just ahead of the player, who is on its lower-trasversal side.
		World.Teleport(track.TrackPosition - 12f, track.Trasversal - 0.5f, 0f);
		// Sets the private fields the kamikaze reads: its start time, handbrake done, and a target
		// trasversal 0.3 below its own.
		World.Set(kamikaze, "kamikazeTime", World.Now);
		World.Set(kamikaze, "kamikazeHandbrakeDone", true);
		World.Set(kamikaze, "kamikazeTrasv", track.Trasversal - 0.3f);
		World.Run(0.02f);
		// After one 0.02 s step its traction has been raised above 100.
		Assert.True(kamikaze.GetComponent<VehiclePhysicsSimple>().traction > 100f);
		World.NoErrors();
	}

	[Fact]
	public void HelicopterComesAtItsPlaceAndLeaves()
	{
		World.Start();
		World.NewGameToRace();
		Helicopter helicopter = Helicopter.Instance;
		HelicopterSpawnController spawns = GameObject.FindGameObjectWithTag("SpecificGameManagers").GetComponent<HelicopterSpawnController>();
		HelicopterSpawnController.SpawnInfo first = spawns.spawnInfos[0];
		Assert.False(helicopter.Activate);
		// 5 m short of the first spawn place the helicopter stays off, and 1 m past it it turns
		// on, logging the spawn once.
		World.Teleport(first.trackpos - 5f, 0.75f, 0f);
		World.Run(0.1f);
		Assert.False(helicopter.Activate);
		World.Teleport(first.trackpos + 1f, 0.75f, 0f);
		World.Run(0.1f);
		Assert.True(helicopter.Activate);
		Assert.Single(World.Log.FindAll(l => l == "HELICOPTER SPAWNED"));
		Assert.Equal(first.timeLenght, helicopter.TimeLenght);
		// Outliving its timeLenght by 1 s does not switch it off while the player is still near.
		World.Run(first.timeLenght + 1f);
		Assert.True(helicopter.Activate);
		// It turns off once the player is 400 m ahead.
		World.Teleport(first.trackpos + 400f, 0.75f, 0f);
		World.Run(0.2f);
		Assert.False(helicopter.Activate);
		World.NoErrors();
	}

	[Fact]
	public void SpecialWeaponChargeAndFiringRules()
	{
		World.Start();
		World.NewGameToRace();
		GameObject car = World.Car;
		OTR_SpecialWeaponTrigger weapon = World.Player<OTR_SpecialWeaponTrigger>();
		float charge = weapon.GetRechargePercentage();
		World.Run(2f);
		// Charge rises 0.1 / rechargeTime per second. For example, with rechargeTime 4 it gains
		// 0.05 in 2 s.
		Assert.Equal(charge + 2f * 0.1f / weapon.rechargeTime, weapon.GetRechargePercentage(), 2);
		// X does not fire with a partial charge.
		World.Key("X");
		Assert.Null(GameObject.Find("energyWave(Clone)"));
		// A bonus fills it at once; then only the player (not its AI), an enabled weapon and X fire it.
		car.SendMessage("SpecialWeaponBonusGrabbed");
		World.Run(0.04f);
		Assert.Equal(1f, weapon.GetRechargePercentage());
		Assert.NotEmpty(World.Playing("weapon_reload"));
		Assert.NotEmpty(World.Playing("weapon_ready"));
		weapon.IsPlayerAiEnabled(true);
		World.Key("X");
		Assert.Null(GameObject.Find("energyWave(Clone)"));
		weapon.IsPlayerAiEnabled(false);
		car.SendMessage("DisableWeapon");
		World.Key("X");
		Assert.Null(GameObject.Find("energyWave(Clone)"));
		car.SendMessage("EnableWeapon");
		World.Key("X");
		Assert.NotNull(GameObject.Find("energyWave(Clone)"));
		Assert.NotEmpty(World.Playing("weapon"));
		// Firing empties the charge.
		Assert.Equal(0f, weapon.GetRechargePercentage(), 2);
		// The wave rides with the car and grows on the ground plane.
		Transform wave = GameObject.Find("energyWave(Clone)").transform;
		World.Run(0.5f);
		Assert.True(Vector3.Distance(wave.position, car.transform.position) < 2f);
		World.Run(0.5f);
		// One second after firing, the wave's x scale is between 3 and 3.6 while its y scale stays
		// 1; by 1.6 s the wave is gone.
		Assert.InRange(wave.localScale.x, 3f, 3.6f);
		Assert.Equal(1f, wave.localScale.y);
		World.Run(0.6f);
		Assert.Null(GameObject.Find("energyWave(Clone)"));
		// A locked reload keeps it empty.
		car.SendMessage("LockWeaponReload");
		charge = weapon.GetRechargePercentage();
		World.Run(2f);
		Assert.Equal(charge, weapon.GetRechargePercentage());
		car.SendMessage("UnlockWeaponReload");
		// From empty, a full charge takes 1 / (0.1 / rechargeTime) = rechargeTime × 10 seconds,
		// plus a 0.1 s margin.
		World.Run(weapon.rechargeTime * 10f + 0.1f);
		Assert.Equal(1f, weapon.GetRechargePercentage());
		World.NoErrors();
	}

	[Fact]
	public void MissileLauncherReloadAndAmmo()
	{
		World.Start();
		World.NewGameToRace();
		// The launcher is built on a new object 30 m above the car.
		MissileLauncher launcher = new GameObject("launcher").AddComponent<MissileLauncher>();
		launcher.transform.position = World.Car.transform.position + new Vector3(0f, 30f, 0f);
		launcher.missileSource = Prefabs.Missile;
		launcher.reloadTime = 2f;
		launcher.ammoCount = 2;
		Assert.True(launcher.CanFire(World.Now));
		Missile missile = launcher.Fire();
		Assert.NotNull(missile);
		Assert.Equal(launcher.damage, missile.Damage);
		// 1.9 s is still inside the 2 s reload, so CanFire is false and Fire returns null.
		Assert.False(launcher.CanFire(World.Now + 1.9f));
		Assert.Null(launcher.Fire());
		World.Run(2.1f);
		Assert.True(launcher.CanFire(World.Now));
		Assert.NotNull(launcher.Fire());
		World.Run(2.1f);
		// After two shots ammo is 0, and Fire returns null even with the reload done.
		Assert.Null(launcher.Fire());
		Assert.Equal(0, launcher.ammoCount);
		// With ammo -1 the launcher fires and the count stays at -1.
		launcher.ammoCount = -1;
		Assert.NotNull(launcher.Fire());
		Assert.Equal(-1, launcher.ammoCount);
		World.NoErrors();
	}

	[Fact]
	public void TrapWrecksWhatIsUnderItAtHalfway()
	{
		World.Start();
		World.NewGameToRace();
		GameObject trap = GameObject.Find("trap_go");
		// Builds a test body with a Rigidbody, a BoxCollider and Health, so the trap has something
		// to wreck.
		Rigidbody Dummy(string name, Vector3 at)
		{
			GameObject go = new GameObject(name);
			go.transform.position = at;
			Rigidbody body = go.AddComponent<Rigidbody>();
			go.AddComponent<BoxCollider>();
			go.AddComponent<Health>();
			return body;
		}
		Vector3 under = trap.transform.position;
		// Three bodies: one under the trap, one 3 m to its right, and one 3 m to its left named
		// veh_chassis_rb.
		Rigidbody early = Dummy("early", under), leaving = Dummy("leaving", under + Vector3.right * 3f), player = Dummy("veh_chassis_rb", under - Vector3.right * 3f);
		// The trap and the bonuses ignore the car while its AI drives.
		World.Car.SendMessage("SetAIEnabled", true);
		World.Teleport(1195f, 0.25f, 30f);
		World.Run(4f);
		Assert.Equal((int)GameCamera.States.FollowVehicle, GameCamera.Instance.State);
		Assert.Equal(0, World.Game.Score);
		World.Car.SendMessage("SetAIEnabled", false);
		World.Teleport(1290f, 0.75f, 30f);
		Assert.True(World.RunUntil(() => GameCamera.Instance.State == (int)GameCamera.States.TrapCam, 2f));
		// Both the body and its transform are moved 50 m up, taking this one out of the trap
		// before it falls.
		leaving.position = leaving.transform.position = under + Vector3.up * 50f;
		World.Run(0.5f);
		// At 0.5 s nothing is wrecked yet; by 1.7 s the body still under the trap is at 0, while
		// the lifted one and veh_chassis_rb keep 100.
		Assert.Equal(100f, early.GetComponent<Health>().Energy);
		World.Run(1.2f);
		Assert.Equal(0f, early.GetComponent<Health>().Energy);
		Assert.Equal(100f, leaving.GetComponent<Health>().Energy);
		Assert.Equal(100f, player.GetComponent<Health>().Energy);
		// After halfway what comes in is wrecked at once.
		Rigidbody late = Dummy("late", under + Vector3.forward * 20f);
		late.velocity = new Vector3(0f, 0f, -20f);
		World.Run(0.4f);
		Assert.Equal(0f, late.GetComponent<Health>().Energy);
		World.NoErrors();

		// The last level's final trap holds its shot 10 s instead of 2.5.
		string prefs = System.IO.Directory.CreateTempSubdirectory("gametest").FullName;
		System.IO.File.WriteAllText(System.IO.Path.Combine(prefs, "prefs.txt"), "cl=9\ntutorialShown=1\n");
		World.Start(prefs: prefs);
		World.NewGameToRace("btContinueSP");
		Assert.Equal(TrapBehaviour.TrapType.Final, GameObject.Find("trap_go").GetComponent<TrapBehaviour>().trapType);
		World.Teleport(1290f, 0.75f, 30f);
		Assert.True(World.RunUntil(() => GameCamera.Instance.State == (int)GameCamera.States.TrapCam, 2f));
		// The trap camera still holds at 9.5 s and has returned to following the car by 10.2 s,
		// which matches the 10 s hold.
		World.Run(9.5f);
		Assert.Equal((int)GameCamera.States.TrapCam, GameCamera.Instance.State);
		World.Run(0.7f);
		Assert.Equal((int)GameCamera.States.FollowVehicle, GameCamera.Instance.State);
		World.NoErrors();
	}
}
