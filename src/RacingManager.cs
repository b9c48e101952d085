using UnityEngine;
using DALTETEC.Core;
using DALTETEC.Racing;

/// <summary>
/// One per level: points at the level's Track (set the track field when building the level).
/// </summary>
public class RacingManager : MonoBehaviour
{
	protected static RacingManager instance;

	public Track track;

	public static RacingManager Instance
	{
		get { return instance; }
	}

	void Awake()
	{
		Asserts.Assert(null == instance);
		instance = this;
	}

	void OnDestroy()
	{
		Asserts.Assert(this == instance);
		instance = null;
	}
}
