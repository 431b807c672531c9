/*
 * Guild message kinds numbered from TEXT = 1 to SHARE_REPLAY = 10, so 0 names none.
 */
namespace BELNEZA.Client.Service
{
	public enum GuildMessageTypes
	{
		TEXT = 1,
		ASK_DONATION,
		ASK_TO_JOIN,
		JOINED_GUILD,
		LEFT_GUILD,
		USER_KICKED,
		FRIENDLY_BATTLE,
		PROMOTED,
		DEMOTED,
		SHARE_REPLAY

	}

}
