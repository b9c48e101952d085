using UnityEngine;

namespace SBS.Math
{
	/// <summary>
	/// A rigid frame: an origin and three axes (the columns of a 4x4 transform).
	/// </summary>
	public struct SBSMatrix4x4
	{
		public SBSVector3 position;
		public SBSVector3 xAxis;
		public SBSVector3 yAxis;
		public SBSVector3 zAxis;

		/// <summary>
		/// Turns a direction from this frame's space into world space (the position is not added).
		/// Returns a UnityEngine.Vector3 so it adds to the engine's vectors without ambiguity.
		/// </summary>
		public Vector3 MultiplyVector(SBSVector3 v)
		{
			return (Vector3)(xAxis * v.x + yAxis * v.y + zAxis * v.z);
		}
	}
}
