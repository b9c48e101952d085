using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// In the level: spawns the helicopter (Helicopter.Spawn) each time the player's track position passes
/// the next spawn position, once the level has started and the helicopter is free.
/// </summary>
public class HelicopterSpawnController : MonoBehaviour
{
	public class SpawnInfo
	{
		/// <summary>Track position where the helicopter appears (and the player must pass).</summary>
		public float trackpos;
		/// <summary>The helicopter's speed at spawn.</summary>
		public float startVel;
		/// <summary>Seconds it stays before leaving.</summary>
		public float timeLenght;
	}

	public List<SpawnInfo> spawnInfos = new List<SpawnInfo>();

	protected VehicleTrackData playerTrackData;
	protected int nextSpawn = 0;
	protected bool started = false;

	void OnLevelStarted()
	{
		spawnInfos.Sort(delegate(SpawnInfo a, SpawnInfo b) { return a.trackpos.CompareTo(b.trackpos); });
		nextSpawn = 0;
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		playerTrackData = null == player ? null : player.GetComponentInChildren<VehicleTrackData>();
		started = playerTrackData != null;
	}

	void GoToOffgame()
	{
		started = false;
	}

	void Update()
	{
		if (!started || nextSpawn >= spawnInfos.Count || null == Helicopter.Instance || Helicopter.Instance.Activate)
			return;
		if (playerTrackData.TrackPosition >= spawnInfos[nextSpawn].trackpos)
		{
			Helicopter.Instance.Spawn(spawnInfos[nextSpawn]);
			++nextSpawn;
		}
	}
}
