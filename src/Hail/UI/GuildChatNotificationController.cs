/*
 * Turns guild membership events into localized chat lines. Init overwrites the message's own
 * Message text based on its type and the users' display names, then lets the base cell show it.
 * Types not listed keep their text as sent.
 */
using UnityEngine;
using BELNEZA.Client.Service;
using UnityEngine.UI;
using BELNEZA.Client.Model;

namespace Hail.UI
{
	/// <summary>
	/// Guild chat notification controller.
	/// </summary>
	public class GuildChatNotificationController : GuildChatCellBaseController
	{
		public override void Init (ChatMessage message)
		{
			// This must run before base.Init, which copies Message into the text field. The passed
			// ChatMessage itself is changed.
			switch(message.MessageType)
			{
				case GuildMessageTypes.JOINED_GUILD:
					// A join with an approver uses the accepted text naming both users; otherwise
					// the plain joined text is used.
					if(message.Payload != null && !string.IsNullOrEmpty(message.Payload.ApproverNickname))
					{
						message.Message = string.Format(LocalizationProvider.Localize("ID_GUILD_USER_ACCEPTED"), BELNEZA.Client.Model.User.GetDisplayName(message.From), BELNEZA.Client.Model.User.GetDisplayName(message.Payload.ApproverNickname));
					}
					else
					{
						message.Message = string.Format(LocalizationProvider.Localize("ID_GUILD_USER_JOINED"), BELNEZA.Client.Model.User.GetDisplayName(message.From));
					}

					break;
				case GuildMessageTypes.LEFT_GUILD:
					message.Message = string.Format(LocalizationProvider.Localize("ID_GUILD_USER_LEFT_GUILD"), BELNEZA.Client.Model.User.GetDisplayName(message.From));
					break;
				case GuildMessageTypes.USER_KICKED:
					// For kick, promote and demote, the payload's target is the first format
					// argument and the sender is the second.
					message.Message = string.Format(LocalizationProvider.Localize("ID_GUILD_USER_KICKED"), BELNEZA.Client.Model.User.GetDisplayName(message.Payload.TargetId), BELNEZA.Client.Model.User.GetDisplayName(message.From));
					break;
				case GuildMessageTypes.PROMOTED:
					message.Message = string.Format(LocalizationProvider.Localize("ID_GUILD_USER_PROMOTED"), BELNEZA.Client.Model.User.GetDisplayName(message.Payload.TargetId), BELNEZA.Client.Model.User.GetDisplayName(message.From));
					break;
				case GuildMessageTypes.DEMOTED:
					message.Message = string.Format(LocalizationProvider.Localize("ID_GUILD_USER_DEMOTED"), BELNEZA.Client.Model.User.GetDisplayName(message.Payload.TargetId), BELNEZA.Client.Model.User.GetDisplayName(message.From));
					break;
				default:
					break;
			}
			
			base.Init(message);
		}
	}
}
