// Stands in for the Unity engine: the rendering side (nothing is drawn): Camera, Renderer, Mesh, Material, Shader, textures, particles.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		/// <summary>Unity 3's alias of fieldOfView.</summary>
		public float fov { get { return fieldOfView; } set { fieldOfView = value; } }
		/// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
		public static Camera mainCamera
		{
			get
			{
				foreach (Component c in EngineHost.components)
					if (c is Camera cam && cam.Live && cam.gameObject.tag == "MainCamera")
						return cam;
				return null;
			}
		}
		public static Camera main { get { return mainCamera; } }
	}

	public class Renderer : Component
	{
		bool isEnabled = true;
		Material[] shared = new Material[0];
		[NonSerialized] bool ownsInstances;

		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
		internal override bool IsEnabled { get { return isEnabled; } }
		public Material sharedMaterial { get { return shared.Length > 0 ? shared[0] : null; } set { sharedMaterials = new[] { value }; } }
		public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = value == null ? new Material[0] : (Material[])value.Clone(); ownsInstances = false; } }

		/// <summary>This renderer's own copy of its first material, made on first read.</summary>
		public Material material { get { Material[] m = materials; if (m.Length > 0) return m[0]; sharedMaterial = new Material(Shader.Find("Diffuse")); ownsInstances = true; return shared[0]; } set { sharedMaterial = value; } }
		public Material[] materials
		{
			get
			{
				if (!ownsInstances)
				{
					for (int i = 0; i < shared.Length; i++)
						if (shared[i] != null)
							shared[i] = new Material(shared[i]) { name = shared[i].name + " (Instance)" };
					ownsInstances = true;
				}
				return (Material[])shared.Clone();
			}
			set { sharedMaterials = value; }
		}

		/// <summary>World AABB of the mesh bounds (a unit cube without a mesh) under the transform.</summary>
		public Bounds bounds
		{
			get
			{
				MeshFilter f = GetComponent<MeshFilter>();
				Bounds local = f != null && f.sharedMesh != null ? f.sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.one);
				Bounds w = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					w.Encapsulate(transform.TransformPoint(local.center + Vector3.Scale(local.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
				return w;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh { get { return sharedMesh ?? (sharedMesh = new Mesh()); } set { sharedMesh = value; } }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		/// <summary>
		/// Assigning vertices leaves these bounds unchanged in this stub until RecalculateBounds
		/// runs; Unity updates a mesh's bounds automatically when vertices are assigned.
		/// </summary>
		public Bounds bounds;

		internal static Mesh UnitCube(string name)
		{
			Mesh m = new Mesh { name = name };
			m.vertices = new Vector3[8];
			for (int i = 0; i < 8; i++)
				m.vertices[i] = new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f);
			m.RecalculateBounds();
			return m;
		}
		public void Clear()
		{
			vertices = normals = new Vector3[0];
			uv = new Vector2[0];
			triangles = new int[0];
			bounds = new Bounds();
		}
		public void RecalculateBounds()
		{
			if (vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices)
				b.Encapsulate(v);
			bounds = b;
		}
	}

	public class Shader : Object
	{
		internal static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		internal readonly HashSet<string> properties = new HashSet<string> { "_Color", "_MainTex" };

		/// <summary>The shader of that name (one instance per name); reflective ones declare _Cube, particle ones _TintColor.</summary>
		public static Shader Find(string name)
		{
			// An unknown name still yields a new shader in this stub, whereas Unity's Shader.Find
			// returns null when no shader of that name exists.
			if (shaders.TryGetValue(name, out Shader s))
				return s;
			s = new Shader { name = name };
			if (name.Contains("Reflective"))
				s.properties.Add("_Cube");
			if (name.Contains("Particles"))
				s.properties.Add("_TintColor");
			return shaders[name] = s;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		Dictionary<string, object> props = new Dictionary<string, object>();

		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			props = new Dictionary<string, object>(source.props);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		T Get<T>(string key, T fallback) { return props.TryGetValue(key, out object v) && v is T t ? t : fallback; }
		public Color GetColor(string propertyName) { return Get(propertyName, propertyName == "_TintColor" ? new Color(0.5f, 0.5f, 0.5f, 0.5f) : Color.white); }
		public void SetColor(string propertyName, Color c) { props[propertyName] = c; }
		public float GetFloat(string propertyName) { return Get(propertyName, 0f); }
		public void SetFloat(string propertyName, float value) { props[propertyName] = value; }
		public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
		public void SetTexture(string propertyName, Texture t) { props[propertyName] = t; }
		public Vector2 GetTextureOffset(string propertyName) { return Get(propertyName + "@offset", Vector2.zero); }
		public void SetTextureOffset(string propertyName, Vector2 offset) { props[propertyName + "@offset"] = offset; }
		/// <summary>True when this material holds a value of that name or its shader declares it.</summary>
		public bool HasProperty(string propertyName) { return props.ContainsKey(propertyName) || shader != null && shader.properties.Contains(propertyName); }
		public void CopyPropertiesFromMaterial(Material m)
		{
			foreach (KeyValuePair<string, object> p in m.props)
				props[p.Key] = p.Value;
		}
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Cubemap : Texture
	{
	}

	/// <summary>Particles are not simulated: only the playing state is kept.</summary>
	public class ParticleSystem : Component
	{
		public bool playOnAwake = true;
		[NonSerialized] bool playing;

		public bool isPlaying { get { return playing; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
		internal override void EngineEnable() { if (playOnAwake) Play(); }
		internal override void EngineDisable() { playing = false; }
	}
}
