// Stands in for the Unity engine: the player application (levels, prefs, web calls without a network, GUILayout).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation = true;
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static bool isEditor { get { return false; } }
		public static bool isWebPlayer { get { return true; } }
		public static bool isPlaying { get { return true; } }

		/// <summary>The load happens at the end of the frame: the scene's objects go (but DontDestroyOnLoad ones), the registered builder runs.</summary>
		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			AsyncOperation op = new AsyncOperation();
			EngineHost.pendingLoad = levelName;
			EngineHost.pendingLoadOp = op;
			return op;
		}
		public static void LoadLevel(string name) { LoadLevelAsync(name); }
		public static bool CanStreamedLevelBeLoaded(string levelName) { return EngineHost.scenes.ContainsKey(levelName); }
		public static float GetStreamProgressForLevel(string levelName) { return 1f; }
		public static float GetStreamProgressForLevel(int levelIndex) { return 1f; }
		public static void ExternalEval(string script) { Debug.Log("ExternalEval: " + script); }
		public static void ExternalCall(string functionName, params object[] args) { Debug.Log("ExternalCall: " + functionName); }
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		public static void Quit() { Debug.Log("Quit"); }
	}

	/// <summary>Kept in prefs.txt in EngineHost.PrefsFolder: one "key&lt;tab&gt;type&lt;tab&gt;value" line each.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;

		internal static void Reset() { values = null; }
		static string FilePath { get { return Path.Combine(EngineHost.PrefsFolder ?? ".", "prefs.txt"); } }
		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null)
					return values;
				values = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						string[] p = line.Split('\t');
						if (p.Length != 3)
							continue;
						if (p[1] == "i" && int.TryParse(p[2], out int i))
							values[p[0]] = i;
						else if (p[1] == "f" && float.TryParse(p[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f))
							values[p[0]] = f;
						else if (p[1] == "s")
							values[p[0]] = p[2].Replace("\\n", "\n").Replace("\\t", "\t");
					}
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }
		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> kv in Values)
				lines.Add(kv.Key + "\t" + (kv.Value is int ? "i\t" + kv.Value
					: kv.Value is float f ? "f\t" + f.ToString("R", System.Globalization.CultureInfo.InvariantCulture)
					: "s\t" + ((string)kv.Value).Replace("\t", "\\t").Replace("\n", "\\n")));
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
			File.WriteAllLines(FilePath, lines);
		}
	}

	/// <summary>No network here: every request ends at once with an error.</summary>
	public sealed class WWW : IDisposable
	{
		public readonly string url;
		public WWW(string url) : this(url, null) { }
		public WWW(string url, byte[] postData)
		{
			this.url = url;
			Debug.Log("WWW: " + url + " (no network)");
		}
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public string text { get { return ""; } }
		public byte[] bytes { get { return new byte[0]; } }
		public string error { get { return "no network"; } }
		public void Dispose() { }
	}

	/// <summary>Nothing is drawn.</summary>
	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void Label(string text, params object[] options) { }
	}
}
