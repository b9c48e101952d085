using System;

namespace DALTETEC.Math
{
	/// <summary>
	/// Scalar helpers of the framework.
	/// </summary>
	public static class DALTETECMath
	{
		/// <summary>Radians to degrees.</summary>
		public const float ToDegrees = (float)(180.0 / System.Math.PI);
		public const float Epsilon = 1.0e-5f;
		public const float SqrEpsilon = Epsilon * Epsilon;

		public static float Pow(float x, float p)
		{
			return (float)System.Math.Pow(x, p);
		}

		/// <summary>The fractional part, always in [0, 1): Frac(-0.25) = 0.75.</summary>
		public static float Frac(float x)
		{
			return x - (float)System.Math.Floor(x);
		}

		public static float Abs(float x)
		{
			return System.Math.Abs(x);
		}

		public static float Max(float a, float b)
		{
			return System.Math.Max(a, b);
		}
	}
}
