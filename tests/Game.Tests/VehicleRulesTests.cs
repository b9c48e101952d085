using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The vehicles' rules: collision intensity split and damage windows, health, blasts, physics and AI.</summary>
public class VehicleRulesTests
{
	/// <summary>Keeps the hits a car is told of (OnHitWithDamage), as its handlers would get them.</summary>
	class Hits : MonoBehaviour
	{
		public List<float> intensities = new List<float>();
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
		EngineHost.Run(10);
		Assert.Single(pusher.intensities);
		Assert.Equal(0f, pusher.intensities[0], 1);
		Assert.InRange(hit.intensities[0], 15f, 20.5f);
		// Against something without a handler (a wall) the car alone takes half the relative speed.
		GameObject wall = new GameObject("Wall");
		wall.transform.position = new Vector3(20f, 1f, 0f);
		wall.AddComponent<BoxCollider>().size = new Vector3(1f, 3f, 10f);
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
		Assert.Equal(30f, hit.intensities[0], 0);
		police = Car("q", new Vector3(10f, 1f, 0f), new Vector3(0f, 0f, 20f), true);
		hit = Car("w", new Vector3(10f, 1f, 4.5f), Vector3.zero);
		EngineHost.Run(10);
		Assert.Equal(35f, hit.intensities[0]);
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
			World.Run(gap);
			World.Teleport(300f, 1.6f, 0f);
			World.Car.rigidbody.velocity = car.right * 12f;
			float before = health.Energy;
			World.Run(0.3f);
			losses.Add(before - health.Energy);
		}
		Assert.InRange(losses[0], 4f, 7f);
		Assert.Equal(0f, losses[1]);
		Assert.InRange(losses[2], 4f, 7f);
		Assert.NotNull(car.Find("debris(Clone)"));
	}

	[Fact]
	public void HealthAndDeath()
	{
		EngineHost.Reset();
		GameObject go = new GameObject("car");
		Health health = go.AddComponent<Health>();
		Hits deaths = go.AddComponent<Hits>();
		health.ApplyDamage(-5f);
		health.ApplyDamage(30f);
		Assert.Equal(70f, health.Energy);
		health.Energy = 250f;
		Assert.Equal(100f, health.Energy);
		go.SendMessage("ApplyDamage", 150f);
		Assert.Equal(0f, health.Energy);
		health.ApplyDamage(10f);
		health.Energy = 0f;
		Assert.Equal(1, deaths.deaths);
		health.Resurrect();
		Assert.Equal(100f, health.Energy);
		health.ApplyDamage(100f);
		Assert.Equal(2, deaths.deaths);
	}

	[Fact]
	public void TruckBlastAtRampWrecksAround()
	{
		World.Start();
		World.NewGameToRace();
		TrafficCar[] cars = World.Active<TrafficCar>();
		TrafficCar near = cars[0];
		Vector3 at = near.transform.position;
		near.TrafficTruckExplosion(at + new Vector3(25f, 0f, 0f));
		Assert.Equal(50f, near.GetComponent<Health>().Energy, 0);
		near.TrafficTruckExplosion(at + new Vector3(0f, 30f, 60f));
		Assert.Equal(50f, near.GetComponent<Health>().Energy, 0);
		near.TrafficTruckExplosion(at + new Vector3(0f, 40f, 10f));
		Assert.Equal(0f, near.GetComponent<Health>().Energy);
		Assert.Contains("Traffic Die", World.Log);
	}
}
