namespace SBS.Math
{
	/// <summary>
	/// Scalar helpers of the framework.
	/// </summary>
	public static class SBSMath
	{
		public static float Min(float a, float b)
		{
			return a < b ? a : b;
		}
	}
}
