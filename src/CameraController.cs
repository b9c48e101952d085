using UnityEngine;
using DALTETEC.Core;

/// <summary>
/// On the main camera: tells the scripts which camera mode runs. The game has no replay, so the mode
/// is always CameraMode.GAME.
/// </summary>
public class CameraController : MonoBehaviour
{
	protected static CameraController instance = null;
	public static CameraController Instance { get { return instance; } }

	public CameraMode CameraMode { get { return CameraMode.GAME; } }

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
