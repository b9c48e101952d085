// Stands in for the Unity engine: input set by the host, simulated time, the screen, the debug log.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		Mouse0 = 323, Mouse1, Mouse2
	}

	/// <summary>Axes and keys as the host sets them; a pressed key is "down" for one frame.</summary>
	public static class Input
	{
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static readonly List<KeyCode> queued = new List<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		public static Vector3 mousePosition;

		internal static void BeginFrame() { down.UnionWith(queued); queued.Clear(); }
		internal static void EndFrame() { down.Clear(); }
		internal static void Reset() { axes.Clear(); queued.Clear(); down.Clear(); mousePosition = Vector3.zero; }

		/// <summary>
		/// An axis the host never set reads 0 here; Unity throws an ArgumentException for an axis
		/// not set up in its input manager.
		/// </summary>
		public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyDown(string name) { return down.Contains(ToKey(name)); }
		public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }

		/// <summary>Unity's key names: "space", "a".."z", "0".."9", "escape", "return", "up"...</summary>
		static KeyCode ToKey(string name)
		{
			name = name.ToLowerInvariant();
			if (name.Length == 1 && name[0] >= 'a' && name[0] <= 'z')
				return KeyCode.A + (name[0] - 'a');
			if (name.Length == 1 && name[0] >= '0' && name[0] <= '9')
				return KeyCode.Alpha0 + (name[0] - '0');
			switch (name)
			{
				case "space": return KeyCode.Space;
				case "escape": return KeyCode.Escape;
				case "return": return KeyCode.Return;
				case "tab": return KeyCode.Tab;
				case "backspace": return KeyCode.Backspace;
				case "up": return KeyCode.UpArrow;
				case "down": return KeyCode.DownArrow;
				case "left": return KeyCode.LeftArrow;
				case "right": return KeyCode.RightArrow;
				default: throw new ArgumentException("Input Key named: " + name + " is unknown");
			}
		}
	}

	/// <summary>Simulated: 0.02 s a frame, the loop never sleeps.</summary>
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		/// <summary>0 stops the game clock and the physics (no FixedUpdate); real time goes on.</summary>
		public static float timeScale { get; set; } = 1f;

		internal static void Advance()
		{
			frameCount++;
			// Put back to 0.02 every frame, so a value the game assigns lasts only until the next
			// Advance; Unity keeps an assigned fixedDeltaTime.
			fixedDeltaTime = 0.02f;
			deltaTime = 0.02f * timeScale;
			time += deltaTime;
			realtimeSinceStartup = (float)(frameCount * 0.02);
		}
		internal static void Reset()
		{
			time = deltaTime = realtimeSinceStartup = 0f;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
			frameCount = 0;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 800 by 600 in this stub; Unity reports the real screen size.
		/// </summary>
		public static int width { get { return 800; } }
		public static int height { get { return 600; } }
		public static bool showCursor = true;
	}

	/// <summary>Writes through EngineHost.Log.</summary>
	public static class Debug
	{
		public static void Log(object message) { EngineHost.Log?.Invoke(message?.ToString() ?? "Null"); }
		public static void LogWarning(object message) { EngineHost.Log?.Invoke("Warning: " + message); }
		public static void LogError(object message)
		{
			EngineHost.ErrorCount++;
			EngineHost.Log?.Invoke("Error: " + message);
		}
	}
}
