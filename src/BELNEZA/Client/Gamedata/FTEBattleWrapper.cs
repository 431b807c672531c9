/*
 * Integer-keyed table whose rows each name a deck, a bot behaviour and a battle mode.
 */
using Newtonsoft.Json;

namespace BELNEZA.Client.Gamedata {
	public class FTEBattleWrapper : BaseGameData<FTEBattleData, int> {
		public FTEBattleWrapper() {}
	}
	
	public class FTEBattleData {
		//key
		[JsonProperty("id")]
		public int Id;
		
		[JsonProperty("deck")]
		public string DeckId;
		
		[JsonProperty("ai")]
		public string BotBehaviourId;
		
		[JsonProperty("gamemode")]
		public DataBattleMode GameMode;
	}
}
