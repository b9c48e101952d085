using UnityEngine;

namespace DALTETEC.Racing
{
	/// <summary>
	/// What a car's physics tells others: its signed forward speed (m/s) and its velocity.
	/// </summary>
	public interface IVehiclePhysics
	{
		float CurrentSpeed { get; }
		Vector3 Velocity { get; }
	}
}
