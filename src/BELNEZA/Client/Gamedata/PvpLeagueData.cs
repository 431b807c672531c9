/*
 * Holds one PvP league's settings as read from JSON, and lazily derives the card IDs unlocked at
 * that league from the card gamedata reached through ServiceLocator.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using BELNEZA.Keystone.Services;

namespace BELNEZA.Client.Gamedata
{
	public class PvpLeagueData
	{
		[JsonProperty("id")]
		public string Id;

		[JsonProperty("loc_id")]
		public string LocId;

		[JsonProperty("lid")]
		public string LevelId;

		[JsonProperty("num")]
		public int Number;

		[JsonProperty("req")]
		public int TrophiesForPromo;

		[JsonProperty("dem")]
		public int TrophiesForDemo;

		[JsonProperty("unl")]
		public List<string> Unlocks;

		[JsonProperty("b_re")]
		public List<int> BattleRewardsAmounts;

		[JsonProperty("don_max")]
		public int GuildMaxDailyDonationsAmount;

		[JsonProperty("g_don")]
		public List<int> GuildDonateAmounts;

		[JsonProperty("g_req")]
		public List<int> GuildRequestAmounts;

		[JsonProperty("g_h")]
		public int GuildRequestHours;

		[JsonProperty("c_reward")]
		public int WinCurrencyReward;

		[JsonIgnore]
		private List<string> _cardUnlocks = new List<string>();

		[JsonIgnore]
		public List<string> CardUnlocks
		{
			get
			{
				// The list starts empty, so the first read fills it; if no card matches, it stays
				// empty and every later read scans the cards again.
				if (this._cardUnlocks == null || this._cardUnlocks.Count <= 0)
				{
					this.FillCardUnlocks();
				}
				return this._cardUnlocks;
			}
		}

		/// <summary>
		/// Appends rather than replaces, so it must only run while the list is empty; cards marked
		/// Hidden are skipped even when their ArenaUnlock equals this league's Number.
		/// </summary>
		private void FillCardUnlocks()
		{
			CardWrapper cardWrapper = ServiceLocator.Get<IGamedataProvider>().Gamedata.Cards;
			List<CardModel> items = cardWrapper.Items;
			for (int i = 0; i < items.Count; i++)
			{
				CardModel cardModel = items[i];
				if (cardModel.AvailableDateType != CardModel.AvailableType.Hidden)
				{
					if (cardModel.ArenaUnlock == this.Number)
					{
						this._cardUnlocks.Add(cardModel.ID);
					}
				}
			}
		}
	}
}
