/// <summary>
/// Colour for a debug log line; NonUnity leaves the line uncoloured.
/// </summary>
public enum LogColor
{
	NonUnity,
	Yellow,
	Green,
	Purple,
}
