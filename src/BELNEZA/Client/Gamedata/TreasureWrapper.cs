/*
 * Gamedata collection of TreasureData entries keyed by string, with no extra lookups.
 */
using Newtonsoft.Json;

namespace BELNEZA.Client.Gamedata
{
	public class TreasureWrapper : BaseGameData<TreasureData, string>
	{
	}
}
