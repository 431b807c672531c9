/*
 * Shows a guild join request with accept and reject buttons that only leaders and co-leaders can
 * use. Init enables both only when StatusCounter is 0 and the local user holds one of those ranks.
 * The click handlers check the rank again, disable the clicked button and send the decision keyed
 * by the message timestamp. Info opens the requester's player info popup.
 */
using UnityEngine;
using BELNEZA.Client;
using BELNEZA.Keystone.UI;
using BELNEZA.Client.Service;
using BELNEZA.Events;
using BELNEZA.Keystone;
using BELNEZA.Client.Model;
using UnityEngine.UI;
using BELNEZA.Keystone.Services;

namespace Hail.UI
{
	public class GuildChatJoinRequestController : GuildChatCellBaseController
	{
		[SerializeField]
		private ButtonBaseController _RejectButton;
		
		[SerializeField]
		private ButtonBaseController _AcceptButton;

		public override void Init (ChatMessage message)
		{
			base.Init (message);

			// Any nonzero StatusCounter disables both buttons, whatever the user's rank.
			if(_message.StatusCounter == 0)
			{
				if(ClientManager.Instance.UserStat.GuildUserStatus == GuildUserStatus.LEADER ||
				   ClientManager.Instance.UserStat.GuildUserStatus == GuildUserStatus.CO_LEADER)
				{
					_AcceptButton.SetState(ButtonState.ACTIVE);
					_RejectButton.SetState(ButtonState.ACTIVE);
				}
				else
				{
					_AcceptButton.SetState(ButtonState.DISABLED);
					_RejectButton.SetState(ButtonState.DISABLED);
				}
			}
			else
			{
				_AcceptButton.SetState(ButtonState.DISABLED);
				_RejectButton.SetState(ButtonState.DISABLED);
			}
		}

		public void OnClickReject()
		{
			if(ClientManager.Instance.UserStat.GuildUserStatus != GuildUserStatus.LEADER &&
				ClientManager.Instance.UserStat.GuildUserStatus != GuildUserStatus.CO_LEADER)
			{
				return;
			}
			
			// Disabled before the request so a second click cannot send it again.
			_RejectButton.SetState(ButtonState.DISABLED);

			WindowsManager.ShowLoading(LoadingViewType.SERVER);

			ClientManager.Instance.GuildService.DenyUser(_message.Timestamp, (ResponseError err, ChatMessage msg) =>
            {
				WindowsManager.HideLoading(LoadingViewType.SERVER);

				// Broadcast on every reply, whether or not it carried an error.
				GameEventsManager.Instance.BroadcastMessage("GUILD_MESSAGE_RECEIVED");
			});
		}
		
		public void OnClickAccept()
		{
			if(ClientManager.Instance.UserStat.GuildUserStatus != GuildUserStatus.LEADER &&
				ClientManager.Instance.UserStat.GuildUserStatus != GuildUserStatus.CO_LEADER)
			{
				return;
			}

			_AcceptButton.SetState(ButtonState.DISABLED);
			
			WindowsManager.ShowLoading(LoadingViewType.SERVER);
			
			ClientManager.Instance.GuildService.ApproveUser(_message.Timestamp, (ResponseError err, ChatMessage msg) =>
            {
				WindowsManager.HideLoading(LoadingViewType.SERVER);

				// Any approve error shows the same already-in-guild alert; success needs no
				// further UI here.
				if(err != null)
				{
					Alert.Config c = new Alert.Config();
					c.Title = LocalizationManager.Instance.Localize("ID_20_GUILDS_ALREADY_IN_GUILD_HEADER");
					c.Message = LocalizationManager.Instance.Localize("ID_ERROR_USER_ALREADY_IN_GUILD");
					c.UILayer = UILayer.POPUP;
					Alert.Show(c);

 					return;
				}
			});
		}

		public void OnClickInfo()
		{
			PlayerInfoController pi = WindowsManager.Open<PlayerInfoController>("Hail/2.0_MainHub/Guilds/6.7_PlayerInfo", UILayer.POPUP);
			
			if(pi != null)
			{
				pi.Init(_message.From, false, true);
			}
		}
	}
}
