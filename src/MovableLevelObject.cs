using UnityEngine;

/// <summary>
/// A level object that moves along the road (the pooled traffic and police cars): Initialize() brings
/// its track data up to date once it has been made.
/// </summary>
public class MovableLevelObject : MonoBehaviour
{
	public void Initialize()
	{
		VehicleTrackData trackData = GetComponent<VehicleTrackData>();
		if (trackData != null)
			trackData.ForceUpdate();
	}
}
