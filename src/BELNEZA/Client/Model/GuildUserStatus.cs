/*
 * Guild ranks numbered 1 (LEADER) to 4 (MEMBER), so the default value 0 matches no rank.
 */
namespace BELNEZA.Client.Model
{
	public enum GuildUserStatus
	{
		LEADER=1,
		CO_LEADER=2,
		ELDER=3,
		MEMBER=4	
	}
}
