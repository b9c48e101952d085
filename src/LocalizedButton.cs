using pumpkin.display;
using pumpkin.events;
using pumpkin.text;
using UnityEngine;

/// <summary>
/// A Flash button whose label is a translated text: it writes the text into the clip's "tfLabel" field,
/// shows its frames up/ov/dn, and passes its mouse events to every Localizations listener as
/// OnTranslationBtnsEnter/Leave/Click(this button). A press (MOUSE_DOWN) is the click, as for the
/// Interface's other buttons.
/// </summary>
public class LocalizedButton
{
	public enum ButtonType
	{
		small,
		big
	}

	public enum Alignment
	{
		left,
		center
	}

	public MovieClip mc;
	public string key;
	public ButtonType type;
	public Alignment alignment;
	/// <summary>Whether the clip's arrow ("mcArrow") shows.</summary>
	public bool arrow;
	/// <summary>When true, other handlers drive the clip's frames (as OTR_Interface.SetupButton does).</summary>
	public bool externalStates;

	public LocalizedButton(MovieClip mc, string key, ButtonType type, Alignment alignment, bool arrow, bool externalStates)
	{
		this.mc = mc;
		Setup(key, type, alignment, arrow, externalStates);
		mc.addEventListener(MouseEvent.MOUSE_ENTER, OnEnter);
		mc.addEventListener(MouseEvent.MOUSE_LEAVE, OnLeave);
		mc.addEventListener(MouseEvent.MOUSE_DOWN, OnClick);
	}

	public void Setup(string key, ButtonType type, Alignment alignment, bool arrow, bool externalStates)
	{
		this.key = key;
		this.type = type;
		this.alignment = alignment;
		this.arrow = arrow;
		this.externalStates = externalStates;
		if (!externalStates)
			mc.gotoAndStop("up");
		mc.getChildByName<MovieClip>("mcArrow").visible = arrow;
		UpdateText();
	}

	/// <summary>Writes the label in the current language.</summary>
	public void UpdateText()
	{
		mc.getChildByName<TextField>("tfLabel").text = LocalizationUtils.Translate(key);
	}

	protected void Notify(string message, string frame)
	{
		if (!externalStates)
			mc.gotoAndStop(frame);
		foreach (GameObject listener in Localizations.Instance.listeners.ToArray())
		{
			if (listener != null)
				listener.SendMessage(message, this, SendMessageOptions.DontRequireReceiver);
		}
	}

	protected void OnEnter(CEvent evt)
	{
		Notify("OnTranslationBtnsEnter", "ov");
	}

	protected void OnLeave(CEvent evt)
	{
		Notify("OnTranslationBtnsLeave", "up");
	}

	protected void OnClick(CEvent evt)
	{
		Notify("OnTranslationBtnsClick", "dn");
	}
}
