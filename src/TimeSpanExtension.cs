using System;
using System.Text;

public static class TimeSpanExtension
{
	/// <summary>
	/// Counts down as days, hours, minutes and seconds ("1d 4h", "3m 5s", "45s"): starts at the
	/// largest unit that is not zero and shows at most maxUnits units.
	/// </summary>
	public static string GetFormattedTime(this TimeSpan span, int maxUnits)
	{
		int[] values = { span.Days, span.Hours, span.Minutes, span.Seconds };
		string[] suffixes = { "d", "h", "m", "s" };

		int first = 0;
		while (first < values.Length - 1 && values[first] <= 0)
		{
			first++;
		}

		StringBuilder text = new StringBuilder();
		for (int i = first; i < values.Length && i < first + Math.Max(1, maxUnits); i++)
		{
			if (text.Length > 0)
			{
				text.Append(' ');
			}
			text.Append(Math.Max(0, values[i])).Append(suffixes[i]);
		}
		return text.ToString();
	}
}
