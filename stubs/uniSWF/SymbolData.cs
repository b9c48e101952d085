// Stands in for the uniSWF Flash player plug-in: the frames, labels and stops of the library symbols,
// read from the placeholder for the missing Flash art (Resources/Flash/symbols.txt; its format is
// described at its top).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace pumpkin.display
{
	/// <summary>
	/// One symbol's timeline: total frames, labels (frame numbers from 1) and the frames where it stops by itself.
	/// </summary>
	internal class SymbolData
	{
		public static string FilePath = Path.Combine(AppContext.BaseDirectory, "Resources", "Flash", "symbols.txt");

		protected static Dictionary<string, SymbolData> entries;

		protected static List<KeyValuePair<string, SymbolData>> patterns;

		protected static readonly SymbolData single = new SymbolData();

		public int totalFrames = 1;

		/// <summary>
		/// Labels in frame order.
		/// </summary>
		public List<KeyValuePair<int, string>> labels = new List<KeyValuePair<int, string>>();

		public HashSet<int> stops = new HashSet<int>();

		public bool stopsEverywhere;

		public int FrameOf(string label)
		{
			foreach (KeyValuePair<int, string> pair in labels)
			{
				if (string.Equals(pair.Value, label, StringComparison.OrdinalIgnoreCase))
				{
					return pair.Key;
				}
			}
			return 0;
		}

		/// <summary>
		/// The label of that frame or the nearest one before it (the first listed of a frame's labels); null when none.
		/// </summary>
		public string LabelAt(int frame)
		{
			string label = null;
			int labelFrame = 0;
			foreach (KeyValuePair<int, string> pair in labels)
			{
				if (pair.Key > frame)
				{
					break;
				}
				if (pair.Key > labelFrame)
				{
					label = pair.Value;
					labelFrame = pair.Key;
				}
			}
			return label;
		}

		public bool StopsAt(int frame)
		{
			return stopsEverywhere || stops.Contains(frame);
		}

		/// <summary>
		/// The data for a path "A/B/C": the whole path, then its shorter tails ("B/C", "C"), then the
		/// pattern ("bt*") matching the last name with the longest fixed part; else a one-frame clip.
		/// </summary>
		public static SymbolData Find(string path)
		{
			if (entries == null)
			{
				Load();
			}
			string tail = path;
			while (true)
			{
				SymbolData data;
				if (entries.TryGetValue(tail, out data))
				{
					return data;
				}
				int slash = tail.IndexOf('/');
				if (slash < 0)
				{
					break;
				}
				tail = tail.Substring(slash + 1);
			}
			SymbolData best = single;
			int bestLength = -1;
			foreach (KeyValuePair<string, SymbolData> pattern in patterns)
			{
				int star = pattern.Key.IndexOf('*');
				string prefix = pattern.Key.Substring(0, star);
				string suffix = pattern.Key.Substring(star + 1);
				if (tail.Length >= prefix.Length + suffix.Length && tail.StartsWith(prefix, StringComparison.Ordinal) && tail.EndsWith(suffix, StringComparison.Ordinal) && prefix.Length + suffix.Length > bestLength)
				{
					best = pattern.Value;
					bestLength = prefix.Length + suffix.Length;
				}
			}
			return best;
		}

		protected static void Load()
		{
			entries = new Dictionary<string, SymbolData>();
			patterns = new List<KeyValuePair<string, SymbolData>>();
			if (!File.Exists(FilePath))
			{
				Debug.LogError("Flash symbols placeholder not found: " + FilePath + " (every clip has one frame)");
				return;
			}
			foreach (string rawLine in File.ReadAllLines(FilePath))
			{
				string line = rawLine.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
				{
					continue;
				}
				string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				SymbolData data = Parse(words);
				if (words[0].Contains("*"))
				{
					patterns.Add(new KeyValuePair<string, SymbolData>(words[0], data));
				}
				else
				{
					entries[words[0]] = data;
				}
			}
		}

		/// <summary>
		/// Reads "key frames=N labels=a:1,b:20 stops=b,7" (stops=all: the clip never plays by itself).
		/// </summary>
		protected static SymbolData Parse(string[] words)
		{
			SymbolData data = new SymbolData();
			string stopList = null;
			for (int i = 1; i < words.Length; i++)
			{
				int eq = words[i].IndexOf('=');
				string key = (eq < 0) ? words[i] : words[i].Substring(0, eq);
				string value = (eq < 0) ? string.Empty : words[i].Substring(eq + 1);
				switch (key)
				{
				case "frames":
					data.totalFrames = Math.Max(1, int.Parse(value));
					break;
				case "labels":
					foreach (string item in value.Split(','))
					{
						string[] pair = item.Split(':');
						data.labels.Add(new KeyValuePair<int, string>(int.Parse(pair[1]), pair[0]));
					}
					break;
				case "stops":
					stopList = value;
					break;
				default:
					Debug.LogError("symbols.txt: " + words[0] + ": unknown field " + words[i]);
					break;
				}
			}
			data.labels = data.labels.OrderBy(p => p.Key).ToList();
			if (stopList == "all")
			{
				data.stopsEverywhere = true;
			}
			else if (stopList != null)
			{
				foreach (string stop in stopList.Split(','))
				{
					int frame;
					if (!int.TryParse(stop, out frame))
					{
						frame = data.FrameOf(stop);
					}
					if (frame < 1)
					{
						Debug.LogError("symbols.txt: " + words[0] + ": unknown stop " + stop);
					}
					data.stops.Add(frame);
				}
			}
			return data;
		}
	}
}
