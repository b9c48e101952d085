using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: `Host script.txt [--prefs DIR] [--language CODE] [--seed N]` (script "-" reads standard
/// input). Starts the game at its first scene and plays the script, one command a line ('#' starts a
/// comment): wait SECONDS, axis NAME VALUE (held), key NAME (one frame), click CLIPNAME, mouse X Y,
/// mousedown N, print, quit. Prints the engine log with the simulated time; exits 0 at the end.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		string script = null, prefs = Path.Combine(Directory.GetCurrentDirectory(), "prefs"), language = null;
		int? seed = null;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--prefs" && i + 1 < args.Length)
				prefs = args[++i];
			else if (args[i] == "--language" && i + 1 < args.Length)
				language = args[++i];
			else if (args[i] == "--seed" && i + 1 < args.Length)
				seed = int.Parse(args[++i], CultureInfo.InvariantCulture);
			else
				script = args[i];
		}
		if (script == null || script != "-" && !File.Exists(script))
		{
			Console.Error.WriteLine("usage: Host script.txt|- [--prefs DIR] [--language CODE] [--seed N]");
			return 2;
		}
		Directory.CreateDirectory(prefs);
		EngineHost.Log = delegate(string line) { Console.WriteLine("[{0,7:0.00}] {1}", Time.time, line); };
		GameHost.Start(prefs, language, seed);
		Console.WriteLine("[{0,7:0.00}] started at scene '{1}'", Time.time, Application.loadedLevelName);
		TextReader reader = script == "-" ? Console.In : new StreamReader(script);
		string command;
		while ((command = reader.ReadLine()) != null)
		{
			int hash = command.IndexOf('#');
			string[] words = (hash >= 0 ? command.Substring(0, hash) : command).Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length > 0 && !Execute(words))
				break;
		}
		return 0;
	}

	/// <summary>Runs one command; false to stop.</summary>
	static bool Execute(string[] w)
	{
		Console.WriteLine("[{0,7:0.00}] > {1}", Time.time, string.Join(" ", w));
		try
		{
			switch (w[0].ToLowerInvariant())
			{
			case "wait":
				GameHost.Run(Number(w[1]));
				break;
			case "axis":
				GameHost.SetAxis(w[1], Number(w[2]));
				break;
			case "key":
				GameHost.Press(w[1]);
				EngineHost.Step();
				break;
			case "click":
				if (!GameHost.Click(w[1]))
					Console.WriteLine("click {0}: no visible clip of that name", w[1]);
				break;
			case "mouse":
				EngineHost.SetMousePosition(new Vector3(Number(w[1]), Number(w[2]), 0f));
				break;
			case "mousedown":
				EngineHost.PressMouseButton((int)Number(w[1]));
				EngineHost.Step();
				break;
			case "print":
				Console.Write(GameHost.Stage.Dump());
				Console.WriteLine(GameHost.State());
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("unknown command: {0}", w[0]);
				break;
			}
		}
		catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
		{
			Console.WriteLine("bad command: {0}", e.Message);
		}
		return true;
	}

	static float Number(string text)
	{
		return float.Parse(text, CultureInfo.InvariantCulture);
	}
}
