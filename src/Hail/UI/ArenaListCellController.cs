/*
 * Displays one league row in the arena list. Init stores the league data and starts a coroutine
 * that fills the row a frame later: the icon, the names, the trophy threshold and the card unlock
 * cells. The coroutine also picks an animation clip from how this league compares with the
 * player's league, and it hides the info button for the training league. The info button opens the
 * stored league in the arena info popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using BELNEZA.Client.Gamedata;
using BELNEZA.Client;
using BELNEZA.Keystone.Services;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Hail.UI
{
	public class ArenaListCellController : BELNEZA.Keystone.UI.ScrollViewCell
	{
		private const string ANIM_CLIP_IDLE = "ArenaCell_Idle";
		private const string ANIM_CLIP_CURRENT = "ArenaCell_Current";
		private const string ANIM_CLIP_LOCKED = "ArenaCell_Locked";

		[SerializeField] private Animation Animation;
		[SerializeField] private Image LeagueBg;
		[SerializeField] private Image LeagueIcon;
		[SerializeField] private TextMeshProUGUI LeagueName;
		[SerializeField] private TextMeshProUGUI LeagueNumber;
		[SerializeField] private TextMeshProUGUI Trophies;
		[SerializeField] private RectTransform Unlocks;
		[SerializeField] private GameObject UnlocksGroup;
		[SerializeField] private GameObject InfoButtonGroup;

		private PvpLeagueData _leagueData;

		private List<ArenaUnlocksCellController> _cells = new List<ArenaUnlocksCellController>();

		public void Init(PvpLeagueData leagueData, int playerLeague)
		{
			_leagueData = leagueData;

			StartCoroutine( SetView( leagueData, playerLeague));
		}

		private IEnumerator SetView(PvpLeagueData leagueData, int playerLeague)
		{ 
			// Waiting a frame means every field below is written on the next frame. Until then the
			// cell shows whatever it held before.
			yield return null;

			if (LeagueIcon != null)
			{
				LeagueIcon.sprite = UIPrefabsManager.LoadSprite("Hail/CommonIcons/Leagues/" + leagueData.Id);
			}
			if (LeagueName != null)
			{
				LeagueName.text = LocalizationProvider.Localize(leagueData.LocId);
			}
			if (LeagueNumber != null)
			{
				LeagueNumber.text = LocalizationProvider.Localize("ID_CARD_SLOT_ARENA") + " " + leagueData.Number;
			}
			if (Trophies != null)
			{
				Trophies.text = leagueData.TrophiesForPromo.ToString();
			}

			if (Unlocks != null)
			{
				List<string> unlocksArray = leagueData.CardUnlocks;
				// Unlock cells are spawned only while the list is empty, so later calls reuse the
				// cells from the first call. Only the first min(cells, unlocks) of them are
				// re-initialized.
				if (_cells == null || _cells.Count <= 0)
				{
					for (int i = 0; i < unlocksArray.Count; ++i)
					{
						ArenaUnlocksCellController cell = UIPrefabsManager.Load<ArenaUnlocksCellController>("Hail/2.0_MainHub/ArenaUnlocksCell");
						cell.transform.SetParent(Unlocks, false);
						_cells.Add(cell);
					}
				}
				for (int cellIndex = 0; cellIndex < _cells.Count; ++cellIndex)
				{
					ArenaUnlocksCellController cell = _cells[cellIndex];
					if (cellIndex < unlocksArray.Count)
					{
						cell.Init(unlocksArray[cellIndex], playerLeague);
					}
				}

				if (UnlocksGroup != null)
				{
					// The whole unlocks group is hidden when the league has no card unlocks.
					UnlocksGroup.SetActive( unlocksArray.Count > 0);
				}
			}

			if (Animation != null)
			{
				int leagueNumber = leagueData.Number;
				// E.g. with the player in league 3, league 3 plays the current clip, league 5 the
				// locked clip and league 2 the idle clip.
				if (leagueNumber == playerLeague)
				{
					Animation.Play( ANIM_CLIP_CURRENT);
				}
				else
				{
					if (leagueNumber > playerLeague)
					{
						Animation.Play( ANIM_CLIP_LOCKED);
					}
					else
					{
						Animation.Play( ANIM_CLIP_IDLE);
					}
				}
			}

			if (InfoButtonGroup != null)
			{
				InfoButtonGroup.SetActive( leagueData.Number != (int)PVPLeagueTypes.LEAGUE_TRAINING);
			}
		}

		public void OnClickInfo()
		{
			// Relies on Init having set _leagueData.
			ArenaInfoPopupController infoPopup = WindowsManager.Open<ArenaInfoPopupController>("Hail/2.0_MainHub/2.3.2_ArenaInfo");
			infoPopup.Init(_leagueData);
		}
	}
}
