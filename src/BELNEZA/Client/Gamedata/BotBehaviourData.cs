/*
 * JSON-mapped bot behaviour row keyed by a string id, holding action frequency and initial card
 * wait values.
 */
using Newtonsoft.Json;
using BELNEZA.Client.Gamedata;
using BELNEZA.Keystone;
using BELNEZA.Simulation;
using UnityEngine;

namespace BELNEZA.Client.Gamedata {
	public class BotBehaviourData {
		[JsonProperty("id")]
		public string Id;
		[JsonProperty("action_freq")]
		public float ActionFrequency;
		[JsonProperty("card_wait")]
		public int InitialCardWait;
	}
}
