using System.IO;
using UnityEngine;
using Xunit;

public class Scratch
{
	[Fact]
	public void Explore()
	{
		StringWriter w = new StringWriter();
		foreach (int seed in new[] { 1, 2, 3, 4, 5 })
		{
			World.Start(seed: seed);
			World.NewGameToRace();
			bool truckSeen = false; float truckMax = 0f; float truckDir = 0f;
			World.Drive(delegate
			{
				foreach (TrafficTruck t in World.Active<TrafficTruck>()) { truckSeen = true; truckMax = Mathf.Max(truckMax, t.GetComponent<TrafficCar>().TrackPosition); truckDir = t.GetComponent<TrafficCar>().Direction; }
				return World.Game.GameState != OTR_GameManager.GameStates.Race || World.TrackPos > 1300f;
			}, 40f);
			w.WriteLine("seed " + seed + " truck " + truckSeen + " max " + truckMax + " dir " + truckDir + " die " + World.Log.FindAll(l => l == "Traffic Die").Count + " " + GameHost.State());
		}
		File.WriteAllText("/tmp/scratch.txt", w.ToString());
	}
}
