/*
 * REGULAR to FTE are 0 to 3, and the TESTING_ values are 11 to 19, so 4 to 10 are unnamed.
 */
namespace BELNEZA.Client.Gamedata
{
	public enum DataBattleMode
	{
		REGULAR,
		FRIENDLY,
		TOURNAMENT,
		FTE,
		TESTING_1=11,
		TESTING_2=12,
		TESTING_3=13,
		TESTING_4=14,
		TESTING_5=15,
		TESTING_6=16,
		TESTING_7=17,
		TESTING_8=18,
		TESTING_9=19
	}
}
