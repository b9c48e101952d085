using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's texts in each language, read from Resources/Localization/&lt;code&gt;.txt (plain key=text
/// lines; "\n" in a text is a line break). Listeners get "OnLanguageChanged" when the language changes.
/// </summary>
public class Localizations
{
	/// <summary>The setting that names the player's language (the host sets it from --language).</summary>
	public const string LanguageVariable = "GAME_LANGUAGE";
	public const string DefaultLanguage = "en";

	protected static Localizations instance = null;
	public static Localizations Instance
	{
		get
		{
			if (null == instance)
				instance = new Localizations();
			return instance;
		}
	}

	/// <summary>The language the texts are shown in.</summary>
	public string currentLanguage = DefaultLanguage;

	/// <summary>The objects told "OnLanguageChanged" on a change.</summary>
	public List<GameObject> listeners = new List<GameObject>();

	protected Dictionary<string, Dictionary<string, string>> texts = null;
	protected string mcLanguageCode = null;

	/// <summary>The player's language (from the GAME_LANGUAGE setting, "en" when unset).</summary>
	public string mcLanguage
	{
		get
		{
			if (null == mcLanguageCode)
			{
				string value = Environment.GetEnvironmentVariable(LanguageVariable);
				mcLanguageCode = string.IsNullOrEmpty(value) ? DefaultLanguage : value.Trim().ToLowerInvariant();
			}
			return mcLanguageCode;
		}
	}

	public static string FolderPath
	{
		get { return Path.Combine(AppContext.BaseDirectory, "Resources", "Localization"); }
	}

	/// <summary>Starts the interface's texts: loads the translation files (once), takes the player's language
	/// setting (the language when it has texts) and forgets the listeners of an earlier start.</summary>
	public void initialize()
	{
		LoadTexts();
		mcLanguageCode = null;
		listeners.Clear();
		currentLanguage = CheckValidLanguage(mcLanguage);
	}

	protected void LoadTexts()
	{
		if (texts != null)
			return;
		texts = new Dictionary<string, Dictionary<string, string>>();
		if (Directory.Exists(FolderPath))
		{
			foreach (string file in Directory.GetFiles(FolderPath, "*.txt"))
				texts[Path.GetFileNameWithoutExtension(file).ToLowerInvariant()] = Load(file);
		}
		else
		{
			Debug.LogError("Localizations: no folder " + FolderPath);
		}
	}

	protected static Dictionary<string, string> Load(string file)
	{
		Dictionary<string, string> table = new Dictionary<string, string>();
		foreach (string line in File.ReadAllLines(file))
		{
			int eq = line.IndexOf('=');
			if (line.StartsWith("#") || eq <= 0)
				continue;
			table[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
		}
		return table;
	}

	/// <summary>Returns code when there are texts in that language, else "en".</summary>
	public string CheckValidLanguage(string code)
	{
		LoadTexts();
		return null != code && texts.ContainsKey(code.ToLowerInvariant()) ? code.ToLowerInvariant() : DefaultLanguage;
	}

	/// <summary>Switches the language and tells every listener.</summary>
	public void changeLanguage(string code)
	{
		currentLanguage = code;
		foreach (GameObject listener in listeners.ToArray())
		{
			if (listener != null)
				listener.SendMessage("OnLanguageChanged", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>The text of key in the current language, else in English, else the key itself.</summary>
	public string Get(string key)
	{
		LoadTexts();
		string text;
		Dictionary<string, string> table;
		if (null != currentLanguage && texts.TryGetValue(currentLanguage, out table) && table.TryGetValue(key, out text))
			return text;
		if (texts.TryGetValue(DefaultLanguage, out table) && table.TryGetValue(key, out text))
			return text;
		return key;
	}
}
