/// <summary>
/// Units and the wheel order shared by the vehicle classes (WheelRay.positions follow it).
/// </summary>
public static class VehicleUtils
{
	public const float ToMetersPerSecs = 1.0f / 3.6f;

	public enum WheelPos
	{
		FRONT_LEFT = 0,
		FRONT_RIGHT = 1,
		REAR_LEFT = 2,
		REAR_RIGHT = 3
	}
}
