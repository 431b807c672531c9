/*
 * Maps a treasure's JSON ID to the name of its asset.
 */
using Newtonsoft.Json;

namespace BELNEZA.Client.Gamedata
{
	public class TreasureData
	{
		[JsonProperty("id")]
		public string ID;

		[JsonProperty("asset")]
		public string AssetName;
	}
}
