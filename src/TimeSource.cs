/// <summary>
/// A game clock: advanced by its owner each frame, scaled by TimeMultiplier, stopped while paused.
/// Pauses are counted: each Pause needs its Resume, so nested popups stay paused until the last closes.
/// </summary>
public class TimeSource
{
	protected float totalTime = 0.0f;
	protected float deltaTime = 0.0f;
	protected float timeMultiplier = 1.0f;
	protected int pauseCount = 0;

	/// <summary>Game seconds elapsed (scaled, paused time excluded).</summary>
	public float TotalTime { get { return totalTime; } }

	/// <summary>Game seconds of the last frame; 0 while paused.</summary>
	public float DeltaTime { get { return deltaTime; } }

	public float TimeMultiplier
	{
		get { return timeMultiplier; }
		set { timeMultiplier = value; }
	}

	public bool IsPaused { get { return pauseCount > 0; } }

	public void Pause()
	{
		++pauseCount;
	}

	/// <summary>Undoes one Pause; never below running.</summary>
	public void Resume()
	{
		if (pauseCount > 0)
			--pauseCount;
	}

	/// <summary>Advances the clock by realDelta seconds of real time.</summary>
	public void Advance(float realDelta)
	{
		deltaTime = IsPaused ? 0.0f : realDelta * timeMultiplier;
		totalTime += deltaTime;
	}
}
