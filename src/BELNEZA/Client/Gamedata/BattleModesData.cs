/*
 * JSON-mapped settings row for one battle mode, keyed by a DataBattleMode value. It holds starting
 * mana, timers, intervals, overtime length, and lists for card level overrides and caps.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using BELNEZA.Client.Gamedata;
using BELNEZA.Keystone;
using BELNEZA.Simulation;

namespace BELNEZA.Client.Gamedata {
	public class BattleModesData {
		[JsonProperty("id")]
		public DataBattleMode Mode;
		[JsonProperty("im")]
		public int InitialMana;
		[JsonProperty("rt")]
		public int RegularTimer;
		[JsonProperty("et")]
		public int EscalationTimer;
		[JsonProperty("mif")]
		public int ManaInterval;
		[JsonProperty("eif")]
		public int EscalationInterval;
		[JsonProperty("ol")]
		public int OvertimeLength;
		[JsonProperty("clo")]
		public List<int> CardLevelOverride;
		[JsonProperty("clm")]
		public List<int> CardLevelMax;
	}
}
