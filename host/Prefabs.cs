using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The prefabs the scripts instantiate (cars, effects, weapons), built once per world with
/// EngineHost.BuildPrefab, so they stay out of the scene until cloned into it.
/// </summary>
public static class Prefabs
{
	public static GameObject Explosion, Smoke, WheelSmoke, Sparkles, Missile, Bullseye, EnergyWave;
	public static ParticleSystem Debris;
	/// <summary>The traffic pool: one car per entry (carsCount is their number, so TrafficManager clones each entry once).</summary>
	public static TrafficCar[] Traffic;
	public static PoliceAI[] Police;
	public static Material Body, Glass, Particle;

	/// <summary>Builds every prefab (again, for a new world).</summary>
	public static void Build()
	{
		Body = Placeholders.Mat("Reflective/Specular", "car_body");
		Glass = Placeholders.Mat("Diffuse", "plain");
		Particle = Placeholders.Mat("Particles/Additive", "particle");
		Explosion = EngineHost.BuildPrefab(delegate
		{
			GameObject go = Placeholders.Box("explosion", null, Vector3.zero, Vector3.one, Particle);
			go.AddComponent<Explosion>().particleSource = Placeholders.Particles("explosion_particles", go.transform);
			return go;
		});
		Smoke = EngineHost.BuildPrefab(delegate { return Placeholders.Particles("damaged_smoke", null).gameObject; });
		WheelSmoke = EngineHost.BuildPrefab(delegate { return Placeholders.Particles("wheel_smoke", null).gameObject; });
		Sparkles = EngineHost.BuildPrefab(delegate { return Placeholders.Particles("shot_sparkles", null).gameObject; });
		Debris = EngineHost.BuildPrefab(delegate { return Placeholders.Particles("debris", null).gameObject; }).GetComponent<ParticleSystem>();
		Bullseye = EngineHost.BuildPrefab(delegate
		{
			GameObject go = Placeholders.Obj("bullseye", null, Vector3.zero);
			Placeholders.Box("mark", go.transform, Vector3.zero, new Vector3(1f, 0.02f, 1f), Particle);
			return go;
		});
		EnergyWave = EngineHost.BuildPrefab(delegate
		{
			GameObject go = Placeholders.Box("energyWave", null, Vector3.zero, Vector3.one, null);
			go.GetComponent<MeshRenderer>().sharedMaterials = new Material[]
			{
				Placeholders.Mat("Particles/Additive", "wave_v"), Placeholders.Mat("Particles/Additive", "wave_u"), Placeholders.Mat("Particles/Additive", "wave_glow")
			};
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.size = new Vector3(10f, 2f, 10f);
			box.isTrigger = true;
			return go;
		});
		Missile = EngineHost.BuildPrefab(delegate
		{
			GameObject go = Placeholders.Box("missile", null, Vector3.zero, new Vector3(0.3f, 0.3f, 1.2f), Glass);
			go.AddComponent<Rigidbody>().mass = 1f;
			go.AddComponent<BoxCollider>();
			go.AddComponent<ParticleSystem>();
			go.AddComponent<Missile>().explSource = Explosion;
			return go;
		});
		TrafficCar car1 = TrafficPrefab("TrafficCar1", "car", 1200f), car2 = TrafficPrefab("TrafficCar2", "car", 1300f);
		Traffic = new TrafficCar[] { car1, car2, TrafficPrefab("truck1", "truck", 4000f), car1, car2, car1 };
		Police = new PoliceAI[]
		{
			PolicePrefab("police_base1", PoliceManager.PoliceType.BASE1), PolicePrefab("police_base2", PoliceManager.PoliceType.BASE2),
			PolicePrefab("police_shooter", PoliceManager.PoliceType.SHOOTER), PolicePrefab("police_kamikaze", PoliceManager.PoliceType.KAMIKAZE)
		};
	}

	/// <summary>
	/// The parts every AI car has: Rigidbody, body box, wheel rays, simple physics, track data, AI,
	/// health, restore, level object, materials. The body's bottom is 0.1 m above the wheel points.
	/// </summary>
	static GameObject AiCar(string name, float mass, Vector3 size)
	{
		GameObject go = Placeholders.Obj(name, null, Vector3.zero);
		go.AddComponent<Rigidbody>().mass = mass;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.center = new Vector3(0f, size.y * 0.5f + 0.1f, 0f);
		WheelRay rays = go.AddComponent<WheelRay>();
		float x = size.x * 0.45f, z = size.z * 0.35f;
		rays.positions = new Vector3[] { new Vector3(-x, 0f, z), new Vector3(x, 0f, z), new Vector3(-x, 0f, -z), new Vector3(x, 0f, -z) };
		go.AddComponent<VehiclePhysicsSimple>();
		go.AddComponent<VehicleTrackData>();
		go.AddComponent<VehicleAISensor>();
		go.AddComponent<VehicleAIBase>().sensor = go.GetComponent<VehicleAISensor>();
		go.AddComponent<Health>();
		go.AddComponent<VehicleRestore>();
		go.AddComponent<MovableLevelObject>();
		CarMaterials mats = go.AddComponent<CarMaterials>();
		mats.damagedShader = Shader.Find("Damaged");
		mats.damagedTexture = Placeholders.Tex("damaged");
		return go;
	}

