using UnityEngine;

/// <summary>
/// On a traffic truck: running onto a ramp (RampTrigger sends HitRamp) blows it up; the blast reaches the
/// cars under the level root as TrafficTruckExplosion, the truck itself included.
/// </summary>
public class TrafficTruck : MonoBehaviour
{
	void HitRamp()
	{
		if (GetComponent<Health>().Energy > 0.0f)
		{
			LevelRoot.Instance.BroadcastMessage("TrafficTruckExplosion", transform.position, SendMessageOptions.DontRequireReceiver);
		}
	}
}
