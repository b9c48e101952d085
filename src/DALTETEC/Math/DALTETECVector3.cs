/*
 * Stores three mutable float fields. The arithmetic operators and sqrMagnitude work on them
 * component by component. Magnitude, normalization, Dot, Cross, Angle, Lerp and ToString convert
 * to UnityEngine.Vector3 through the implicit operators and hand back Unity's answer, converted
 * again when it is a vector.
 */
using UnityEngine;

namespace DALTETEC.Math
{
	/// <summary>
	/// The framework's 3D vector: a thin value type over UnityEngine.Vector3, converting to and from it.
	/// Its operators keep expressions among DALTETECVector3 values unambiguous.
	/// </summary>
	public struct DALTETECVector3
	{
		public float x;
		public float y;
		public float z;

		public DALTETECVector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		/// <summary>
		/// Each read builds a new value, so changing a field of the result leaves later reads
		/// unchanged.
		/// </summary>
		public static DALTETECVector3 zero { get { return new DALTETECVector3(0.0f, 0.0f, 0.0f); } }
		public static DALTETECVector3 one { get { return new DALTETECVector3(1.0f, 1.0f, 1.0f); } }
		public static DALTETECVector3 up { get { return new DALTETECVector3(0.0f, 1.0f, 0.0f); } }
		public static DALTETECVector3 down { get { return new DALTETECVector3(0.0f, -1.0f, 0.0f); } }
		public static DALTETECVector3 forward { get { return new DALTETECVector3(0.0f, 0.0f, 1.0f); } }
		public static DALTETECVector3 back { get { return new DALTETECVector3(0.0f, 0.0f, -1.0f); } }
		public static DALTETECVector3 right { get { return new DALTETECVector3(1.0f, 0.0f, 0.0f); } }
		public static DALTETECVector3 left { get { return new DALTETECVector3(-1.0f, 0.0f, 0.0f); } }

		/// <summary>
		/// Skips the square root: for (3, 4, 0) it gives 25 where magnitude gives 5, so compare it
		/// with squared limits such as SqrEpsilon.
		/// </summary>
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return ((Vector3)this).magnitude; } }
		public DALTETECVector3 normalized { get { return ((Vector3)this).normalized; } }

		/// <summary>Makes this vector unit length (zero stays zero).</summary>
		public void Normalize()
		{
			// Assigning to this overwrites all three fields; on a copy, such as a value just read
			// from a property, only the copy changes.
			this = normalized;
		}

		public static float Dot(DALTETECVector3 a, DALTETECVector3 b)
		{
			return Vector3.Dot(a, b);
		}

		public static DALTETECVector3 Cross(DALTETECVector3 a, DALTETECVector3 b)
		{
			return Vector3.Cross(a, b);
		}

		/// <summary>The angle between two vectors in degrees (0..180).</summary>
		public static float Angle(DALTETECVector3 from, DALTETECVector3 to)
		{
			return Vector3.Angle(from, to);
		}

		public static DALTETECVector3 Lerp(DALTETECVector3 a, DALTETECVector3 b, float t)
		{
			return Vector3.Lerp(a, b, t);
		}

		public static DALTETECVector3 operator +(DALTETECVector3 a, DALTETECVector3 b)
		{
			return new DALTETECVector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static DALTETECVector3 operator -(DALTETECVector3 a, DALTETECVector3 b)
		{
			return new DALTETECVector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static DALTETECVector3 operator -(DALTETECVector3 a)
		{
			return new DALTETECVector3(-a.x, -a.y, -a.z);
		}

		public static DALTETECVector3 operator *(DALTETECVector3 a, float s)
		{
			return new DALTETECVector3(a.x * s, a.y * s, a.z * s);
		}

		/// <summary>
		/// Lets the scalar come first as well: 2 * (1, 2, 3) and (1, 2, 3) * 2 both give (2, 4, 6).
		/// </summary>
		public static DALTETECVector3 operator *(float s, DALTETECVector3 a)
		{
			return new DALTETECVector3(a.x * s, a.y * s, a.z * s);
		}

		/// <summary>
		/// Under float rules a zero s gives infinite or NaN components.
		/// </summary>
		public static DALTETECVector3 operator /(DALTETECVector3 a, float s)
		{
			return new DALTETECVector3(a.x / s, a.y / s, a.z / s);
		}

		public static implicit operator Vector3(DALTETECVector3 v)
		{
			return new Vector3(v.x, v.y, v.z);
		}

		public static implicit operator DALTETECVector3(Vector3 v)
		{
			return new DALTETECVector3(v.x, v.y, v.z);
		}

		public override string ToString()
		{
			// Prints in Unity's Vector3 format.
			return ((Vector3)this).ToString();
		}
	}
}
