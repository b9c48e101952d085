/*
 * Mirrors UnityEngine.Vector3 as a value type whose only state is its three fields. Arithmetic
 * operators work component by component here. Length, normalizing, interpolation and the cross and
 * dot products convert to Vector3, call the engine and convert back. The two implicit conversions
 * let either type be passed where the other is expected.
 */
using UnityEngine;

namespace SBS.Math
{
	/// <summary>
	/// The framework's 3D vector: a thin value type over UnityEngine.Vector3, converting to and from it.
	/// Its operators keep expressions among SBSVector3 values unambiguous.
	/// </summary>
	public struct SBSVector3
	{
		public float x;
		public float y;
		public float z;

		public SBSVector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		/// <summary>
		/// Each property builds a fresh value on every read, so changing a result never alters
		/// later reads.
		/// </summary>
		public static SBSVector3 zero { get { return new SBSVector3(0.0f, 0.0f, 0.0f); } }
		public static SBSVector3 up { get { return new SBSVector3(0.0f, 1.0f, 0.0f); } }
		public static SBSVector3 forward { get { return new SBSVector3(0.0f, 0.0f, 1.0f); } }
		public static SBSVector3 right { get { return new SBSVector3(1.0f, 0.0f, 0.0f); } }

		public float magnitude { get { return ((Vector3)this).magnitude; } }
		public SBSVector3 normalized { get { return ((Vector3)this).normalized; } }

		/// <summary>Makes this vector unit length (zero stays zero).</summary>
		public void Normalize()
		{
			// Replaces the whole struct value, so it only affects the variable it is called on,
			// not earlier copies.
			this = normalized;
		}

		/// <summary>Adds v to this vector in place.</summary>
		public void IncrementBy(SBSVector3 v)
		{
			// Changes the struct itself. Called on a copy, such as a value returned by a property,
			// it changes only that copy.
			x += v.x;
			y += v.y;
			z += v.z;
		}

		public static SBSVector3 Lerp(SBSVector3 a, SBSVector3 b, float t)
		{
			// Vector3.Lerp clamps t to 0..1, so Lerp((0,0,0), (10,0,0), 1.5) gives (10,0,0), not
			// (15,0,0).
			return Vector3.Lerp(a, b, t);
		}

		public static SBSVector3 Cross(SBSVector3 a, SBSVector3 b)
		{
			return Vector3.Cross(a, b);
		}

		public static float Dot(SBSVector3 a, SBSVector3 b)
		{
			return Vector3.Dot(a, b);
		}

		public static SBSVector3 operator +(SBSVector3 a, SBSVector3 b)
		{
			return new SBSVector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static SBSVector3 operator -(SBSVector3 a, SBSVector3 b)
		{
			return new SBSVector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static SBSVector3 operator -(SBSVector3 a)
		{
			return new SBSVector3(-a.x, -a.y, -a.z);
		}

		public static SBSVector3 operator *(SBSVector3 a, float s)
		{
			return new SBSVector3(a.x * s, a.y * s, a.z * s);
		}

		public static SBSVector3 operator *(float s, SBSVector3 a)
		{
			// With this second overload, both 2 * v and v * 2 compile and give the same result.
			return new SBSVector3(a.x * s, a.y * s, a.z * s);
		}

		public static SBSVector3 operator /(SBSVector3 a, float s)
		{
			// Float division: an s of 0 gives infinite or NaN components rather than an exception.
			return new SBSVector3(a.x / s, a.y / s, a.z / s);
		}

		public static implicit operator Vector3(SBSVector3 v)
		{
			return new Vector3(v.x, v.y, v.z);
		}

		public static implicit operator SBSVector3(Vector3 v)
		{
			return new SBSVector3(v.x, v.y, v.z);
		}

		public override string ToString()
		{
			return ((Vector3)this).ToString();
		}
	}
}
