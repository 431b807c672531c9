/*
 * One telemetry rule from JSON: an ID, an event ID and a frequency.
 */
using Newtonsoft.Json;

namespace BELNEZA.Client.Gamedata
{
	public class TelemetryData
	{
		[JsonProperty("id")]
		public string ID;

		[JsonProperty("e_id")]
		public string event_id;

		[JsonProperty("freq")]
		public int frequency;
	}
}
