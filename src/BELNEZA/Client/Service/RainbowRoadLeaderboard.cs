/*
 * JSON shapes for the Rainbow Road positions reply: a "positions" object holding user and guild
 * integers.
 */
using Newtonsoft.Json;
namespace BELNEZA.Client.Service {
	public class RainbowRoadLeaderboardPositions {
		[JsonPropertyAttribute("positions")]
		public RainbowRoadScores Positions;
	}

	public class RainbowRoadScores{
		[JsonPropertyAttribute("user")]
		public int User;
		[JsonPropertyAttribute("guild")]
		public int Guild;
	}
}
