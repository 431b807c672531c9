using UnityEngine;

namespace BELNEZA
{
	/// <summary>
	/// Debug tools for debug launches.
	/// </summary>
	public static class Debug
	{
		/// <summary>
		/// Creates the persistent debug drawing manager (HailDebugManager) unless one exists.
		/// </summary>
		public static void Initialize()
		{
			if (HailDebugManager.Instance == null)
			{
				GameObject go = new GameObject("HailDebugManager");
				go.AddComponent<HailDebugManager>();
				Object.DontDestroyOnLoad(go);
			}
		}
	}
}
