/*
 * Game data table of battle mode rows keyed by DataBattleMode.
 */
using Newtonsoft.Json;
using BELNEZA.Keystone;
using BELNEZA.Simulation;

namespace BELNEZA.Client.Gamedata {
	public class BattleModesWrapper : BaseGameData <BattleModesData, DataBattleMode> {
	}
}
