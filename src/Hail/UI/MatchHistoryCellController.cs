/*
 * Fills one match-history row from a MatchCellInfo given to Init: outcome, trophy delta,
 * timestamp, both players' info and decks, replay state and a shortened match id. The cell keeps
 * that info so its click handlers can pass its Index to the watch and share callbacks supplied by
 * the owner. It also uses the info to put the matching nickname into the current profile tooltip.
 * MatchCellInfo derives the outcome from the two scores, and the replay flag switches between two
 * sets of GameObjects.
 */
using System.Collections;
using BELNEZA.Keystone.UI;
using BELNEZA.Client.Service;
using BELNEZA.Client;
using TMPro;
using UnityEngine;
using UI;

namespace Hail.UI
{
	public class MatchHistoryCellController : ScrollViewCell
	{
		// Score
		[SerializeField] private TextMeshProUGUI _OutcomeText;
		[SerializeField] private TextMeshProUGUI _TrophyDeltaText;
		[SerializeField] private TextMeshProUGUI _TimestampText;

		// Player
		[SerializeField] private TextMeshProUGUI _PlayerScoreText;
		[SerializeField] private UserInfoController _PlayerInfo;
		[SerializeField] private PlayerDeckDisplayController _PlayerDeckDisplay;

		// Opponent
		[SerializeField] private TextMeshProUGUI _OpponentScoreText;
		[SerializeField] private UserInfoController _OpponentInfo;
		[SerializeField] private PlayerDeckDisplayController _OpponentDeckDisplay;

		// Replay states
		[SerializeField] private GameObject[] _ShowWhenReplayAvailable;
		[SerializeField] private GameObject[] _ShowWhenReplayDisabled;

		// MATCH ID
		[SerializeField] private TextMeshProUGUI _MatchId;
		[SerializeField] private MaterialPresetAnimation _OutcomeTextMaterial;

		// Config
		private MatchCellInfo _matchConfig;

		public void Init(MatchCellInfo matchConfig)
		{
			_matchConfig = matchConfig;

			// A null config is still stored, so later watch and share clicks do nothing while the
			// shown content stays as it was.
			if (matchConfig == null)
			{
				return;
			}

			// Score
			string outcomeString = string.Empty;
			MaterialPresetAnimation.MaterialStyles outcomeMaterial = MaterialPresetAnimation.MaterialStyles.DISABLED;
			// Any outcome that is neither defeat nor draw is shown as victory. The material
			// matches it: INVALID for defeat, DISABLED for draw and IDLE for victory.
			if (_matchConfig.Outcome == (int)BattleResults.DEFEAT)
			{
				outcomeString = LocalizationProvider.Localize("ID_GLOBAL_BATTLERESULTS_DEFEAT");
				outcomeMaterial = MaterialPresetAnimation.MaterialStyles.INVALID;
			}
			else if (_matchConfig.Outcome == (int)BattleResults.DRAW)
			{
				outcomeString = LocalizationProvider.Localize("ID_GLOBAL_BATTLERESULTS_DRAW");
				outcomeMaterial = MaterialPresetAnimation.MaterialStyles.DISABLED;
			}
			else
			{
				outcomeString = LocalizationProvider.Localize("ID_GLOBAL_BATTLERESULTS_VICTORY");
				outcomeMaterial = MaterialPresetAnimation.MaterialStyles.IDLE;
			}

			if (_OutcomeText != null)
			{
				_OutcomeText.text = outcomeString;
				// The material is only set when the outcome text itself exists.
				if (_OutcomeTextMaterial != null)
				{
					_OutcomeTextMaterial.SetTextMaterial(outcomeMaterial);
				}
			}

			TMProExtension.Text(_TrophyDeltaText, matchConfig.matchInfo.TrophyDelta.ToString());
			// The timestamp is scaled by 1000 before relative-time formatting, for example 90
			// becomes 90000. The L suffix makes the product a long.
			TMProExtension.Text(_TimestampText, ChatMessage.GetTimeStampInDeltaTextFormat((matchConfig.matchInfo.Timestamp * 1000L)));

			// Player
			TMProExtension.Text(_PlayerScoreText, matchConfig.matchInfo.PlayerScore.ToString());
			UserInfoController.Config playerConfig = new UserInfoController.Config
			{
				Nickname = matchConfig.matchInfo.PlayerName,
				GuildIcon = matchConfig.matchInfo.PlayerGuildIcon,
				GuildName = matchConfig.matchInfo.PlayerGuildName,
				Trophies = matchConfig.matchInfo.PlayerTrophies,
			};
			if (_PlayerInfo != null)
			{
				_PlayerInfo.Init(playerConfig);
			}

			if (_PlayerDeckDisplay != null)
			{
				// Both deck displays get an empty string as their last argument.
				_PlayerDeckDisplay.Init(matchConfig.matchInfo.PlayerCards, matchConfig.matchInfo.PlayerTowers, matchConfig.matchInfo.PlayerAbilities, string.Empty);
			}

			// Opponent
			TMProExtension.Text(_OpponentScoreText, matchConfig.matchInfo.OpponentScore.ToString());
			UserInfoController.Config opponentConfig = new UserInfoController.Config
			{
				Nickname = matchConfig.matchInfo.OpponentName,
				GuildIcon = matchConfig.matchInfo.OpponentGuildIcon,
				GuildName = matchConfig.matchInfo.OpponentGuildName,
				Trophies = matchConfig.matchInfo.OpponentTrophies,
			};
			if (_OpponentInfo != null)
			{
				_OpponentInfo.Init(opponentConfig);
			}

			if (_OpponentDeckDisplay != null)
			{
				_OpponentDeckDisplay.Init(matchConfig.matchInfo.OpponentCards, matchConfig.matchInfo.OpponentTowers, matchConfig.matchInfo.OpponentAbilities, string.Empty);
			}

			// Replay
			bool replayAvailable = matchConfig.replayAvailable;
			// The replay flag was computed by the owner when the config was built. The cell only
			// picks which object group to show.
			if (replayAvailable)
			{
				SetReplayAvailableState();
			}
			else
			{
				SetReplayDisabledState();
			}

			//Match ID
			string matchID = matchConfig.matchInfo.MatchId;
			if (_MatchId != null && (!string.IsNullOrEmpty(matchID)))
			{
				// Only ids longer than four characters are shown, as "ID: " plus the last five
				// characters; "A1B2C3D4" gives "ID: 2C3D4". Shorter ids leave the text unchanged.
				if (matchID.Length > 4)
				{
					_MatchId.text = string.Format("ID: {0}", matchID.Substring(matchID.Length - 5, 5));
				}
			}
		}

