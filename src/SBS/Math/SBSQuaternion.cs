using UnityEngine;

namespace SBS.Math
{
	/// <summary>
	/// The framework's rotation: a thin value type over UnityEngine.Quaternion, converting to and from it.
	/// </summary>
	public struct SBSQuaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public SBSQuaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		/// <summary>A rotation of angle degrees about axis.</summary>
		public static SBSQuaternion AngleAxis(float angle, SBSVector3 axis)
		{
			return Quaternion.AngleAxis(angle, axis);
		}

		public static implicit operator Quaternion(SBSQuaternion q)
		{
			return new Quaternion(q.x, q.y, q.z, q.w);
		}

		public static implicit operator SBSQuaternion(Quaternion q)
		{
			return new SBSQuaternion(q.x, q.y, q.z, q.w);
		}
	}
}
