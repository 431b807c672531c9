/*
 * Holds the centre and diameter of a splash area; AIDamageOrder posts it with SPLASH_INDICATOR
 * events.
 */
namespace BELNEZA.Simulation {
	public class AIConfig_Splash {
		public int Size;
		public int X, Y;

		public AIConfig_Splash(int x, int y, int d) {
			X = x;
			Y = y;
			Size = d;
		}
	}
}
