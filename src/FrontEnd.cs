using UnityEngine;

/// <summary>
/// On the persistent front end object (the parent of GameManagers and Interface): keeps it alive across
/// level loads.
/// </summary>
public class FrontEnd : MonoBehaviour
{
	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Sent by OTR_Interface.LoadLevel before a level loads: the front end may sit under the old level's
	/// Root, so it goes back to the scene root before that level is unloaded.
	/// </summary>
	void OnLoadNewLevel()
	{
		transform.parent = null;
		DontDestroyOnLoad(gameObject);
	}
}
