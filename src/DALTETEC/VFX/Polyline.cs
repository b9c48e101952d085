using System.Collections.Generic;
using UnityEngine;
using DALTETEC.Math;

namespace DALTETEC.VFX
{
	/// <summary>
	/// A ribbon through a run of points (skid marks): Flush() writes it into Mesh, two vertices a point,
	/// half the point's width either side across its tangent and normal; a point marked isFirst starts a
	/// new strip. Keeps the last maxPoints points. Vertices are in the space transform's frame (world when
	/// null).
	/// </summary>
	public class Polyline
	{
		public struct Point
		{
			public DALTETECVector3 point;
			public DALTETECVector3 tangent;
			public DALTETECVector3 normal;
			public float width;
			public float u0;
			public float u1;
			public float v;
			public bool isFirst;
		}

		public float minDistBetweenPoints	= 0.0f;
		public float minTimeBetweenPoints	= 0.0f;

		protected List<Point> points = new List<Point>();
		protected int maxPoints;
		protected Transform space;
		protected Mesh mesh;
		protected float length = 0.0f;
		protected float lastAddTime;
		protected Vector3 lastAdded;

		public Polyline(string name, int maxPoints, Point startPoint, Transform space)
		{
			this.maxPoints = Mathf.Max(2, maxPoints);
			this.space = space;
			mesh = new Mesh();
			mesh.name = name;
			points.Add(startPoint);
			lastAdded = startPoint.point;
			lastAddTime = Time.time;
		}

		public Mesh Mesh { get { return mesh; } }

		/// <summary>
		/// Length laid so far along the points.
		/// </summary>
		public float Length { get { return length; } }

		public Point Back
		{
			get { return points[points.Count - 1]; }
			set
			{
				int last = points.Count - 1;
				if (last > 0 && !value.isFirst)
					length += Distance(points[last - 1], value) - Distance(points[last - 1], points[last]);
				points[last] = value;
			}
		}

		protected static float Distance(Point a, Point b)
		{
			return ((Vector3)b.point - (Vector3)a.point).magnitude;
		}

		/// <summary>
		/// Adds a point; false (and nothing added) when it is closer than minDistBetweenPoints to where the
		/// last added point was put (Back may have been moved on since) or comes sooner than
		/// minTimeBetweenPoints after it. A point starting a strip always goes in.
		/// </summary>
		public bool AddPoint(Point p)
		{
			float now = Time.time;
			if (!p.isFirst)
			{
				if (((Vector3)p.point - lastAdded).magnitude < minDistBetweenPoints || now - lastAddTime < minTimeBetweenPoints)
					return false;
				length += Distance(Back, p);
			}
			points.Add(p);
			if (points.Count > maxPoints)
				points.RemoveAt(0);
			lastAdded = p.point;
			lastAddTime = now;
			return true;
		}

		public void Flush()
		{
			int n = points.Count;
			Vector3[] vertices = new Vector3[n * 2];
			Vector2[] uv = new Vector2[n * 2];
			List<int> triangles = new List<int>();
			for (int i = 0; i < n; i++)
			{
				Point p = points[i];
				Vector3 side = Vector3.Cross(p.normal, p.tangent).normalized * (p.width * 0.5f);
				Vector3 left = (Vector3)p.point - side, right = (Vector3)p.point + side;
				if (space != null)
				{
					left = space.InverseTransformPoint(left);
					right = space.InverseTransformPoint(right);
				}
				vertices[i * 2] = left;
				vertices[i * 2 + 1] = right;
				uv[i * 2] = new Vector2(p.u0, p.v);
				uv[i * 2 + 1] = new Vector2(p.u1, p.v);
				if (i > 0 && !p.isFirst)
				{
					int a = (i - 1) * 2;
					triangles.AddRange(new int[] { a, a + 2, a + 1, a + 1, a + 2, a + 3 });
				}
			}
			mesh.Clear();
			mesh.vertices = vertices;
			mesh.uv = uv;
			mesh.triangles = triangles.ToArray();
			mesh.RecalculateBounds();
		}
	}
}
