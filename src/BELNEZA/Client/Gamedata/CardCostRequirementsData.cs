/*
 * JSON-mapped row giving, for one card level, the soft currency required for each of the four
 * rarities.
 */
using Newtonsoft.Json;

namespace BELNEZA.Client.Gamedata {
	public class CardCostRequirementsData {
		[JsonProperty("level")]
		public int Level;
		[JsonProperty("req_com")]
		public int RequiredCurrencyCommon;
		[JsonProperty("req_rar")]
		public int RequiredCurrencyRare;
		[JsonProperty("req_epi")]
		public int RequiredCurrencyEpic;
		[JsonProperty("req_leg")]
		public int RequiredCurrencyLegendary;
	}
}
