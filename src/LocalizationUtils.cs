using System.Collections.Generic;
using pumpkin.display;
using pumpkin.text;
using UnityEngine;

/// <summary>
/// On GameManagers: puts translated texts into Flash text fields and buttons, and redoes them when the
/// language changes. A text in braces ("{key}") is a key; any other text ("+100") is shown as is.
/// </summary>
public class LocalizationUtils : MonoBehaviour
{
	protected Dictionary<TextField, string> texts = new Dictionary<TextField, string>();
	protected Dictionary<MovieClip, LocalizedButton> buttons = new Dictionary<MovieClip, LocalizedButton>();

	/// <summary>"{key}" gives the key's text in the current language; other text stays as it is.</summary>
	public static string Translate(string text)
	{
		if (null != text && text.Length > 2 && text.StartsWith("{") && text.EndsWith("}"))
			return Localizations.Instance.Get(text.Substring(1, text.Length - 2));
		return text;
	}

	public void AddTranslationText(TextField field, string text)
	{
		if (null == field)
			return;
		texts[field] = text;
		field.text = Translate(text);
	}

	/// <summary>Makes mc a LocalizedButton labelled key (once per clip; later calls update it).</summary>
	public LocalizedButton AddTranslationButton(MovieClip mc, string key, LocalizedButton.ButtonType type, LocalizedButton.Alignment alignment, bool arrow, bool externalStates)
	{
		if (null == mc)
			return null;
		LocalizedButton button;
		if (buttons.TryGetValue(mc, out button))
			button.Setup(key, type, alignment, arrow, externalStates);
		else
			buttons[mc] = button = new LocalizedButton(mc, key, type, alignment, arrow, externalStates);
		return button;
	}

	void OnLanguageChanged()
	{
		foreach (KeyValuePair<TextField, string> pair in texts)
			pair.Key.text = Translate(pair.Value);
		foreach (LocalizedButton button in buttons.Values)
			button.UpdateText();
	}
}
