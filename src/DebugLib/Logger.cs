namespace DebugLib
{
	/// <summary>
	/// Log entry point of the debug library; writes to the engine log.
	/// </summary>
	public static class Logger
	{
		public static void LogError(string message)
		{
			UnityEngine.Debug.LogError(message);
		}
	}
}
