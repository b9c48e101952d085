using UnityEngine;
using DALTETEC.Core;

/// <summary>
/// Owns the game's master clock and advances it each frame from Time.deltaTime. Created first so its
/// Update runs before the other scripts'. While the clock is paused the engine's time scale is 0, so the
/// physics stops too; pausing and resuming are told to everything under its root as OnPause/OnResume.
/// </summary>
public class TimeManager : MonoBehaviour
{
	protected static TimeManager instance = null;
	public static TimeManager Instance { get { return instance; } }

	protected TimeSource masterSource = new TimeSource();
	protected bool paused = false;
	public TimeSource MasterSource { get { return masterSource; } }

	void Awake()
	{
		Asserts.Assert(null == instance);
		instance = this;
	}

	void Update()
	{
		if (paused != masterSource.IsPaused)
		{
			paused = masterSource.IsPaused;
			transform.root.BroadcastMessage(paused ? "OnPause" : "OnResume", SendMessageOptions.DontRequireReceiver);
		}
		Time.timeScale = paused ? 0.0f : 1.0f;
		masterSource.Advance(Time.deltaTime);
	}

	void OnDestroy()
	{
		Asserts.Assert(this == instance);
		instance = null;
	}
}
