/*
 * Answers lookups over the league list: by player, by league Number and by trophy count. It also
 * picks a random level ID from those the leagues name, caching that ID list on first use.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using BELNEZA.Keystone.Services;
using UnityEngine;

namespace BELNEZA.Client.Gamedata
{
	public class PvpLeaguesDataWrapper : BaseGameData<PvpLeagueData, string>
	{
		private List<string> _allLevels = new List<string>();

		/// <summary>
		/// Fills the cache once from non-empty LevelId values, keeping duplicates, and returns the
		/// cached list itself; if no league has a level ID, the scan repeats on each call.
		/// </summary>
		public List<string> GetAllLevelIDs()
		{
			if (this._allLevels.Count < 1)
			{
				for (int i = 0; i < this.Items.Count; i++)
				{
					if (!string.IsNullOrEmpty(this.Items[i].LevelId))
					{
						this._allLevels.Add(this.Items[i].LevelId);
					}
				}
			}
			return this._allLevels;
		}

		public string GetRandomLevelID()
		{
			if (this._allLevels.Count < 1)
			{
				this.GetAllLevelIDs();
			}
			if (this._allLevels.Count > 0)
			{
				// With int bounds Range excludes the maximum, so index runs from 0 to Count - 1;
				// an ID listed by two leagues is twice as likely to be picked.
				int index = UnityEngine.Random.Range(0, this._allLevels.Count);
				return this._allLevels[index];
			}
			return "sc_lvl_arena_merged";
		}

		public PvpLeagueData GetPlayerLeague()
		{
			if (ClientManager.Instance == null)
			{
				return null;
			}
			for (int i = 0; i < this.Items.Count; i++)
			{
				if (this.Items[i].Number == ClientManager.Instance.UserStat.League)
				{
					return this.Items[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Matches on the league's Number field, not on its position in Items.
		/// </summary>
		public PvpLeagueData GetLeagueByIndex(int index)
		{
			if (this.Items == null)
			{
				return null;
			}
			for (int i = 0; i < this.Items.Count; i++)
			{
				if (this.Items[i].Number == index)
				{
					return this.Items[i];
				}
			}
			return null;
		}

		public string GetNameForLeagueNumber(int index)
		{
			if (this.Items == null)
			{
				return string.Empty;
			}
			for (int i = 0; i < this.Items.Count; i++)
			{
				if (this.Items[i].Number == index)
				{
					return this.Items[i].LocId;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Assumes Items ascend by TrophiesForPromo: with thresholds 0, 100, 300 a count of 150
		/// returns the second league and 500 returns the last, and a negative count matches no pair
		/// and also gets the last; an empty list makes the final index -1 and throws.
		/// </summary>
		public PvpLeagueData GetLeagueByTrophies(int trophies)
		{
			for (int i = 0; i < this.Items.Count; i++)
			{
				if (i == this.Items.Count - 1)
				{
					return this.Items[this.Items.Count - 1];
				}
				if (this.Items[i].TrophiesForPromo <= trophies && this.Items[i + 1].TrophiesForPromo > trophies)
				{
					return this.Items[i];
				}
			}
			return this.Items[this.Items.Count - 1];
		}
	}
}
