using UnityEngine;

namespace DALTETEC.Racing
{
	/// <summary>
	/// The engine's state as the sounds read it: RPM from the road speed through a simple gearbox (gears
	/// evenly spaced up to topSpeed), the limit, and the throttle.
	/// </summary>
	public class Engine
	{
		public float idleRPM	= 900.0f;
		public float topSpeed	= 75.0f;
		public int gears		= 5;

		protected float rpm			= 900.0f;
		protected float rpmLimit	= 7000.0f;
		protected float throttle	= 0.0f;

		public float RPM { get { return rpm; } }
		public float RPMLimit { get { return rpmLimit; } }
		public float Throttle { get { return throttle; } }

		public void Update(float speed, float throttleInput)
		{
			throttle = throttleInput;
			float gearSpan = topSpeed / gears;
			float v = Mathf.Abs(speed);
			int gear = Mathf.Min(gears, Mathf.FloorToInt(v / gearSpan) + 1);
			float target = Mathf.Max(idleRPM, rpmLimit * v / (gear * gearSpan));
			rpm = Mathf.Min(rpmLimit, target);
		}
	}
}
