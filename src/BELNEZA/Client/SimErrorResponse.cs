/*
 * Holds the error messages and match id read from a JSON error response.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BELNEZA.Client {
	public class SimErrorResponse {
		[JsonProperty("errors")]
		public List<string> Errors;
		[JsonProperty("match_id")]
		public string MatchId;
	}
}
