// Stands in for the Unity engine: the player application (levels, prefs, web calls without a network, GUILayout).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static bool isEditor { get { return false; } }

		/// <summary>The load happens at the end of the frame: the scene's objects go (but DontDestroyOnLoad ones), the registered builder runs.</summary>
		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			AsyncOperation op = new AsyncOperation();
			EngineHost.pendingLoad = levelName;
			EngineHost.pendingLoadOp = op;
			return op;
		}
		public static bool CanStreamedLevelBeLoaded(string levelName) { return EngineHost.scenes.ContainsKey(levelName); }
		public static float GetStreamProgressForLevel(string levelName) { return 1f; }
		public static void ExternalEval(string script) { Debug.Log("ExternalEval: " + script); }
	}

	/// <summary>Kept in prefs.txt in EngineHost.PrefsFolder, one "key=value" line each; loaded on first use, written by Save.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, int> values;

		internal static void Reset() { values = null; }
		static string FilePath { get { return Path.Combine(EngineHost.PrefsFolder ?? ".", "prefs.txt"); } }
		static Dictionary<string, int> Values
		{
			get
			{
				if (values != null)
					return values;
				values = new Dictionary<string, int>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int eq = line.LastIndexOf('=');
						if (eq > 0 && int.TryParse(line.Substring(eq + 1), out int v))
							values[line.Substring(0, eq)] = v;
					}
				return values;
			}
		}

		public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out int v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
			File.WriteAllLines(FilePath, Values.Select(kv => kv.Key + "=" + kv.Value));
		}
	}

	/// <summary>No network here: every request ends at once with an error.</summary>
	public sealed class WWW
	{
		public readonly string url;
		public WWW(string url) : this(url, null) { }
		public WWW(string url, byte[] postData)
		{
			this.url = url;
			Debug.Log("WWW: " + url + " (no network)");
		}
		public bool isDone { get { return true; } }
		public string text { get { return ""; } }
		public string error { get { return "no network"; } }
	}

	/// <summary>Nothing is drawn.</summary>
	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void Label(string text, params object[] options) { }
	}
}
