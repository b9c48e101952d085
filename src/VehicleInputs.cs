using UnityEngine;

/// <summary>
/// The driver's controls VehiclePhysics reads while this component is enabled: Throttle (-1 brake or
/// reverse .. 1) and Steering (-1 left .. 1 right).
/// </summary>
public abstract class VehicleInputs : MonoBehaviour
{
	public abstract float Throttle { get; }
	public abstract float Steering { get; }
}
