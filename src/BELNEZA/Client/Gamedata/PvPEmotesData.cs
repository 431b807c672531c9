/*
 * One PvP emote: its ID, how long it shows, the localization ID of its text, and the prefab it
 * uses.
 */
using System;
//
// ### CUSTOM CODE SECTION ###
//
using BELNEZA.Client.Gamedata;
using Newtonsoft.Json;
namespace BELNEZA.Client.Gamedata {
	public class PvPEmotesData 
	{
		//MEMBER_FIELDS
		[JsonProperty ("id")]
		public String Id;
		[JsonProperty ("emote_time")]
		public Single EmoteTime;
		[JsonProperty ("emote_string")]
		public String EmoteLocId;
		[JsonProperty ("emote_prefab")]
		public String EmotePrefab;
	}
}
