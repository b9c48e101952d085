using UnityEngine;

/// <summary>
/// On the persistent front end object (the parent of GameManagers and Interface): keeps it alive across
/// level loads.
/// </summary>
public class FrontEnd : MonoBehaviour
{
	/// <summary>
	/// Sent by OTR_Interface.LoadLevel before a level loads.
	/// </summary>
	void OnLoadNewLevel()
	{
		DontDestroyOnLoad(gameObject);
	}
}
