/*
 * Intro screen that names the battle's league. In Awake it picks the league whose level id matches
 * the current mode data, falling back to the player's own league, and writes the localized league
 * name and number.
 */
using UnityEngine;
using Hail.UI;
using BELNEZA.Keystone.UI;
using System.Collections.Generic;
using System;
using TMPro;

namespace Hail.UI
{
	public class BattleHudIntroBattleTypeScreenController : BattleHudIntroBaseScreenController
	{
		[SerializeField] private TextMeshProUGUI _LeagueNameText;
		[SerializeField] private TextMeshProUGUI _LeagueNumberText;
		
		protected override void Awake ()
		{
			base.Awake ();
			
			HailMode.HailData hailData = (HailMode.HailData) GameModeManager.Instance.CurrentModeData;
			
			if (hailData != null)
			{
				// The player's league is the default. Any match in the loop replaces it, and if
				// several leagues match, the last one wins.
				BELNEZA.Client.Gamedata.PvpLeagueData currentLeagueData = GamedataProvider.Gamedata.PvpLeaguesData.GetPlayerLeague();
				List<BELNEZA.Client.Gamedata.PvpLeagueData> pvpLeagueList = GamedataProvider.Gamedata.PvpLeaguesData.Items;
				
				for (int indexData = 0; indexData < pvpLeagueList.Count; indexData++)
				{
					if (hailData.LevelID.Equals (pvpLeagueList[indexData].LevelId))
					{
						currentLeagueData = pvpLeagueList[indexData];
					}
				}
				
				_LeagueNameText.text = LocalizationManager.Instance.Localize (currentLeagueData.LocId);
				// The league number fills the placeholder in the localized format string.
				_LeagueNumberText.text = string.Format (LocalizationManager.Instance.Localize ("ID_GLOBAL_LEAGUE_FORMAT"), currentLeagueData.Number);
			}
		}
	}
}
