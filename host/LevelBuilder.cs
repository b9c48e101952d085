using System.Collections.Generic;
using DALTETEC.Racing;
using UnityEngine;

/// <summary>
/// The scenes the Interface loads: "empty_scene" (the off-game backdrop) and level_1..level_10, all
/// from one plain level: under "Root" (LevelRoot) a 3 km road on a big ground box, the Finish near its
/// end, the player car, the cameras, the managers, the helicopter, a trap with its trigger and gate,
/// a ramp, bonuses and a billboard. Levels differ only as the scripts make them differ (the time limit
/// by name, the final scene and final trap on level_10). Objects wake in the order they are made,
/// after their fields are set.
/// </summary>
public static class LevelBuilder
{
	public const int Levels = 10;
	public const float RoadLength = 3000f;

	static Track track;
	static Transform root;

	public static void BuildEmpty()
	{
		Placeholders.Obj("Camera", null, new Vector3(0f, 1f, -10f)).AddComponent<Camera>();
		FrontEndBuilder.BuildUICamera();
	}

	public static void Build(int level)
	{
		Placeholders.pending = new List<GameObject>();
		root = Placeholders.Obj("Root", null, Vector3.zero).transform;
		root.gameObject.AddComponent<LevelRoot>();
		// The ground is the road surface: its name starts with "Ground" and holds "Road", as the scripts'
		// collision handler and spawn checks expect of driving surfaces.
		GameObject ground = Placeholders.Obj("Ground_Road", root, new Vector3(150f, -5f, 1500f));
		ground.AddComponent<BoxCollider>().size = new Vector3(4000f, 10f, 4000f);
		BuildRoad();
		VehiclePhysics player = BuildPlayer();
		BuildManagers(player);
		BuildCamera(player);
		BuildSounds();
		BuildHelicopter(player.gameObject);
		BuildTrap(level == Levels);
		BuildBonuses();
		FrontEndBuilder.BuildUICamera();
		GameObject billboard = Placeholders.Box("Billboard", root, At(500f, 2.2f, 6f), new Vector3(6f, 3f, 0.2f), Prefabs.Glass);
		billboard.AddComponent<BillboardObject>();
		if (level == Levels)
		{
			Transform mark = Placeholders.Obj("FinalCameraTransform", root, new Vector3(8f, 3f, 75f)).transform;
			mark.LookAt(new Vector3(0f, 1f, 60f));
		}
		Placeholders.Wake();
	}

	/// <summary>World point at a track position and trasversal (half road widths), height above the road.</summary>
	static Vector3 At(float trackPos, float trasversal, float height)
	{
		Vector3 pos = Vector3.zero, tangent = Vector3.forward;
		track.EvaluateAt(track.GetRootBranch(), trackPos, trasversal, ~0, ref pos, ref tangent);
		return pos + Vector3.up * height;
	}

	static Quaternion Heading(float trackPos)
	{
		Vector3 pos = Vector3.zero, tangent = Vector3.forward;
		track.EvaluateAt(track.GetRootBranch(), trackPos, 0f, ~0, ref pos, ref tangent);
		return Quaternion.LookRotation(tangent);
	}

	/// <summary>
	/// A 1.6 km straight (where the race starts, the bonuses, trap and ramp are, so a script holding the
	/// throttle meets them), then two gentle curves, 3 km in all; walls by the first straight; Finish at 2.9 km.
	/// </summary>
	static void BuildRoad()
	{
		GameObject road = Placeholders.Obj("Track", root, Vector3.zero);
		track = road.AddComponent<Track>();
		road.AddComponent<BranchNode>();
		float[,] pieces = { { 1600f, 0f }, { 400f, 20f }, { 400f, 0f }, { 400f, -20f }, { 200f, 0f } };
		for (int i = 0; i < pieces.GetLength(0); i++)
		{
			Token token = Placeholders.Obj("Token" + i, road.transform, Vector3.zero).AddComponent<Token>();
			token.length = pieces[i, 0];
			token.angle = Mathf.Abs(pieces[i, 1]);
			token.curveDir = Mathf.Sign(pieces[i, 1]) * (pieces[i, 1] != 0f ? 1f : 0f);
			token.type = pieces[i, 1] != 0f ? Token.TokenType.CURVE : Token.TokenType.STRAIGHT;
		}
		track.Build();
		foreach (float side in new float[] { -1f, 1f })
			Placeholders.Obj(side < 0f ? "Wall_L" : "Wall_R", root, new Vector3(side * 14.5f, 1.5f, 320f)).AddComponent<BoxCollider>().size = new Vector3(1f, 3f, 500f);
		Placeholders.Obj("Finish", root, At(RoadLength - 100f, 0f, 0f)).AddComponent<VehicleTrackData>();
	}

