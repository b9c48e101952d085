using UnityEngine;
using DALTETEC.Core;

/// <summary>
/// Owns the game's master clock and advances it each frame from Time.deltaTime. Created first so its
/// Update runs before the other scripts'; it outlives level loads.
/// </summary>
public class TimeManager : MonoBehaviour
{
	protected static TimeManager instance = null;
	public static TimeManager Instance { get { return instance; } }

	protected TimeSource masterSource = new TimeSource();
	public TimeSource MasterSource { get { return masterSource; } }

	void Awake()
	{
		Asserts.Assert(null == instance);
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void Update()
	{
		masterSource.Advance(Time.deltaTime);
	}

	void OnDestroy()
	{
		Asserts.Assert(this == instance);
		instance = null;
	}
}