	/// <summary>Wheel boxes: 0.7 m tall (radius 0.35 from the renderer's bounds).</summary>
	static GameObject Wheel(string name, Transform parent, float z)
	{
		return Placeholders.Box(name, parent, new Vector3(0f, 0.25f, z), new Vector3(1.9f, 0.7f, 0.7f), Glass);
	}

	/// <summary>As TrafficCar.Awake reads it: "TrafficCar_gfx" with *wheel_f, *wheel_b, *chassis (a truck's holds "truck_tank").</summary>
	static TrafficCar TrafficPrefab(string name, string gfx, float mass)
	{
		return EngineHost.BuildPrefab(delegate
		{
			bool truck = gfx == "truck";
			Vector3 size = truck ? new Vector3(2.4f, 3f, 9f) : new Vector3(1.8f, 1.2f, 4.4f);
			GameObject go = AiCar(name, mass, size);
			Transform g = Placeholders.Obj("TrafficCar_gfx", go.transform, Vector3.zero).transform;
			Transform chassis = Placeholders.Box(gfx + "_chassis", g, new Vector3(0f, size.y * 0.5f + 0.1f, 0f), size, Body).transform;
			Wheel(gfx + "_wheel_f", g, size.z * 0.35f);
			Wheel(gfx + "_wheel_b", g, -size.z * 0.35f);
			if (truck)
			{
				Placeholders.Obj("truck_tank", chassis, new Vector3(0f, 0.3f, -0.2f));
				go.AddComponent<TrafficTruck>();
			}
			// Traffic holds its target speed (cruise control), so a car that catches a slower one matches it.
			go.GetComponent<VehicleAIBase>().cruiseGain = 2.5f;
			go.GetComponent<VehicleAIBase>().speedGain = 1.0f;
			TrafficCar car = go.AddComponent<TrafficCar>();
			car.explSource = Explosion;
			return go;
		}).GetComponent<TrafficCar>();
	}

	/// <summary>
	/// As PoliceAI.Awake/Initialize read it: child "enemy_gfx" with f_wheels, r_wheels, chassis; the
	/// shooter's also "guy_gun" (child 0: Muzzle) and "guy_legs", with ShooterFake and a PoliceMissileLauncher.
	/// </summary>
	static PoliceAI PolicePrefab(string name, PoliceManager.PoliceType type)
	{
		return EngineHost.BuildPrefab(delegate
		{
			Vector3 size = new Vector3(1.8f, 1.2f, 4.6f);
			GameObject go = AiCar(name, 1300f, size);
			Transform g = Placeholders.Obj("enemy_gfx", go.transform, Vector3.zero).transform;
			Placeholders.Box("police_chassis", g, new Vector3(0f, 0.7f, 0f), size, Body);
			Wheel("f_wheels", g, 1.6f);
			Wheel("r_wheels", g, -1.6f);
			if (PoliceManager.PoliceType.SHOOTER == type)
			{
				GameObject gun = Placeholders.Obj("guy_gun", g, new Vector3(0f, 1.6f, 0f));
				Placeholders.Box("Muzzle", gun.transform, new Vector3(0f, 0f, 0.6f), Vector3.one * 0.3f, Particle).AddComponent<Muzzle>();
				Placeholders.Obj("guy_legs", g, new Vector3(0f, 1.2f, 0f));
				go.AddComponent<ShooterFake>();
				PoliceMissileLauncher launcher = Placeholders.Obj("launcher", go.transform, new Vector3(0f, 1.8f, 0f)).AddComponent<PoliceMissileLauncher>();
				launcher.missileSource = Missile;
				launcher.reloadTime = 4f;
			}
			PoliceAI ai = go.AddComponent<PoliceAI>();
			ai.policeType = type;
			ai.explSource = Explosion;
			ai.centerOfMass = new Vector3(0f, 0.4f, 0f);
			return go;
		}).GetComponent<PoliceAI>();
	}

	/// <summary>The police stages: more and harder cars as the player gets on (the last, at the road's end, is never reached).</summary>
	public static PoliceManager.SpawnSetup[] PoliceStages()
	{
		List<PoliceManager.SpawnSetup> stages = new List<PoliceManager.SpawnSetup>();
		float[,] table = { { 0.25f, 1, 0, 0, 0 }, { 0.45f, 1, 1, 1, 0 }, { 0.65f, 1, 1, 1, 1 }, { 1f, 0, 0, 0, 0 } };
		for (int i = 0; i < table.GetLength(0); i++)
		{
			PoliceManager.SpawnSetup s = new PoliceManager.SpawnSetup();
			s.trackPositionPerc = table[i, 0];
			s.base1 = (int)table[i, 1];
			s.base2 = (int)table[i, 2];
			s.shooter = (int)table[i, 3];
			s.kamikaze = (int)table[i, 4];
			stages.Add(s);
		}
		return stages.ToArray();
	}
}