		/// <summary>
		/// The two state methods are exact opposites: each activates one array and deactivates the
		/// other.
		/// </summary>
		public void SetReplayDisabledState()
		{
			ToggleObjects(_ShowWhenReplayAvailable, false);
			ToggleObjects(_ShowWhenReplayDisabled, true);
		}

		public void SetReplayAvailableState()
		{
			ToggleObjects(_ShowWhenReplayAvailable, true);
			ToggleObjects(_ShowWhenReplayDisabled, false);
		}

		/// <summary>
		/// Null entries in the array are skipped, so empty inspector slots cause no error.
		/// </summary>
		private void ToggleObjects(GameObject[] objects, bool active)
		{
			for (int i = 0; i < objects.Length; i++)
			{
				if (objects[i] != null)
				{
					objects[i].SetActive(active);
				}
			}
		}

		// --------------
		// ON CLICK
		// --------------
		public void OnClickWatch()
		{
			// The owner receives this cell's Index, which it uses to find the match in its own
			// list.
			if (_matchConfig != null && _matchConfig.OnClickWatch != null)
			{
				_matchConfig.OnClickWatch(_matchConfig.Index);
			}
		}

		public void OnClickShare()
		{
			if (_matchConfig != null && _matchConfig.OnClickShare != null)
			{
				_matchConfig.OnClickShare(_matchConfig.Index);
			}
		}

		public void OnClickPlayer1()
		{
			StartCoroutine(OnClickPlayerRoutine(true));
		}

		public void OnClickPlayer2()
		{
			StartCoroutine(OnClickPlayerRoutine(false));
		}

		/// <summary>
		/// Waits one frame before reading GlobalTooltipController.CURRENT_TOOLTIP. If no tooltip
		/// exists or it lacks a ProfileTooltipController, nothing happens; otherwise it shows the
		/// chosen side's nickname.
		/// </summary>
		IEnumerator OnClickPlayerRoutine(bool isPlayer1)
		{
			yield return null;

			GlobalTooltipController tooltip = GlobalTooltipController.CURRENT_TOOLTIP;
			if (tooltip == null)
			{
				yield break;
			}

			ProfileTooltipController profile = tooltip.GetComponent<ProfileTooltipController>();
			if (profile != null)
			{
				ProfileTooltipController.Config playerTooltipConfig = new ProfileTooltipController.Config();
				if (isPlayer1)
				{
					playerTooltipConfig.Nickname = _matchConfig.matchInfo.PlayerName;
				}
				else
				{
					playerTooltipConfig.Nickname = _matchConfig.matchInfo.OpponentName;
				}
				profile.Init(playerTooltipConfig);
			}
		}

		public class MatchCellInfo
		{
			public int Index;
			public MatchInfo matchInfo;
			public bool replayAvailable;

			public System.Action<int> OnClickWatch;
			public System.Action<int> OnClickShare;

			/// <summary>
			/// Scores 3 to 1 give VICTORY, 1 to 3 give DEFEAT and 2 to 2 give DRAW. The value comes
			/// back as the int form of BattleResults, which is why Init compares against casts.
			/// </summary>
			public int Outcome
			{
				get
				{
					if (matchInfo.PlayerScore > matchInfo.OpponentScore)
					{
						return (int)BattleResults.VICTORY;
					}
					else if (matchInfo.PlayerScore < matchInfo.OpponentScore)
					{
						return (int)BattleResults.DEFEAT;
					}
					else
					{
						return (int)BattleResults.DRAW;
					}
				}
			}
		}
	}
}
