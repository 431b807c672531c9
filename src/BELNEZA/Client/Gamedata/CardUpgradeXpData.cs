/*
 * JSON-mapped row giving the XP value at one card level for each of the four rarities.
 */
using Newtonsoft.Json;

namespace BELNEZA.Client.Gamedata {
	public class CardUpgradeXpData {
		[JsonProperty("level")]
		public int Level;
		[JsonProperty("xp_com")]
		public int XpCommon;
		[JsonProperty("xp_rar")]
		public int XpRare;
		[JsonProperty("xp_epi")]
		public int XpEpic;
		[JsonProperty("xp_leg")]
		public int XpLegendary;
	}
}
