/*
 * Logging entry points whose bodies are empty, so Log, LogWarning and LogError calls produce no
 * output.
 */
using UnityEngine;

namespace BELNEZA.Simulation {
	public class AIDebug {
		public static void Log(object logObject) {
		}

		public static void LogWarning(object logObject) {
		}

		public static void LogError(object logObject) {
		}
	}
}
