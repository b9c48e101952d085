/*
 * Tests of vehicle collisions, health, blasts, driving physics and AI, each asserting numbers the
 * game must produce. Some tests start from EngineHost.Reset with bare objects built by Car; the
 * others start a full race with World.Start and World.NewGameToRace and end with World.NoErrors. A
 * Hits component added to a car records every OnHitWithDamage message and Die message that reaches
 * that GameObject, so assertions read what the car's own handlers were told.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The vehicles' rules: collision intensity split and damage windows, health, blasts, physics and AI.</summary>
public class VehicleRulesTests
{
	/// <summary>Keeps the hits a car is told of (OnHitWithDamage), as its handlers would get them.</summary>
	class Hits : MonoBehaviour
	{
		/// <summary>
		/// One entry per OnHitWithDamage message, in arrival order, so a test can take [0] as the
		/// first hit or count entries before and after an event.
		/// </summary>
		public List<float> intensities = new List<float>();
		/// <summary>
		/// Counts Die messages; HealthAndDeath uses it to show a death is reported once per fall to
		/// zero.
		/// </summary>
		public int deaths;

		void Die()
		{
			deaths++;
		}

		void OnHitWithDamage(VehicleCollisionsManager.VehicleCollisionHit hit)
		{
			intensities.Add(hit.intensity);
		}
	}

	/// <summary>
	/// Builds a 2 x 1.5 x 4 box with gravity off, so it moves only at the given velocity; a police
	/// car also gets a PoliceAI, added disabled so it does not drive the car.
	/// </summary>
	static Hits Car(string name, Vector3 at, Vector3 velocity, bool police = false)
	{
		GameObject go = new GameObject(name);
		go.transform.position = at;
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.useGravity = false;
		body.velocity = velocity;
		go.AddComponent<BoxCollider>().size = new Vector3(2f, 1.5f, 4f);
		go.AddComponent<VehicleCollisionHandler>();
		if (police)
			go.AddComponent<PoliceAI>().enabled = false;
		return go.AddComponent<Hits>();
	}

	[Fact]
	public void CollisionIntensitySplit()
	{
		EngineHost.Reset();
		new GameObject("managers").AddComponent<VehicleCollisionsManager>();
		// The car driving into the other takes nothing, the one hit takes the whole relative speed.
		Hits pusher = Car("a", new Vector3(0f, 1f, 0f), new Vector3(0f, 0f, 20f)), hit = Car("b", new Vector3(0f, 1f, 4.5f), Vector3.zero);
		// a's front face is at z 2 and b's back at 2.5, so at 20 m/s the 0.5 m gap closes within
		// the first frames.
		EngineHost.Run(10);
		Assert.Single(pusher.intensities);
		Assert.Equal(0f, pusher.intensities[0], 1);
		// The range allows for the contact not landing exactly on the full 20.
		Assert.InRange(hit.intensities[0], 15f, 20.5f);
		// Against something without a handler (a wall) the car alone takes half the relative speed.
		GameObject wall = new GameObject("Wall");
		wall.transform.position = new Vector3(20f, 1f, 0f);
		wall.AddComponent<BoxCollider>().size = new Vector3(1f, 3f, 10f);
		// The car's right face is at x 18 and the wall's face at 19.5; at 16 m/s it reaches the
		// wall and should take 16 / 2 = 8.
		Hits car = Car("c", new Vector3(17f, 1f, 0f), new Vector3(16f, 0f, 0f));
		EngineHost.Run(10);
		Assert.Equal(8f, car.intensities[0], 0);
		// A police car hitting triples what the other takes; intensities are capped at 35.
		EngineHost.Reset();
		new GameObject("managers").AddComponent<VehicleCollisionsManager>();
		Hits police = Car("p", new Vector3(0f, 1f, 0f), new Vector3(0f, 0f, 10f), true);
		hit = Car("v", new Vector3(0f, 1f, 4.5f), Vector3.zero);
		EngineHost.Run(10);
		Assert.Equal(0f, police.intensities[0], 1);
		// 10 m/s relative speed tripled is 30.
		Assert.Equal(30f, hit.intensities[0], 0);
		police = Car("q", new Vector3(10f, 1f, 0f), new Vector3(0f, 0f, 20f), true);
		hit = Car("w", new Vector3(10f, 1f, 4.5f), Vector3.zero);
		EngineHost.Run(10);
		// 20 m/s tripled would be 60; the cap brings it to 35, checked exactly.
		Assert.Equal(35f, hit.intensities[0]);
		// Two cars brushing side by side, neither driving into the other, share the hit.
		Hits up = Car("up", new Vector3(30f, 1f, 0f), new Vector3(0f, 0f, 5f)), down = Car("down", new Vector3(31.9f, 1f, 0f), new Vector3(0f, 0f, -5f));
		// The boxes are 2 wide and 1.9 apart, so they overlap at once; the relative speed of 10 is
		// split 5 and 5.
		EngineHost.Run(3);
		Assert.Equal(5f, up.intensities[0], 1);
		Assert.Equal(5f, down.intensities[0], 1);
		// Pairs of cars with the same names, colliding in the same frame, each take their hit.
		Hits first = Car("x", new Vector3(50f, 1f, 0f), Vector3.zero), second = Car("x", new Vector3(70f, 1f, 0f), Vector3.zero);
		// Two pairs named x and y collide in the same frame; each x must get exactly one hit.
		Car("y", new Vector3(50f, 1f, -4.5f), new Vector3(0f, 0f, 10f));
		Car("y", new Vector3(70f, 1f, -4.5f), new Vector3(0f, 0f, 10f));
		EngineHost.Run(10);
		Assert.Single(first.intensities);
		Assert.Single(second.intensities);
	}

	[Fact]
	public void PlayerDamageWindows()
	{
		World.Start();
		World.NewGameToRace();
		Health health = World.Player<Health>();
		Transform car = World.Car.transform;
		// Side-on into the wall by the first straight, three times: 0.4 s apart (no damage: within 0.85 s) then 1.2 s.
		float[] gaps = { 0f, 0.4f, 1.2f };
		List<float> losses = new List<float>();
		foreach (float gap in gaps)
		{
			// The first shove comes at once; the second about 0.7 s after the first (0.3 s
			// measured plus 0.4 s), the third about 1.5 s after the second.
			World.Run(gap);
			World.Teleport(300f, 1.6f, 0f);
			World.Car.rigidbody.velocity = car.right * 12f;
			float before = health.Energy;
			World.Run(0.3f);
			// The loss is read over the 0.3 s after each shove.
			losses.Add(before - health.Energy);
		}
		Assert.InRange(losses[0], 4f, 7f);
		Assert.Equal(0f, losses[1]);
		Assert.InRange(losses[2], 4f, 7f);
		Assert.NotNull(car.Find("debris(Clone)"));
		World.NoErrors();
	}

	[Fact]
	public void HealthAndDeath()
	{
		EngineHost.Reset();
		GameObject go = new GameObject("car");
		Health health = go.AddComponent<Health>();
		Hits deaths = go.AddComponent<Hits>();
		// The -5 does nothing: only the 30 is taken, leaving 70.
		health.ApplyDamage(-5f);
		health.ApplyDamage(30f);
		Assert.Equal(70f, health.Energy);
		// Energy is clamped to 100.
		health.Energy = 250f;
		Assert.Equal(100f, health.Energy);
		go.SendMessage("ApplyDamage", 150f);
		Assert.Equal(0f, health.Energy);
		// Damage at zero and setting zero again must not report another death.
		health.ApplyDamage(10f);
		health.Energy = 0f;
		Assert.Equal(1, deaths.deaths);
		health.Resurrect();
		Assert.Equal(100f, health.Energy);
		health.ApplyDamage(100f);
		Assert.Equal(2, deaths.deaths);
	}

	static AudioSource[] Ricochets()
	{
		// Ricochet sounds playing now, found by clip name prefix.
		return System.Array.FindAll(World.Active<AudioSource>(), a => a.isPlaying && a.clip != null && a.clip.name.StartsWith("ricochet"));
	}

	[Fact]
	public void BlastsAndShotsDamageByDistanceAndTime()
	{
		World.Start();
		World.NewGameToRace();
		TrafficCar car = World.Active<TrafficCar>()[0];
		Health health = car.GetComponent<Health>();
		Vector3 at = car.transform.position;
		// A missile's blast falls off linearly to nothing at its radius.
		Missile.MissileExplosionData blast = new Missile.MissileExplosionData();
		blast.damage = 40f;
		blast.damageRadius = 10f;
		// 10.5 m away is beyond the radius of 10: no damage.
		blast.explPos = at + new Vector3(0f, 0f, 10.5f);
		car.OnMissileExplosion(blast);
		Assert.Equal(100f, health.Energy);
		// 6 m out of 10 leaves 40 × (1 − 0.6) = 16 damage, so 84.
		blast.explPos = at + new Vector3(0f, 6f, 0f);
		car.OnMissileExplosion(blast);
		Assert.Equal(84f, health.Energy, 1);
		health.Energy = 100f;
		// A truck's blast reaches 50 m on the ground, whatever the height.
		car.TrafficTruckExplosion(at + new Vector3(30f, 0f, 40f));
		Assert.Equal(100f, health.Energy);
		// Ground distance 49; the 30 m height does not count.
		car.TrafficTruckExplosion(at + new Vector3(0f, 30f, 49f));
		Assert.Equal(80f, health.Energy, 1);
		// At 45 m on the ground the car is destroyed and its death logged.
		car.TrafficTruckExplosion(at + new Vector3(0f, 40f, 45f));
		Assert.Equal(0f, health.Energy);
		Assert.Contains("Traffic Die", World.Log);

		// A truck running onto a ramp blows up, with the cars around it.
		TrafficTruck truck = null;
		// Drives up to 40 s until some truck with energy left is active; the lambda stores it in
		// truck.
		Assert.True(World.Drive(() => (truck = System.Array.Find(World.Active<TrafficTruck>(), t => t.GetComponent<Health>().Energy > 0f)) != null, 40f), "no truck came");
		// Only live cars within 20 m before the ramp are expected to die with it.
		TrafficCar[] around = System.Array.FindAll(World.Active<TrafficCar>(), c => Vector3.Distance(c.transform.position, truck.transform.position) < 20f && c.GetComponent<Health>().Energy > 0f);
		truck.SendMessage("HitRamp");
		Assert.Equal(0f, truck.GetComponent<Health>().Energy);
		Assert.All(around, c => Assert.Equal(0f, c.GetComponent<Health>().Energy));

		// A gunner shoots every half second while on: a point of damage, sparkles and a ricochet each time.
		Health player = World.Player<Health>();
		ShooterFake gun = new GameObject("gun").AddComponent<ShooterFake>();
		gun.TargetRef = World.Car;
		// A second with the gun off gives the baseline energy.
		World.Run(1f);
		float energy = player.Energy;
		Assert.Empty(Ricochets());
		gun.ShootEnabled = true;
		// Shots every half second over 2.2 s make five, so five times damagePerShot.
		World.Run(2.2f);
		Assert.Equal(energy - 5f * gun.damagePerShot, player.Energy, 1);
		Assert.NotNull(World.Car.transform.Find("shot_sparkles(Clone)"));
		Assert.NotEmpty(Ricochets());
		gun.ShootEnabled = false;
		World.Run(1f);
		// With shooting off, energy stays where the five shots left it.
		Assert.Equal(energy - 5f * gun.damagePerShot, player.Energy, 1);
		World.NoErrors();
	}

	[Fact]
	public void VehiclePhysicsAiSteeringAndRestore()
	{
		World.Start();
		World.NewGameToRace();
		VehiclePhysics car = World.Player<VehiclePhysics>();
		World.Teleport(300f, 0.75f, 0f);
		GameHost.SetAxis("Vertical", 1f);
		World.Run(2f);
		float speed2 = car.Speed;
		World.Run(3f);
		// Speed must still be rising between 2 s and 5 s of full throttle.
		Assert.True(car.Speed > speed2 && car.Speed > 100f, speed2 + " -> " + car.Speed);
		Assert.True(car.Engine.RPM > 1000f);
		GameHost.SetAxis("Vertical", 0f);
		float coasting = car.Speed;
		World.Run(1f);
		// One second off the throttle loses between 0.5 and 30.
		Assert.InRange(car.Speed, coasting - 30f, coasting - 0.5f);
		GameHost.SetAxis("Vertical", -1f);
		World.Run(12f);
		// After 12 s of full reverse the velocity points against the car's forward.
		Assert.True(Vector3.Dot(car.rigidbody.velocity, World.Car.transform.forward) < -1f, "reversing");
		Assert.InRange(car.Speed, 5f, 37f);
		GameHost.SetAxis("Vertical", 0f);

		// The player's AI drives the car along its lane.
		World.Teleport(1500f, 0.3f, 20f);
		World.Car.SendMessage("SetAIEnabled", true);
		World.Run(4f);
		// While the AI drives, keyboard input stays off; it is back on once the AI is switched
		// off.
		Assert.False(World.Player<PlayerKeyboardInputs>().enabled);
		Assert.True(car.Speed > 100f);
		float across = World.Player<VehicleTrackData>().Trasversal;
		Assert.True(Mathf.Abs(across - 0.25f) < 0.15f || Mathf.Abs(across - 0.75f) < 0.15f, "on a lane: " + across);
		World.Car.SendMessage("SetAIEnabled", false);
		Assert.True(World.Player<PlayerKeyboardInputs>().enabled);

		// Traffic keeps its lane at its cruise speed; a flipped car is put back on its lane after 2 s.
		TrafficCar traffic = System.Array.Find(World.Active<TrafficCar>(), t => !t.IsChangingLane && World.Now - t.spawnTime > 2f);
		VehicleTrackData track = traffic.GetComponent<VehicleTrackData>();
		float lane = track.Trasversal;
		World.Run(1f);
		Assert.Equal(lane, track.Trasversal, 1);
		Assert.InRange(traffic.GetComponent<VehiclePhysicsSimple>().CurrentSpeed / VehicleUtils.ToMetersPerSecs, 100f, 160f);
		// Rolled 180° about its forward axis; the rigidbody rotation is set too so physics starts
		// from the flipped pose.
		traffic.transform.rotation = Quaternion.AngleAxis(180f, traffic.transform.forward) * traffic.transform.rotation;
		traffic.rigidbody.rotation = traffic.transform.rotation;
		World.Run(1.5f);
		// Still upside down at 1.5 s, righted by 2.5 s.
		Assert.True(traffic.transform.up.y < 0f);
		World.Run(1f);
		Assert.True(traffic.transform.up.y > 0.9f);
		Assert.True(Mathf.Abs(Mathf.Abs(track.Trasversal) - 0.5f) < 0.3f, "back on a lane: " + track.Trasversal);
		World.NoErrors();
	}

	[Fact]
	public void AiSensorRegions()
	{
		World.Start();
		World.NewGameToRace();
		TrafficCar car = World.Active<TrafficCar>()[0];
		VehicleAISensor sensor = car.GetComponent<VehicleAIBase>().sensor;
		VehicleTrackData track = car.GetComponent<VehicleTrackData>();
		// Up × forward points to the car's right, so positive x probes are on its right.
		Vector3 forward = track.TokenTangent, right = Vector3.Cross(Vector3.up, forward);
		// Each probe is registered with VehiclesManager, so the sensor sees it as a vehicle.
		GameObject Put(float x, float z)
		{
			GameObject go = new GameObject("probe");
			go.transform.position = car.transform.position + right * x + forward * z;
			VehiclesManager.Instance.AddVehicle(go);
			return go;
		}
		// Every other vehicle is switched off, so only the probes can be found.
		foreach (GameObject other in VehiclesManager.Instance.Vehicles.ToArray())
			if (other != null && other != car.gameObject)
				other.active = false;
		GameObject front = Put(0.5f, 20f), farFront = Put(0f, 40f), rear = Put(-1f, -10f), left = Put(-5f, 3f), right2 = Put(6f, -7f), behindLeft = Put(-3f, -20f);
		// Probes at 70 m ahead and 12 m to the side are never the answer in any region.
		Put(0f, 70f);
		Put(12f, 0f);
		Assert.Same(front, sensor.GetNearestNeighbour(VehicleAISensor.Region.FRONT));
		Assert.Same(rear, sensor.GetNearestNeighbour(VehicleAISensor.Region.REAR));
		Assert.Same(left, sensor.GetNearestNeighbour(VehicleAISensor.Region.LEFT));
		Assert.Same(right2, sensor.GetNearestNeighbour(VehicleAISensor.Region.RIGHT));
		Assert.Same(behindLeft, sensor.GetNearestNeighbour(VehicleAISensor.Region.LEFT_BEHIND));
		// right2 is the nearest both to the right and to the right behind.
		Assert.Same(right2, sensor.GetNearestNeighbour(VehicleAISensor.Region.RIGHT_BEHIND));
		// An inactive vehicle is passed over; the 40 m probe becomes the nearest in front.
		front.active = false;
		Assert.Same(farFront, sensor.GetNearestNeighbour(VehicleAISensor.Region.FRONT));
		World.NoErrors();
	}

	/// <summary>Puts the car beside the right wall of the first straight and pushes it in.</summary>
	static void Shove(TrafficCar car)
	{
		Vector3 at = car.transform.position;
		// Body and transform are both moved so the physics step starts from the new place.
		car.rigidbody.position = car.transform.position = new Vector3(12.3f, at.y, at.z);
		car.rigidbody.velocity += Vector3.right * 10f;
		World.Run(0.4f);
	}

	[Fact]
	public void TrafficTakesWallDamageOnlyRightAfterThePlayer()
	{
		World.Start();
		World.NewGameToRace();
		List<TrafficCar> pool = World.ClearTraffic();
		World.Teleport(300f, -0.75f, 0f);
		TrafficCar car = World.SpawnTraffic(pool[0], 3, 330f, 60f);
		Health health = car.GetComponent<Health>();
		Hits hits = car.gameObject.AddComponent<Hits>();
		World.Run(1.2f);
		Shove(car);
		int before = hits.intensities.Count;
		Assert.True(before > 0);
		// Wall hits before the player's touch cost nothing.
		Assert.Equal(100f, health.Energy);
		// Touched by the player, it takes twice the wall's hit for 2 s.
		VehicleCollisionsManager.VehicleCollisionHit touch = new VehicleCollisionsManager.VehicleCollisionHit();
		touch.go = World.Car;
		// Hits records this touch too, so its entry sits at index before; the sum below starts
		// after it.
		car.SendMessage("OnHitWithDamage", touch);
		Shove(car);
		float walls = 0f;
		for (int i = before + 1; i < hits.intensities.Count; i++)
			walls += hits.intensities[i];
		Assert.True(walls > 0f, string.Join(",", hits.intensities) + " energy " + health.Energy + " at " + car.transform.position);
		// Damage is exactly twice the summed wall intensities.
		Assert.Equal(2f * walls, 100f - health.Energy, 2);
		float energy = health.Energy;
		before = hits.intensities.Count;
		// Waiting 2 s ends the window: the next wall hits are recorded but energy stays.
		World.Run(2f);
		Shove(car);
		Assert.True(hits.intensities.Count > before, string.Join(",", hits.intensities) + " energy " + health.Energy + " at " + car.transform.position + " active " + car.gameObject.active);
		Assert.Equal(energy, health.Energy);
		World.NoErrors();
	}
}
