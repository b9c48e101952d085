using UnityEngine;
using DALTETEC.Core;

/// <summary>
/// One per level, on the level's object named "Root". Initialize takes the persistent front end under
/// Root, so broadcasts from Root reach the game managers and the Interface; OTR_Interface.ReturnToOffgame
/// undoes it.
/// </summary>
public class LevelRoot : MonoBehaviour
{
	protected static LevelRoot instance = null;
	public static LevelRoot Instance { get { return instance; } }

	public Transform Root { get { return transform; } }

	/// <summary>Puts the front end (the parent of the object tagged "GameManagers") under Root.</summary>
	public void Initialize()
	{
		GameObject gameManagers = GameObject.FindGameObjectWithTag("GameManagers");
		Asserts.Assert(gameManagers != null && gameManagers.transform.parent != null);
		if (gameManagers == null || gameManagers.transform.parent == null)
			return;
		gameManagers.transform.parent.parent = Root;
	}

	void Awake()
	{
		Asserts.Assert(null == instance);
		instance = this;
	}

	void OnDestroy()
	{
		Asserts.Assert(this == instance);
		if (this == instance)
			instance = null;
	}
}
