/*
 * Six stat kinds numbered 0 to 5 in declaration order, starting with Initiative.
 */
namespace BELNEZA.Client.Gamedata
{
	public enum StatDataType
	{			
		Initiative,
		Health,
		Strength,
		Defense,
		Evasion,
		Luck
	}
}
