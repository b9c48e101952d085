using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Blank stand-ins for the missing art and sound: named, sized and timed, nothing more. Clips are
/// silent, meshes are unit cubes, materials carry the property names the scripts read.
/// </summary>
public static class Placeholders
{
	/// <summary>
	/// While set, new objects start inactive and are listed here, so a builder sets their fields before
	/// their Awake runs; Wake then activates them in the order they were made.
	/// </summary>
	public static List<GameObject> pending;

	public static void Wake()
	{
		List<GameObject> list = pending;
		pending = null;
		foreach (GameObject go in list)
			go.active = true;
	}

	/// <summary>A silent clip of that length.</summary>
	public static AudioClip Clip(string name, float seconds)
	{
		return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
	}

	public static AudioClip[] Clips(string name, int count, float seconds)
	{
		AudioClip[] clips = new AudioClip[count];
		for (int i = 0; i < count; i++)
			clips[i] = Clip(name + i, seconds);
		return clips;
	}

	/// <summary>A material of that shader; particle shaders declare "_TintColor", reflective ones "_Cube".</summary>
	public static Material Mat(string shader, string name)
	{
		Material m = new Material(Shader.Find(shader));
		m.name = name;
		if (shader.StartsWith("Particles"))
		{
			m.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f));
			m.SetTexture("_MainTex", Tex(name));
		}
		return m;
	}

	public static Texture Tex(string name)
	{
		Texture2D t = new Texture2D(4, 4);
		t.name = name;
		return t;
	}

	/// <summary>A unit cube mesh (scaled by the object's transform).</summary>
	public static Mesh Cube()
	{
		Mesh m = new Mesh();
		m.name = "cube";
		m.vertices = new Vector3[8];
		for (int i = 0; i < 8; i++)
			m.vertices[i] = new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f);
		m.RecalculateBounds();
		return m;
	}

	/// <summary>A child object at a local position (no parent when parent is null).</summary>
	public static GameObject Obj(string name, Transform parent, Vector3 localPos)
	{
		GameObject go = new GameObject(name);
		if (pending != null)
		{
			go.active = false;
			pending.Add(go);
		}
		if (parent != null)
			go.transform.parent = parent;
		go.transform.localPosition = localPos;
		go.transform.localRotation = Quaternion.identity;
		return go;
	}

	/// <summary>A visible box of that size (mesh and renderer, no collider).</summary>
	public static GameObject Box(string name, Transform parent, Vector3 localPos, Vector3 size, Material mat)
	{
		GameObject go = Obj(name, parent, localPos);
		go.transform.localScale = size;
		go.AddComponent<MeshFilter>().sharedMesh = Cube();
		go.AddComponent<MeshRenderer>().sharedMaterial = mat;
		return go;
	}

	/// <summary>A trigger box of that size on its own object.</summary>
	public static GameObject Trigger(string name, Transform parent, Vector3 localPos, Vector3 size)
	{
		GameObject go = Obj(name, parent, localPos);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = true;
		return go;
	}

	/// <summary>An Animation holding one clip of that name and length.</summary>
	public static Animation Anim(GameObject go, string clipName, float length)
	{
		AnimationClip clip = new AnimationClip();
		clip.name = clipName;
		clip.length = length;
		Animation anim = go.AddComponent<Animation>();
		anim.playAutomatically = false;
		anim.AddClip(clip, clipName);
		return anim;
	}

	/// <summary>An effect object with a ParticleSystem that does not start by itself.</summary>
	public static ParticleSystem Particles(string name, Transform parent)
	{
		GameObject go = Obj(name, parent, Vector3.zero);
		ParticleSystem ps = go.AddComponent<ParticleSystem>();
		ps.playOnAwake = false;
		return ps;
	}
}
