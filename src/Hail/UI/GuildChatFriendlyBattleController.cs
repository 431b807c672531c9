/*
 * Shows a friendly battle challenge with the sender's trophies. On Fight it accepts the challenge
 * with the local user's selected character and loads the returned match.
 */
using UnityEngine;
using BELNEZA.Client;
using BELNEZA.Keystone.UI;
using BELNEZA.Client.Service;
using UnityEngine.UI;
using TMPro;

namespace Hail.UI
{
	public class GuildChatFriendlyBattleController : GuildChatCellBaseController 
	{
		[SerializeField]
		private TextMeshProUGUI _Trophies;

		public override void Init(ChatMessage message)
		{
			base.Init(message);

			if(_Trophies != null)
			{
				// Payload is not null-checked here, so the message must carry one.
				_Trophies.text = message.Payload.UserTrophies.ToString();
			}
		}

		public void OnClickFight()
		{
			// Accepts this request; the match found starts the battle from the hub.
			ClientManager.Instance.GuildService.FriendlyAccept(ClientManager.Instance.User.SelectedCharacter, _message.Timestamp, (matchResponse, err) =>
			{
				// On an error or a missing match nothing is shown. The Chat hub screen is passed
				// along with the match when loading.
				if (err == null && matchResponse != null)
				{
					GameModeManager.Instance.GameModeObject.GetComponent<HailMenuMode>().LoadIntoHailGameMode(matchResponse, MainHubController.HubScreens.Chat);
				}
			});
		}

	}
}
