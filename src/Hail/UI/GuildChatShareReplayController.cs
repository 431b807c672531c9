/*
 * Shows a shared battle replay with both players' names and guilds plus a view count, all taken
 * from the payload's MatchInfo. Its buttons open the battle result popup, start the replay in this
 * guild's context, or fill the profile tooltip for either player. Every handler does nothing while
 * no MatchInfo is stored.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using BELNEZA.Client;
using BELNEZA.Client.Service;
using BELNEZA.Client.Model;

namespace Hail.UI
{
	public class GuildChatShareReplayController : GuildChatCellBaseController 
	{
		[SerializeField]
		private Text _Player1Name;

		[SerializeField]
		private Text _Player1Guild;

		[SerializeField]
		private Text _Player2Name;

		[SerializeField]
		private Text _Player2Guild;

		[SerializeField]
		private Text _Views;

		private MatchInfo _matchInfo;

		public override void Init (ChatMessage message)
		{
			// Without a message or payload the cell is left untouched; not even the base fields
			// are set.
			if(message == null || message.Payload == null)
			{
				return;
			}
			
			base.Init(message);

			_matchInfo = message.Payload.MatchData;
			
			// With no match data the player texts are not filled and the buttons do nothing.
			if(_matchInfo == null)
			{
				return;
			}

			_Player1Name.text = BELNEZA.Client.Model.User.GetDisplayName(_matchInfo.PlayerName);
			_Player1Guild.text = _matchInfo.PlayerGuildName;
			_Player2Name.text = BELNEZA.Client.Model.User.GetDisplayName(_matchInfo.OpponentName);
			_Player2Guild.text = _matchInfo.OpponentGuildName;
			_Views.text = string.Format(LocalizationProvider.Localize("ID_GLOBAL_VIEW_COUNT"), message.Payload.ReplayViews);
		}

		public void OnClickInfo()
		{
			if(_matchInfo == null)
			{
				return;
			}

			BattleResultsPopupController w = WindowsManager.Open<BattleResultsPopupController>("Hail/2.0_MainHub/Guilds/6.1.2.2_BattleResult", UILayer.POPUP);
			w.Init(_matchInfo);

		}

		public void OnClickWatch()
		{
			if(_matchInfo == null)
			{
				return;
			}

			// The replay is identified by the match id, the local user's guild id, this message's
			// timestamp and the first player's id.
			HailReplayManager.StartReplay(new ReplayOptions{ MatchId = _matchInfo.MatchId, GuildId = ClientManager.Instance.UserStat.GuildId, MessageId = _message.Timestamp, UserId = _matchInfo.PlayerID}, string.Empty, false);
		}

		public void OnClickShowPlayer1()
		{
			StartCoroutine(ShowProfileRoutine(true));
		}

		public void OnClickShowPlayer2()
		{
			StartCoroutine(ShowProfileRoutine(false));
		}
		
		private IEnumerator ShowProfileRoutine(bool isPlayer1)
		{
			// Same one-frame wait as the base cell, then picks either the player or the opponent
			// name.
			yield return null;
			
			GlobalTooltipController tooltip = GlobalTooltipController.CURRENT_TOOLTIP;
			
			if(tooltip == null)
			{
				yield break;
			}
			
			ProfileTooltipController profile = tooltip.GetComponent<ProfileTooltipController>();
			
			if(profile != null)
			{
				ProfileTooltipController.Config c = new ProfileTooltipController.Config();
				if(isPlayer1)
				{
					c.Nickname = _matchInfo.PlayerName;
				}
				else
				{
					c.Nickname = _matchInfo.OpponentName;
				}
				
				profile.Init(c);
			}
		}

	}
}
