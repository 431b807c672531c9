/*
 * Two achievement scopes: PERSONAL is 0 and the default, and GUILD is 1.
 */
namespace BELNEZA.Client.Gamedata
{
	public enum AchievementType
	{
		PERSONAL,
		GUILD
	}
}