	/// <summary>"Player" holding "veh_chassis_rb" (the car the player scripts drive) and its wheels.</summary>
	static VehiclePhysics BuildPlayer()
	{
		GameObject player = Placeholders.Obj("Player", root, Vector3.zero);
		player.tag = "Player";
		GameObject car = Placeholders.Obj("veh_chassis_rb", player.transform, At(20f, 0.25f, 0.6f));
		car.transform.rotation = Heading(20f);
		car.AddComponent<Rigidbody>().mass = 1200f;
		BoxCollider box = car.AddComponent<BoxCollider>();
		box.size = new Vector3(1.8f, 1.2f, 4.4f);
		box.center = new Vector3(0f, 0.7f, 0f);
		car.AddComponent<WheelRay>().positions = new Vector3[] { new Vector3(-0.8f, 0f, 1.5f), new Vector3(0.8f, 0f, 1.5f), new Vector3(-0.8f, 0f, -1.5f), new Vector3(0.8f, 0f, -1.5f) };
		car.AddComponent<PlayerKeyboardInputs>();
		VehiclePhysics physics = car.AddComponent<VehiclePhysics>();
		car.AddComponent<VehicleTrackData>();
		car.AddComponent<Health>();
		car.AddComponent<VehicleCollisionHandler>();
		PlayerCollisionHandler collisions = car.AddComponent<PlayerCollisionHandler>();
		collisions.debrisSrc = Prefabs.Debris;
		collisions.explSource = Prefabs.Explosion;
		car.AddComponent<PlayerAISignaler>();
		car.AddComponent<OTR_SpecialWeaponTrigger>().rechargeTime = 2f;
		OTR_VehicleSounds sounds = car.AddComponent<OTR_VehicleSounds>();
		sounds.engineClip = Placeholders.Clip("engine", 2f);
		sounds.outOfTrackClip = Placeholders.Clip("out_of_track", 2f);
		sounds.slideClips = Placeholders.Clips("slide", 2, 1f);
		sounds.impactClips = Placeholders.Clips("impact", 3, 0.5f);
		sounds.ricochetClips = Placeholders.Clips("ricochet", 2, 0.3f);
		sounds.nitroStartClip = Placeholders.Clip("nitro_start", 0.5f);
		sounds.nitroLoopClip = Placeholders.Clip("nitro_loop", 1f);
		DamagedSmokeController smoke = car.AddComponent<DamagedSmokeController>();
		smoke.damagedSmokeSource = Prefabs.Smoke;
		smoke.energyThreshold = 40;
		smoke.offsetPos = new Vector3(0f, 1f, 1.8f);
		smoke.rotX = -90f;
		CarMaterials materials = car.AddComponent<CarMaterials>();
		materials.damagedShader = Shader.Find("Damaged");
		materials.damagedTexture = Placeholders.Tex("damaged");
		GameObject body = Placeholders.Box("body", car.transform, new Vector3(0f, 0.7f, 0f), box.size, Prefabs.Body);
		BurnedMat burned = car.AddComponent<BurnedMat>();
		burned.chassis = body.transform;
		burned.defaultMaterial = Prefabs.Body;
		burned.burnedMaterial = Placeholders.Mat("Damaged", "burned");
		ShotSparkles sparkles = car.AddComponent<ShotSparkles>();
		sparkles.placements = new GameObject[] { body };
		sparkles.effectSource = Prefabs.Sparkles;
		Material skid = Placeholders.Mat("Particles/Multiply", "skid_marks");
		for (int i = 0; i < 4; i++)
		{
			Vector3 pos = new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0.3f, i < 2 ? 1.5f : -1.5f);
			OTR_WheelGraphics wheel = Placeholders.Box("wheel_" + i, car.transform, pos, new Vector3(0.3f, 0.7f, 0.7f), Prefabs.Glass).AddComponent<OTR_WheelGraphics>();
			wheel.parentVehicle = car;
			wheel.index = (VehicleUtils.WheelPos)i;
			wheel.smokeParticleSystems = Prefabs.WheelSmoke;
			wheel.polylineMaterial = skid;
		}
		return physics;
	}

	/// <summary>"SpecificGameManagers": the road's manager, the vehicles, traffic, police and helicopter spawns.</summary>
	static void BuildManagers(VehiclePhysics player)
	{
		VehicleTrackData playerTrack = player.GetComponent<VehicleTrackData>();
		GameObject go = Placeholders.Obj("SpecificGameManagers", root, Vector3.zero);
		go.tag = "SpecificGameManagers";
		go.AddComponent<RacingManager>().track = track;
		go.AddComponent<VehiclesManager>();
		go.AddComponent<VehicleCollisionsManager>();
		TrafficManager traffic = go.AddComponent<TrafficManager>();
		traffic.playerTrackData = playerTrack;
		traffic.carPrefabs = Prefabs.Traffic;
		traffic.carsCount = Prefabs.Traffic.Length;
		traffic.trackPosRangeMin = -30f;
		traffic.trackPosRangeMax = 200f;
		PoliceManager police = go.AddComponent<PoliceManager>();
		police.playerRef = player;
		police.playerTrackData = playerTrack;
		police.carPrefabs = Prefabs.Police;
		police.spawnSetupData = Prefabs.PoliceStages();
		HelicopterSpawnController helicopter = go.AddComponent<HelicopterSpawnController>();
		helicopter.spawnInfos.Add(new HelicopterSpawnController.SpawnInfo { trackpos = 800f, startVel = 40f, timeLenght = 30f });
		helicopter.spawnInfos.Add(new HelicopterSpawnController.SpawnInfo { trackpos = 2000f, startVel = 40f, timeLenght = 20f });
	}

	/// <summary>
	/// The main camera with its states (follow, trap, crash, intro shots) and helpers; OTR_CameraStates'
	/// slideshow, idle and happy states (which nothing in the game registers) with its tour clips
	/// camera_anim_1..20.
	/// </summary>
	static void BuildCamera(VehiclePhysics player)
	{
		GameObject cam = Placeholders.Obj("Main Camera", root, player.transform.position + new Vector3(0f, 3f, -8f));
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>().fieldOfView = 50f;
		cam.AddComponent<GameCamera>();
		cam.AddComponent<FollowVehicle>();
		cam.AddComponent<TrapCam>().vehicle = player;
		cam.AddComponent<SpecialCrashCam>().target = player.transform;
		InitialSequenceCam intro = cam.AddComponent<InitialSequenceCam>();
		intro.vehicle = player;
		float[,] shots = { { 5f, 4f, 1.5f, 8f, 0f, 0.5f, 0f, 3f, 2f, 6f, 0f, 0.5f, 0f, 45f }, { 5f, -3f, 0.8f, -6f, 0f, 0.8f, 2f, -4f, 3f, 10f, 0f, 0.8f, 2f, 40f }, { 5f, 0f, 2.5f, -7f, 0f, 1f, 3f, 0f, 2.4f, -6.5f, 0f, 1f, 3f, 50f } };
		for (int i = 0; i < shots.GetLength(0); i++)
		{
			InitialSequenceCam.CameraAnimationData shot = new InitialSequenceCam.CameraAnimationData();
			shot.duration = shots[i, 0];
			shot.camPos = new Vector3(shots[i, 1], shots[i, 2], shots[i, 3]);
			shot.camTarget = new Vector3(shots[i, 4], shots[i, 5], shots[i, 6]);
			shot.camPosTo = new Vector3(shots[i, 7], shots[i, 8], shots[i, 9]);
			shot.camTargetTo = new Vector3(shots[i, 10], shots[i, 11], shots[i, 12]);
			shot.fov = shots[i, 13];
			intro.animationData.Add(shot);
		}
		cam.AddComponent<CameraInterpolator>();
		cam.AddComponent<CameraController>();
		Animation tour = Placeholders.Anim(cam, "camera_anim_1", 8f);
		for (int i = 2; i <= 20; i++)
			tour.AddClip(tour.clip, "camera_anim_" + i);
		cam.AddComponent<OTR_CameraStates>();
	}

	static void BuildSounds()
	{
		OTR_SoundsManager sounds = Placeholders.Obj("OTR_SoundsManager", root, Vector3.zero).AddComponent<OTR_SoundsManager>();
		sounds.hurryUp = Placeholders.Clip("hurry_up", 1.5f);
		sounds.posJingle = Placeholders.Clip("pos_jingle", 3f);
		sounds.negJingle = Placeholders.Clip("neg_jingle", 3f);
		sounds.lifeReload = Placeholders.Clip("life_reload", 1f);
		sounds.weapon = Placeholders.Clip("weapon", 1.5f);
		sounds.weaponReady = Placeholders.Clip("weapon_ready", 1f);
		sounds.weaponReload = Placeholders.Clip("weapon_reload", 1f);
		sounds.bonusMoney = Placeholders.Clip("bonus_money", 0.5f);
		sounds.bonusTime = Placeholders.Clip("bonus_time", 0.5f);
		sounds.bonusEnergy = Placeholders.Clip("bonus_energy", 0.5f);
		sounds.trapActivation = Placeholders.Clip("trap_activation", 2f);
		sounds.ready = Placeholders.Clip("ready", 0.8f);
		sounds.go = Placeholders.Clip("go", 0.8f);
		sounds.energyLow = Placeholders.Clip("energy_low", 1f);
		sounds.explosions = new List<AudioClip>(Placeholders.Clips("explosion", 3, 2f));
	}

	/// <summary>"Helicopter": body "police_copter" with its propellers, two missile launchers and two muzzles.</summary>
	static void BuildHelicopter(GameObject player)
	{
		GameObject heli = Placeholders.Obj("Helicopter", root, new Vector3(0f, 15f, 0f));
		Helicopter helicopter = heli.AddComponent<Helicopter>();
		helicopter.player = player;
		heli.AddComponent<VehicleTrackData>();
		AudioSource rotor = heli.AddComponent<AudioSource>();
		rotor.clip = Placeholders.Clip("helicopter", 3f);
		rotor.loop = true;
		rotor.playOnAwake = false;
		Transform body = Placeholders.Box("police_copter", heli.transform, Vector3.zero, new Vector3(2.5f, 2.5f, 8f), Prefabs.Body).transform;
		Placeholders.Box("MainPropeller", body, new Vector3(0f, 0.7f, 0f), new Vector3(10f, 0.05f, 0.4f), Prefabs.Glass);
		Placeholders.Box("BackPropeller", body, new Vector3(0.2f, 0.3f, -0.5f), new Vector3(0.05f, 1.5f, 0.2f), Prefabs.Glass);
		for (int i = 0; i < 2; i++)
		{
			float x = i == 0 ? -1.5f : 1.5f;
			MissileLauncher launcher = Placeholders.Obj("MissileLauncher" + i, heli.transform, new Vector3(x, -1.5f, 0f)).AddComponent<MissileLauncher>();
			launcher.missileSource = Prefabs.Missile;
			launcher.reloadTime = 3f;
			AudioSource launch = launcher.gameObject.AddComponent<AudioSource>();
			launch.clip = Placeholders.Clip("missile_launch", 1f);
			launch.playOnAwake = false;
			Placeholders.Box("Muzzle" + i, heli.transform, new Vector3(x, -1.5f, 0.5f), Vector3.one * 0.5f, Prefabs.Particle).AddComponent<Muzzle>();
		}
	}

	/// <summary>
	/// The trap over the road at 1.45 km ("trap_go": TrapBehaviour, trigger box, child "trap" with the
	/// "trap_activation" animation, whose event plays the dust emitters through AnimEvents), its TrapTrigger 150 m before (wide, so a car knocked off the road by a script still meets it) with the four camera marks, a trap gate
	/// and a ramp.
	/// </summary>
	static void BuildTrap(bool final)
	{
		Transform traps = Placeholders.Obj("Traps", root, Vector3.zero).transform;
		GameObject trap = Placeholders.Obj("trap_go", traps, At(1450f, 0f, 3f));
		trap.transform.rotation = Heading(1450f);
		TrapBehaviour behaviour = trap.AddComponent<TrapBehaviour>();
		behaviour.trapType = final ? TrapBehaviour.TrapType.Final : TrapBehaviour.TrapType.Overpass;
		BoxCollider zone = trap.AddComponent<BoxCollider>();
		zone.size = new Vector3(18f, 8f, 30f);
		zone.isTrigger = true;
		AudioSource sound = trap.AddComponent<AudioSource>();
		sound.clip = Placeholders.Clip("trap_go", 3f);
		sound.playOnAwake = false;
		GameObject part = Placeholders.Box("trap", trap.transform, new Vector3(0f, 4f, 0f), new Vector3(18f, 1f, 4f), Prefabs.Glass);
		AnimationEvent dust = new AnimationEvent();
		dust.time = 1.5f;
		dust.functionName = "PlayEmitter";
		dust.stringParameter = "Dust";
		Placeholders.Anim(part, "trap_activation", 3f).clip.AddEvent(dust);
		part.AddComponent<AnimEvents>().emitters = new ParticleSystem[] { Placeholders.Particles("DustLeft", part.transform), Placeholders.Particles("DustRight", part.transform) };
		GameObject trigger = Placeholders.Trigger("TrapTrigger", root, At(1300f, 0f, 2f), new Vector3(80f, 4f, 6f));
		trigger.transform.rotation = Heading(1300f);
		TrapTrigger trapTrigger = trigger.AddComponent<TrapTrigger>();
		trapTrigger.trapGo = trap;
		trapTrigger.camSourceStart = Placeholders.Obj("camSourceStart", traps, At(1420f, 2.5f, 4f));
		trapTrigger.camTargetStar = Placeholders.Obj("camTargetStart", traps, At(1440f, 0f, 1f));
		trapTrigger.camSourceEnd = Placeholders.Obj("camSourceEnd", traps, At(1480f, 2.5f, 5f));
		trapTrigger.camTargetEnd = Placeholders.Obj("camTargetEnd", traps, At(1450f, 0f, 2f));
		GameObject gate = Placeholders.Trigger("TrapGate", root, At(1450f, 0f, 2f), new Vector3(18f, 4f, 40f));
		gate.transform.rotation = Heading(1450f);
		gate.AddComponent<TrapGateTrigger>();
		GameObject ramp = Placeholders.Trigger("ramp", root, At(1000f, 0.5f, 1f), new Vector3(8f, 2f, 6f));
		ramp.transform.rotation = Heading(1000f);
		ramp.AddComponent<RampTrigger>();
	}

	/// <summary>Bonuses of each type on the player's lane, under the object tagged "BonusContainer".</summary>
	static void BuildBonuses()
	{
		GameObject container = Placeholders.Obj("Bonuses", root, Vector3.zero);
		container.tag = "BonusContainer";
		Bonus.BonusType[] types = { Bonus.BonusType.MONEY, Bonus.BonusType.ENERGY, Bonus.BonusType.SPECIALWEAPON, Bonus.BonusType.MONEY, Bonus.BonusType.TRAPACTIVATION };
		float[] places = { 750f, 900f, 1050f, 1200f, 1250f };
		for (int i = 0; i < types.Length; i++)
		{
			GameObject bonus = Placeholders.Trigger("Bonus_" + types[i], container.transform, At(places[i], 0.25f, 1f), new Vector3(6f, 3f, 4f));
			bonus.AddComponent<Bonus>().bonusType = types[i];
		}
	}
}
