using UnityEngine;

/// <summary>
/// Game-side error and warning log.
/// </summary>
public static class HailDebug
{
	public static void Error(string message)
	{
		Debug.LogError(message);
	}

	public static void Warning(string message)
	{
		Debug.LogWarning(message);
	}
}
