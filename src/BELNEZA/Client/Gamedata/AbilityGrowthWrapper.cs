/*
 * Binds AbilityGrowthData rows to the shared integer-keyed lookup, adding nothing.
 */
namespace BELNEZA.Client.Gamedata {
	public class AbilityGrowthWrapper : BaseGameData <AbilityGrowthData, int> {

	}
}
