// Stands in for the Unity engine: the player's world and frame loop, driven by the host program.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>The host-facing side of the engine stand-in: scenes, prefabs, frames, input, log.</summary>
	public static class EngineHost
	{
		/// <summary>Where every Debug message goes.</summary>
		public static Action<string> Log = Console.WriteLine;
		/// <summary>Folder holding prefs.txt (PlayerPrefs).</summary>
		public static string PrefsFolder = ".";
		/// <summary>How many errors were logged since the last Reset.</summary>
		public static int ErrorCount;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Component> components = new List<Component>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static int prefabMode, cloning;
		/// <summary>Changes whenever objects come, go, or change activity (cached lists check it).</summary>
		internal static int version;
		internal static GameObject pendingOwner;
		internal static string pendingLoad;
		internal static AsyncOperation pendingLoadOp;

		public static void RegisterScene(string name, Action builder) { scenes[name] = builder; }

		/// <summary>Builds a registered scene at once as the first scene.</summary>
		public static void LoadScene(string name)
		{
			Application.loadedLevelName = name;
			scenes[name]();
		}

		/// <summary>Runs build with everything it creates kept out of the scene.</summary>
		public static GameObject BuildPrefab(Func<GameObject> build)
		{
			prefabMode++;
			try
			{
				return build();
			}
			finally
			{
				prefabMode--;
			}
		}

		public static void SetAxis(string axis, float value) { Input.axes[axis] = value; }
		public static void PressKey(KeyCode key) { Input.queued.Add(key); }
		public static void PressMouseButton(int button) { Input.queued.Add(KeyCode.Mouse0 + button); }
		public static void SetMousePosition(Vector3 position) { Input.mousePosition = position; }

		public static void Run(int frames)
		{
			for (int i = 0; i < frames; i++)
				Step();
		}

		/// <summary>One frame, in Unity's order.</summary>
		public static void Step()
		{
			components.RemoveAll(c => c.destroyed);
			objects.RemoveAll(g => g.destroyed);
			coroutines.RemoveAll(c => c.done);
			Time.Advance();
			Input.BeginFrame();
			Phase(0);
			// FixedUpdate and the physics step run exactly once per frame here, each time with the
			// full fixedDeltaTime, and not at all while timeScale is zero. Unity runs as many
			// fixed steps as the elapsed time calls for, which can be none or several in one
			// frame.
			if (Time.timeScale > 0f)
			{
				Phase(1);
				Physics.Step(Time.fixedDeltaTime);
			}
			Phase(2);
			ResumeCoroutines(false);
			Phase(-1);
			Phase(3);
			DoPendingDestroys();
			if (pendingLoad != null)
				DoLoad();
			ResumeCoroutines(true);
			Input.EndFrame();
		}

		static Component[] snapshot = new Component[256];
		static readonly string[] phaseNames = { "Start", "FixedUpdate", "Update", "LateUpdate" };

		/// <summary>One pass over the components alive at its start, in creation order: Start (0) for those not started,
		/// FixedUpdate (1) / Update (2) / LateUpdate (3) for started ones, the engine's own ticks (-1).</summary>
		static void Phase(int phase)
		{
			int n = components.Count;
			if (snapshot.Length < n)
				snapshot = new Component[n * 2];
			components.CopyTo(snapshot);
			for (int i = 0; i < n; i++)
			{
				Component c = snapshot[i];
				snapshot[i] = null;
				if (!c.Live)
					continue;
				if (phase < 0)
					(c as ITicking)?.Tick(Time.deltaTime);
				else if (c is MonoBehaviour && c.awoken && c.started == (phase > 0))
				{
					c.started = true;
					Handler h = (c.lifecycle ??= Lifecycle(c.GetType()))[phase];
					if (h != null)
						Call(c, h, null);
				}
			}
		}

		static readonly Dictionary<Type, Handler[]> lifecycles = new Dictionary<Type, Handler[]>();

		/// <summary>A script type's Start, FixedUpdate, Update, LateUpdate (the ones taking no parameter), cached.</summary>
		static Handler[] Lifecycle(Type type)
		{
			if (!lifecycles.TryGetValue(type, out Handler[] hs))
				lifecycles[type] = hs = Array.ConvertAll(phaseNames, name => Array.Find(FindMethods(type, name), h => h.param == null));
			return hs;
		}

		/// <summary>Drops the whole world so a new one can start: destroys every object (OnDestroy runs), forgets scenes, time, input, prefs, random seed.</summary>
		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray())
				if (g.transform.parent == null)
					DestroyNow(g);
			objects.Clear();
			components.Clear();
			coroutines.Clear();
			pendingDestroys.Clear();
			scenes.Clear();
			prefabMode = cloning = 0;
			pendingLoad = null;
			pendingLoadOp = null;
			ErrorCount = 0;
			version++;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Reset();
			Random.Reset();
			Physics.Reset();
			Shader.shaders.Clear();
			Application.loadedLevelName = "";
			Screen.showCursor = true;
		}

		// ---- scene loading

		static void DoLoad()
		{
			string name = pendingLoad;
			AsyncOperation op = pendingLoadOp;
			pendingLoad = null;
			pendingLoadOp = null;
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.transform.parent == null && !g.dontDestroy)
					DestroyNow(g);
			Application.loadedLevelName = name;
			if (scenes.TryGetValue(name, out Action build))
				build();
			else
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
			if (op != null)
			{
				op.isDone = true;
				op.progress = 1f;
			}
		}

		// ---- lifecycle

		/// <summary>Awake (first time) then OnEnable, when the component is live.</summary>
		internal static void Activate(Component c)
		{
			if (c.destroyed || c.go.prefab)
				return;
			if (!c.awoken)
			{
				c.awoken = true;
				c.EngineAwake();
			}
			if (c.IsEnabled && !c.enableNotified && !c.destroyed && c.go.activeSelf)
			{
				c.enableNotified = true;
				c.EngineEnable();
			}
		}

		internal static void Deactivate(Component c)
		{
			if (!c.enableNotified)
				return;
			c.enableNotified = false;
			c.EngineDisable();
		}

		internal static void DestroyNow(Object o)
		{
			if (Object.IsNull(o))
				return;
			version++;
			if (o is GameObject g)
			{
				g.transform.parent?.children.Remove(g.transform);
				DestroyTree(g);
			}
			else if (o is Transform)
				Debug.LogError("Can't destroy Transform component of '" + o.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
			else if (o is Component c)
			{
				DestroyComponent(c);
				c.go.comps.Remove(c);
			}
			else
				o.destroyed = true;
		}

		static void DestroyTree(GameObject g)
		{
			foreach (Transform t in g.transform.children.ToArray())
				DestroyTree(t.gameObject);
			StopCoroutines(g, null);
			foreach (Component c in g.comps.ToArray())
				DestroyComponent(c);
			g.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed)
				return;
			Deactivate(c);
			if (c.awoken)
				c.EngineDestroy();
			c.destroyed = true;
			if (c is MonoBehaviour)
				StopCoroutines(c.go, (MonoBehaviour)c);
		}

		static void DoPendingDestroys()
		{
			float now = Time.time;
			List<KeyValuePair<Object, float>> due = pendingDestroys.FindAll(p => p.Value <= now);
			pendingDestroys.RemoveAll(p => p.Value <= now);
			foreach (KeyValuePair<Object, float> p in due)
				DestroyNow(p.Key);
		}

		// ---- messages (reflection, cached per type and name)

		/// <summary>A script method found by name, with its one parameter's type (null when it takes none).</summary>
		internal sealed class Handler
		{
			public MethodInfo method;
			public Type param;
		}

		static readonly Dictionary<(Type, string), Handler[]> methodCache = new Dictionary<(Type, string), Handler[]>();

		/// <summary>The most derived declarations of that name (any access), below the engine's own classes.</summary>
		internal static Handler[] FindMethods(Type type, string name)
		{
			if (methodCache.TryGetValue((type, name), out Handler[] found))
				return found;
			found = Array.Empty<Handler>();
			for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
					.Select(m => new Handler { method = m, param = m.GetParameters().FirstOrDefault()?.ParameterType }).ToArray();
				if (found.Length > 0)
					break;
			}
			return methodCache[(type, name)] = found;
		}

		/// <summary>Calls a script's own lifecycle or physics callback (no parameter, or one with an argument); exceptions are logged.</summary>
		internal static void Invoke(Component c, string name, object arg = null, bool hasArg = false)
		{
			foreach (Handler h in FindMethods(c.GetType(), name))
				if ((h.param != null) == hasArg)
				{
					Call(c, h, arg);
					return;
				}
		}

		/// <summary>With an argument, the overload that takes it; without, the one that takes none.</summary>
		static Handler Pick(Handler[] hs, object arg, bool hasArg)
		{
			foreach (Handler h in hs)
				if (hasArg ? h.param != null && (arg == null || h.param.IsInstanceOfType(arg)) : h.param == null)
					return h;
			return hs[0];
		}

		static void Call(Component target, Handler h, object arg)
		{
			object[] args = null;
			if (h.param != null)
			{
				if (arg == null && h.param.IsValueType)
					arg = Activator.CreateInstance(h.param);
				else if (arg != null && !h.param.IsInstanceOfType(arg))
				{
					try
					{
						arg = Convert.ChangeType(arg, h.param);
					}
					catch (Exception)
					{
						Debug.LogError("Failed to call function " + h.method.Name + " of class " + target.GetType().Name + ": the argument is a " + arg.GetType().Name + ", not a " + h.param.Name);
						return;
					}
				}
				args = new object[] { arg };
			}
			try
			{
				object r = h.method.Invoke(target, args);
				if (r is IEnumerator e && target is MonoBehaviour mb)
					mb.StartCoroutine(e);
			}
			catch (TargetInvocationException ex)
			{
				LogException(ex.InnerException ?? ex, target, h.method.Name);
			}
		}

		internal static void LogException(Exception ex, Object context, string where)
		{
			string stack = string.Join("\n", (ex.StackTrace ?? "").Split('\n').Where(s => !s.Contains(" System.Reflection.") && !s.Contains(" System.Runtime")).Take(4).Select(s => s.TrimEnd()));
			Debug.LogError(ex.GetType().Name + ": " + ex.Message + " (in " + context?.GetType().Name + "." + where + ")\n" + stack);
		}

		/// <summary>SendMessage / BroadcastMessage: every MonoBehaviour (disabled ones too) with a method of that name; a broadcast skips inactive objects.</summary>
		internal static void Send(GameObject g, string name, object arg, bool hasArg, SendMessageOptions options, bool broadcast)
		{
			int receivers = 0;
			SendTo(g, name, arg, hasArg, broadcast, ref receivers);
			if (receivers == 0 && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		static void SendTo(GameObject g, string name, object arg, bool hasArg, bool broadcast, ref int receivers)
		{
			foreach (Component c in g.comps.ToArray())
			{
				// Only a broadcast checks activeSelf, so a plain SendMessage here still reaches
				// the behaviours of an inactive object. Unity does not send messages to inactive
				// objects.
				if (!(c is MonoBehaviour) || c.destroyed || broadcast && !g.activeSelf)
					continue;
				Handler[] hs = FindMethods(c.GetType(), name);
				if (hs.Length == 0)
					continue;
				receivers++;
				Call(c, Pick(hs, arg, hasArg), arg);
			}
			if (broadcast)
				foreach (Transform t in g.transform.children.ToArray())
					SendTo(t.gameObject, name, arg, hasArg, true, ref receivers);
		}

		// ---- coroutines

		internal static void Advance(Coroutine co)
		{
			try
			{
				if (!co.routine.MoveNext())
				{
					co.done = true;
					return;
				}
			}
			catch (Exception ex)
			{
				co.done = true;
				LogException(ex, co.owner, "coroutine");
				return;
			}
			object w = co.routine.Current;
			if (w is IEnumerator inner)
				w = co.owner.StartCoroutine(inner);
			co.wait = w;
			co.waitFrame = Time.frameCount;
			if (w is WaitForSeconds ws)
				co.resumeAt = Time.time + ws.seconds;
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done)
					continue;
				if (co.owner.destroyed || !co.owner.go.activeSelf)
				{
					co.done = true;
					continue;
				}
				object w = co.wait;
				bool ready = endOfFrame ? w is WaitForEndOfFrame
					: w is WaitForEndOfFrame ? false
					: w is WaitForSeconds ? Time.time >= co.resumeAt - 1e-4f
					: w is AsyncOperation op ? op.isDone && co.waitFrame < Time.frameCount
					: w is Coroutine inner ? inner.done
					: co.waitFrame < Time.frameCount;
				if (ready)
					Advance(co);
			}
		}

		/// <summary>Stops the coroutines of one behaviour, or of every behaviour on the object.</summary>
		internal static void StopCoroutines(GameObject g, MonoBehaviour only)
		{
			foreach (Coroutine co in coroutines)
				if (only != null ? co.owner == (object)only : co.owner.go == (object)g)
					co.done = true;
		}

		// ---- Instantiate

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (Object.IsNull(original))
			{
				Debug.LogError("The Object you want to instantiate is null.");
				return null;
			}
			if (original is Material m)
				return new Material(m) { name = m.name + " (Instance)" };
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			// Any other Object (neither a GameObject, a Component nor a Material) comes back as
			// the same instance rather than a copy. Unity's Instantiate returns a new copy of such
			// an object, for example a ScriptableObject.
			if (src == null)
				return original;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root;
			cloning++;
			try
			{
				root = CloneTree(src, null, map);
				foreach (KeyValuePair<object, object> p in map.ToArray())
					if (p.Key is Component sc && !(sc is Transform))
						CopyFields(sc, (Component)p.Value, map);
			}
			finally
			{
				cloning--;
			}
			root.name = src.name + "(Clone)";
			root.transform.position = position ?? src.transform.position;
			root.transform.rotation = rotation ?? src.transform.rotation;
			root.transform.localScale = src.transform.localScale;
			if (root.prefab)
				return (Object)map[original];
			List<GameObject> all = new List<GameObject>();
			AddTree(root, all);
			version++;
			foreach (GameObject g in all)
			{
				objects.Add(g);
				components.AddRange(g.comps);
			}
			foreach (GameObject g in all)
				if (g.activeSelf && !g.destroyed)
					foreach (Component c in g.comps.ToArray())
						Activate(c);
			return (Object)map[original];
		}

		static void AddTree(GameObject g, List<GameObject> into)
		{
			into.Add(g);
			foreach (Transform t in g.transform.children)
				AddTree(t.gameObject, into);
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			GameObject g = new GameObject(src.name);
			map[src] = g;
			map[src.transform] = g.transform;
			g.tag = src.tag;
			g.layer = src.layer;
			g.activeSelf = src.activeSelf;
			g.transform.SetParentLocal(parent);
			g.transform.CopyLocal(src.transform);
			foreach (Component c in src.comps)
				if (!(c is Transform) && !c.destroyed)
				{
					Component n = g.AddComponent(c.GetType());
					map[c] = n;
				}
			foreach (Transform t in src.transform.children)
				if (!t.destroyed)
					CloneTree(t.gameObject, g.transform, map);
			return g;
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		/// <summary>The fields Unity serializes: an engine class's own state, a script's public or [SerializeField] fields.</summary>
		static FieldInfo[] SerializedFields(Type type)
		{
			if (fieldCache.TryGetValue(type, out FieldInfo[] fs))
				return fs;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool engine = t.Assembly == typeof(Object).Assembly;
					if ((f.Attributes & FieldAttributes.NotSerialized) == 0 && !f.IsInitOnly && (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
						list.Add(f);
				}
			return fieldCache[type] = list.ToArray();
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth = 0)
		{
			foreach (FieldInfo f in SerializedFields(src.GetType()))
				if (TryCopy(f.GetValue(src), f.FieldType, map, depth, f.DeclaringType.Assembly == typeof(Object).Assembly, out object v))
					f.SetValue(dst, v);
		}

		static bool TryCopy(object v, Type declared, Dictionary<object, object> map, int depth, bool engine, out object result)
		{
			result = v;
			if (v == null || v is string || v.GetType().IsValueType)
				return true;
			if (v is Object uo)
			{
				if (map.TryGetValue(uo, out object mapped))
					result = mapped;
				return true;
			}
			if (depth > 8)
				return false;
			Type t = v.GetType();
			if (v is Array arr)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++)
					if (TryCopy(arr.GetValue(i), t.GetElementType(), map, depth + 1, engine, out object e))
						copy.SetValue(e, i);
				result = copy;
				return true;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v)
					list.Add(TryCopy(item, t.GetGenericArguments()[0], map, depth + 1, engine, out object e) ? e : null);
				result = list;
				return true;
			}
			if ((t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly)
			{
				object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
					? Activator.CreateInstance(t, true)
					: System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
				CopyFields(v, copy, map, depth + 1);
				result = copy;
				return true;
			}
			return engine;
		}
	}

	/// <summary>Engine components that advance once a frame (animations, audio).</summary>
	internal interface ITicking
	{
		void Tick(float dt);
	}
}
