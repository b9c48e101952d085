using System.Text;

/// <summary>
/// Text formatting for the HUD and the reward pages.
/// </summary>
public static class StringUtils
{
	/// <summary>Digits grouped by three with separator: (12345, ",") gives "12,345".</summary>
	public static string FormatGroupSeparator(int value, string separator)
	{
		string digits = System.Math.Abs((long)value).ToString();
		StringBuilder sb = new StringBuilder();
		if (value < 0)
			sb.Append('-');
		for (int i = 0; i < digits.Length; i++)
		{
			if (i > 0 && (digits.Length - i) % 3 == 0)
				sb.Append(separator);
			sb.Append(digits[i]);
		}
		return sb.ToString();
	}

	/// <summary>
	/// A time in seconds as "mm:ss" (whole seconds, rounded down; negative shows as zero): 179.4 gives
	/// "02:59". With hundredths it also shows ".hh".
	/// </summary>
	public static string MillisecondsToTime(float seconds, bool hundredths)
	{
		if (seconds < 0.0f)
			seconds = 0.0f;
		int centis = (int)(seconds * 100.0f);
		int whole = centis / 100;
		string text = (whole / 60).ToString("00") + ":" + (whole % 60).ToString("00");
		if (hundredths)
			text += "." + (centis % 100).ToString("00");
		return text;
	}
}
