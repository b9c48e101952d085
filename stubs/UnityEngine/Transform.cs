// Stands in for the Unity engine: Transform (the hierarchy and the pose of every GameObject).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps the local pose and works out the world position, rotation and scale lazily from the
	/// parent chain. It takes world scale as the component-wise product of the scales along that
	/// chain, whatever the rotations. Unity derives lossyScale from the full world matrix, so with
	/// a rotated, non-uniformly scaled parent the two differ.
	/// </summary>
	public sealed class Transform : Component, IEnumerable
	{
		internal List<Transform> children = new List<Transform>();
		Transform parentTr;
		Vector3 lPos, lScale = Vector3.one;
		Quaternion lRot = Quaternion.identity;
		// world pose cache; a dirty node has dirty descendants; stamp changes whenever the pose may have changed
		bool dirty = true;
		static int stamps;
		internal int stamp;
		Vector3 wPos, wScale;
		Quaternion wRot;

		void MarkDirty()
		{
			if (dirty)
				return;
			dirty = true;
			stamp = ++stamps;
			foreach (Transform c in children)
				c.MarkDirty();
		}
		void Refresh()
		{
			if (!dirty)
				return;
			if (parentTr == null)
			{
				wPos = lPos;
				wRot = lRot;
				wScale = lScale;
			}
			else
			{
				parentTr.Refresh();
				wPos = parentTr.wPos + parentTr.wRot * Vector3.Scale(parentTr.wScale, lPos);
				wRot = parentTr.wRot * lRot;
				wScale = Vector3.Scale(parentTr.wScale, lScale);
			}
			dirty = false;
		}

		public Vector3 localPosition { get { return lPos; } set { lPos = value; MarkDirty(); } }
		public Quaternion localRotation { get { return lRot; } set { lRot = value.Fixed(); MarkDirty(); } }
		public Vector3 localScale { get { return lScale; } set { lScale = value; MarkDirty(); } }
		public Vector3 localEulerAngles { get { return lRot.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 position
		{
			get { Refresh(); return wPos; }
			set { localPosition = parentTr == null ? value : parentTr.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { Refresh(); return wRot; }
			set { localRotation = parentTr == null ? value.Fixed() : Quaternion.Inverse(parentTr.rotation) * value.Fixed(); }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { Refresh(); return wScale; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		/// <summary>Setting it keeps the world pose, as Unity does.</summary>
		public Transform parent
		{
			get { return parentTr; }
			set
			{
				if (ReferenceEquals(value, parentTr) || value == this)
					return;
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				parentTr?.children.Remove(this);
				parentTr = value;
				value?.children.Add(this);
				EngineHost.version++;
				dirty = false;
				MarkDirty();
				position = p;
				rotation = r;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
			}
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }
		internal void SetParentLocal(Transform p)
		{
			parentTr?.children.Remove(this);
			parentTr = p;
			p?.children.Add(this);
			EngineHost.version++;
			dirty = false;
			MarkDirty();
		}
		internal void CopyLocal(Transform o) { lPos = o.lPos; lRot = o.lRot; lScale = o.lScale; dirty = false; MarkDirty(); }

		public Transform root { get { Transform t = this; while (t.parentTr != null) t = t.parentTr; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		/// <summary>Child by name, or by an "a/b" path below this transform.</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.children)
					if (!c.destroyed && c.name == part)
					{
						next = c;
						break;
					}
				if (next == null)
					return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }

		public Vector3 TransformPoint(Vector3 p) { Refresh(); return wPos + wRot * Vector3.Scale(wScale, p); }
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Refresh();
			Vector3 l = Quaternion.Inverse(wRot) * (p - wPos);
			return new Vector3(Div(l.x, wScale.x), Div(l.y, wScale.y), Div(l.z, wScale.z));
		}
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 1e-12f)
				rotation = Quaternion.LookRotation(d, worldUp);
		}

		public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
		public void Rotate(Vector3 eulers, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulers);
			if (relativeTo == Space.Self)
				localRotation = lRot * q;
			else
				rotation = q * rotation;
		}
		/// <summary>Unity 3: turns about a local axis by an angle in radians.</summary>
		public void RotateAroundLocal(Vector3 axis, float angle) { localRotation = lRot * Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis); }
	}
}
