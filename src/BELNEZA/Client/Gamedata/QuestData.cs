/*
 * Maps one quest's JSON entry to fields and turns its raw reward pairs into consumables on demand.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BELNEZA.Client.Gamedata
{
	public class QuestData
	{
		[JsonProperty("id")]
		public string Id;

		[JsonProperty("title")]
		public string TitleId;

		[JsonProperty("desc")]
		public string DescId;

		[JsonProperty("type")]
		public string Type;

		[JsonProperty("value")]
		public int AmountNeeded;

		[JsonProperty("rarity")]
		public string Rarity;

		[JsonProperty("icon")]
		public string Icon;

		[JsonProperty("rewards")]
		public List<GamedataKeyValueStringInteger> _rewards;

		/// <summary>
		/// Builds a new list from _rewards through Consumables on every read; nothing is cached.
		/// </summary>
		public List<IConsumable> Rewards
		{
			get
			{
				return Consumables.GetRewardConsumables(this._rewards);
			}
		}
	}
}
