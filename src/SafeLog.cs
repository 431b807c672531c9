/// <summary>
/// Error log for code that may run off the main thread (game data parsing); the engine log accepts
/// calls from any thread.
/// </summary>
public static class SafeLog
{
	public static void LogError(string message)
	{
		UnityEngine.Debug.LogError(message);
	}
}
