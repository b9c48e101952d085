// Stands in for the Unity engine: the object model (Object, GameObject, Component, Behaviour, MonoBehaviour).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		[NonSerialized] internal int id = ++nextId;
		[NonSerialized] internal bool destroyed;
		[NonSerialized] string objName = "";

		public virtual string name { get { return objName; } set { objName = value ?? ""; } }
		public int GetInstanceID() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object o) { return o is Object u ? this == u : o == null && destroyed; }
		public override int GetHashCode() { return id; }

		/// <summary>Unity's rule: a destroyed object compares equal to null.</summary>
		internal static bool IsNull(Object o) { return o is null || o.destroyed; }
		public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static Object Instantiate(Object original) { return EngineHost.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return EngineHost.Clone(original, position, rotation); }
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj))
				EngineHost.pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}
		public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
				go.transform.root.gameObject.dontDestroy = true;
		}
		/// <summary>Components (or GameObjects) of that type on active scene objects, in an array of that element type.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			if (type == typeof(GameObject) || type == typeof(Object))
				foreach (GameObject g in EngineHost.objects)
					if (!g.destroyed && g.activeSelf)
						found.Add(g);
			if (type != typeof(GameObject))
				foreach (Component c in EngineHost.components)
					if (!c.destroyed && type.IsInstanceOfType(c) && c.go.activeSelf)
						found.Add(c);
			Object[] arr = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(arr);
			return arr;
		}
	}

	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> comps = new List<Component>();
		[NonSerialized] internal bool prefab, dontDestroy, activeSelf = true;
		[NonSerialized] Transform tr;
		string tagName = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			prefab = EngineHost.prefabMode > 0;
			tr = new Transform();
			tr.go = this;
			comps.Add(tr);
			if (EngineHost.cloning == 0 && !prefab)
			{
				EngineHost.version++;
				EngineHost.objects.Add(this);
				EngineHost.components.Add(tr);
			}
			foreach (Type t in components)
				AddComponent(t);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted here, and null becomes "Untagged"; Unity throws for a tag that is
		/// not defined in its tag manager.
		/// </summary>
		public string tag { get { return tagName; } set { tagName = value ?? "Untagged"; } }

		/// <summary>Unity 3: the object's own flag; children keep theirs.</summary>
		public bool active
		{
			get { return activeSelf; }
			set
			{
				if (value == activeSelf)
					return;
				activeSelf = value;
				EngineHost.version++;
				if (prefab || destroyed || EngineHost.cloning > 0)
					return;
				foreach (Component c in comps.ToArray())
					if (value)
						EngineHost.Activate(c);
					else
						EngineHost.Deactivate(c);
				if (!value)
					EngineHost.StopCoroutines(this, null);
			}
		}
		public void SetActiveRecursively(bool state)
		{
			active = state;
			foreach (Transform t in tr.children.ToArray())
				t.gameObject.SetActiveRecursively(state);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			EngineHost.pendingOwner = this;
			Component c;
			try
			{
				c = (Component)Activator.CreateInstance(type, true);
			}
			finally
			{
				EngineHost.pendingOwner = null;
			}
			c.go = this;
			comps.Add(c);
			if (EngineHost.cloning == 0 && !prefab)
			{
				EngineHost.version++;
				EngineHost.components.Add(c);
				if (activeSelf)
					EngineHost.Activate(c);
			}
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in comps)
				if (!c.destroyed && type.IsInstanceOfType(c))
					return c;
			return null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component GetComponentInChildren(Type type)
		{
			List<Component> l = new List<Component>();
			Collect(type, l, true, true);
			return l.Count > 0 ? l[0] : null;
		}
		public T[] GetComponentsInChildren<T>() { List<T> l = new List<T>(); Collect(typeof(T), l, true); return l.ToArray(); }

		/// <summary>Depth first: this object's components, then each child's in order.</summary>
		internal bool Collect<T>(Type type, List<T> into, bool children, bool firstOnly = false)
		{
			if (activeSelf)
				foreach (Component c in comps)
					if (!c.destroyed && type.IsInstanceOfType(c))
					{
						into.Add((T)(object)c);
						if (firstOnly)
							return true;
					}
			if (children)
				foreach (Transform t in tr.children)
					if (t.go.Collect(type, into, true, firstOnly) && firstOnly)
						return true;
			return false;
		}

		public void SendMessage(string methodName) { EngineHost.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver, false); }
		public void SendMessage(string methodName, object value) { EngineHost.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver, false); }
		public void SendMessage(string methodName, SendMessageOptions options) { EngineHost.Send(this, methodName, null, false, options, false); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { EngineHost.Send(this, methodName, value, true, options, false); }
		public void BroadcastMessage(string methodName) { EngineHost.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver, true); }
		public void BroadcastMessage(string methodName, object parameter) { EngineHost.Send(this, methodName, parameter, true, SendMessageOptions.RequireReceiver, true); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { EngineHost.Send(this, methodName, null, false, options, true); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { EngineHost.Send(this, methodName, parameter, true, options, true); }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		/// <summary>Active scene object by name, or by an "a/b" path of names down the hierarchy.</summary>
		public static GameObject Find(string name)
		{
			string[] path = name.Trim('/').Split('/');
			foreach (GameObject g in EngineHost.objects)
			{
				if (g.destroyed || !g.activeSelf || g.name != path[path.Length - 1])
					continue;
				Transform t = g.tr;
				int i = path.Length - 2;
				for (; i >= 0; i--)
				{
					t = t.parent;
					if (t == null || t.name != path[i])
						break;
				}
				if (i < 0 && (!name.StartsWith("/") || t.parent == null))
					return g;
			}
			return null;
		}
		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined just matches nothing here and gives null, unlike Unity,
			// which throws.
			foreach (GameObject g in EngineHost.objects)
				if (!g.destroyed && g.activeSelf && g.tagName == tag)
					return g;
			return null;
		}

		/// <summary>A unit-sized primitive: MeshFilter with a unit mesh, MeshRenderer, BoxCollider.</summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject g = new GameObject(type.ToString());
			g.AddComponent<MeshFilter>().sharedMesh = Mesh.UnitCube(type.ToString());
			g.AddComponent<MeshRenderer>();
			// Every primitive gets a BoxCollider in this stub; Unity gives a sphere a
			// SphereCollider, a capsule or cylinder a CapsuleCollider and a plane a MeshCollider.
			BoxCollider b = g.AddComponent<BoxCollider>();
			if (type == PrimitiveType.Cylinder || type == PrimitiveType.Capsule)
				b.size = new Vector3(1, 2, 1);
			return g;
		}
	}

	public class Component : Object
	{
		[NonSerialized] internal GameObject go;
		[NonSerialized] internal bool awoken, started, enableNotified;
		[NonSerialized] internal EngineHost.Handler[] lifecycle;

		protected Component() { go = EngineHost.pendingOwner; }

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go?.transform; } }
		public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }

		/// <summary>Whether the component counts as enabled (Behaviour, Collider, Renderer override it).</summary>
		internal virtual bool IsEnabled { get { return true; } }
		internal virtual void EngineAwake() { }
		internal virtual void EngineEnable() { }
		internal virtual void EngineDisable() { }
		internal virtual void EngineDestroy() { }
		internal bool Live { get { return !destroyed && go != null && go.activeSelf && !go.prefab && !go.destroyed && IsEnabled; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public Component GetComponentInChildren(Type type) { return go.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }

		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName) { go.BroadcastMessage(methodName); }
		public void BroadcastMessage(string methodName, object parameter) { go.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { go.BroadcastMessage(methodName, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { go.BroadcastMessage(methodName, parameter, options); }

		public Renderer renderer { get { return go.renderer; } }
		public Rigidbody rigidbody { get { return go.rigidbody; } }
		public Collider collider { get { return go.collider; } }
		public AudioSource audio { get { return go.audio; } }
		public Animation animation { get { return go.animation; } }
		public Camera camera { get { return go.camera; } }
		public ParticleSystem particleSystem { get { return go.particleSystem; } }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		internal override bool IsEnabled { get { return isEnabled; } }

		/// <summary>Changing it on a live object calls OnEnable/OnDisable.</summary>
		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (value == isEnabled)
					return;
				isEnabled = value;
				if (go == null || go.prefab || destroyed || !go.activeSelf || !awoken || EngineHost.cloning > 0)
					return;
				if (value)
					EngineHost.Activate(this);
				else
					EngineHost.Deactivate(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal override void EngineAwake() { EngineHost.Invoke(this, "Awake"); }
		internal override void EngineEnable() { EngineHost.Invoke(this, "OnEnable"); }
		internal override void EngineDisable() { EngineHost.Invoke(this, "OnDisable"); }
		internal override void EngineDestroy() { EngineHost.Invoke(this, "OnDestroy"); }

		/// <summary>Runs the routine at once up to its first yield; the frame loop resumes it.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = this, routine = routine };
			if (go == null || !go.activeSelf || destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				co.done = true;
				return co;
			}
			EngineHost.coroutines.Add(co);
			EngineHost.Advance(co);
			return co;
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object wait;
		internal int waitFrame;
		internal float resumeAt;
		internal bool done;
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}

	public enum PrimitiveType
	{
		Sphere,
		Capsule,
		Cylinder,
		Cube,
		Plane
	}

	public enum Space
	{
		World,
		Self
	}
}
