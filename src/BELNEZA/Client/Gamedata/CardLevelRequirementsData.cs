/*
 * JSON-mapped row giving, for one card level, how many duplicate cards each of the four rarities
 * requires.
 */
using Newtonsoft.Json;
using BELNEZA.Keystone;
using BELNEZA.Simulation;

namespace BELNEZA.Client.Gamedata {
	public class CardLevelRequirementsData {
		[JsonProperty("level")]
		public int Level;
		[JsonProperty("req_com")]
		public int RequiredDuplicatesCommon;
		[JsonProperty("req_rar")]
		public int RequiredDuplicatesRare;
		[JsonProperty("req_epi")]
		public int RequiredDuplicatesEpic;
		[JsonProperty("req_leg")]
		public int RequiredDuplicatesLegendary;
	}
}
