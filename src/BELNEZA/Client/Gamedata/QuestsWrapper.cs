/*
 * Gamedata collection of QuestData entries keyed by string, with no extra lookups.
 */
using Newtonsoft.Json;

namespace BELNEZA.Client.Gamedata
{
	public class QuestsWrapper : BaseGameData<QuestData, string>
	{
	}
}
