using UnityEngine;

namespace DALTETEC.Math
{
	/// <summary>
	/// The framework's rotation: a thin value type over UnityEngine.Quaternion, converting to and from it.
	/// </summary>
	public struct DALTETECQuaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public DALTETECQuaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		/// <summary>A rotation of angle degrees about axis.</summary>
		public static DALTETECQuaternion AngleAxis(float angle, DALTETECVector3 axis)
		{
			return Quaternion.AngleAxis(angle, axis);
		}

		public static DALTETECVector3 operator *(DALTETECQuaternion q, DALTETECVector3 v)
		{
			return (Quaternion)q * (Vector3)v;
		}

		public static DALTETECQuaternion operator *(DALTETECQuaternion a, DALTETECQuaternion b)
		{
			return (Quaternion)a * (Quaternion)b;
		}

		public static implicit operator Quaternion(DALTETECQuaternion q)
		{
			return new Quaternion(q.x, q.y, q.z, q.w);
		}

		public static implicit operator DALTETECQuaternion(Quaternion q)
		{
			return new DALTETECQuaternion(q.x, q.y, q.z, q.w);
		}
	}
}
