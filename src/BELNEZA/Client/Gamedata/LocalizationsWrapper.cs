/*
 * String-keyed table pairing each ID with its text, which the JSON calls "desc".
 */
using Newtonsoft.Json;

namespace BELNEZA.Client.Gamedata {
	public class LocalizationWrapper : BaseGameData <LocalizationData, string> {

	}

	public class LocalizationData {
		[JsonProperty("id")]
		public string ID;
		[JsonProperty("desc")]
		public string Text;
	}
}
