/*
 * Data types that Json.NET serialises for match traffic, used by PVPService as request bodies and
 * response payloads. The JsonProperty names fix the wire keys, and these can differ from the field
 * names: playerData maps to pc, and tur maps to turn. List fields start as empty lists, so they
 * are not null when the payload leaves them out.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using BELNEZA.Client.Gamedata;

namespace BELNEZA.Client.Service
{
	[Serializable]
	public class MatchFoundResponse
	{
		[JsonProperty(PropertyName = "match_id")]
		public string match_id;

		[JsonProperty(PropertyName = "seed")]
		public int seed;

		[JsonProperty(PropertyName = "opponent")]
		public PlayerInfo opponent;

		/// <summary>
		/// The local player's info arrives under the playerData key.
		/// </summary>
		[JsonProperty(PropertyName = "playerData")]
		public PlayerInfo pc;

		[JsonProperty("async")]
		public bool IsAsync;

		[JsonProperty("isTrainer")]
		public bool isTrainer;

		/// <summary>
		/// Keeps this default when the payload has no venue key.
		/// </summary>
		[JsonProperty("venue")]
		public string venue = "pvp_arena_merged";
	}

	[Serializable]
	public class PlayerInfo
	{
		[JsonProperty("slot")]
		public int slot;

		[JsonProperty("name")]
		public string name;

		[JsonProperty("nickname")]
		public string Nickname;

		[JsonProperty("trophies")]
		public int Trophies;

		[JsonProperty("level")]
		public int Level;

		[JsonProperty("guild_id")]
		public string GuildId;

		[JsonProperty("guild_icon")]
		public string GuildIcon;
	}

	/// <summary>
	/// One match action. PVPService stamps match_id on it before sending and records its TurnCount;
	/// incoming ones are queued until the match is ready.
	/// </summary>
	public class PVPAction
	{
		[JsonProperty(PropertyName = "match_id")]
		public string match_id;

		[JsonProperty(PropertyName = "action_id")]
		public string action_id;

		[JsonProperty(PropertyName = "pos_index")]
		public int pos_index;

		[JsonProperty(PropertyName = "target")]
		public int target;

		[JsonProperty(PropertyName = "turn_count")]
		public int TurnCount;

		[JsonProperty(PropertyName = "turn_index")]
		public int TurnIndex;

		[JsonProperty(PropertyName = "relinquish_control")]
		public bool RelinquishControl;

		[JsonProperty(PropertyName = "srcUid")]
		public int SourceUniqueID;

		[JsonProperty(PropertyName = "equipped")]
		public List<EquippedAbilityData> EquippedAbilities = new List<EquippedAbilityData>();

		[JsonProperty(PropertyName = "empowered")]
		public List<EmpoweredAbilityData> EmpoweredAbilities = new List<EmpoweredAbilityData>();

		[JsonProperty(PropertyName = "active_properties")]
		public List<ActivePropertyData> ActiveProperties = new List<ActivePropertyData>();

		/// <summary>
		/// The three list fields are left out of the text.
		/// </summary>
		public override string ToString()
		{
			return string.Format("[PVPAction: match_id={0}, action_id={1}, pos_index={2}, target={3}, TurnCount={4}, RelinquishControl={5}, SourceUniqueID={6}, TurnIndex={7}]", match_id, action_id, pos_index, target, TurnCount, RelinquishControl, SourceUniqueID, TurnIndex);
		}
	}

	[Serializable]
	public class PVPMatchCompleteResponse
	{
		[JsonProperty(PropertyName = "match_id")]
		public string match_id;

		/// <summary>
		/// Raw reward pairs from the server; Drops converts them again on every read.
		/// </summary>
		[JsonProperty("drops")]
		public List<GamedataKeyValueStringInteger> _drops;

		[JsonProperty("trophy_delta")]
		public int TrophyDelta;

		[JsonProperty("received")]
		public bool DropsRewarded;

		[JsonProperty("stars_received")]
		public int StarsReceived;

		[JsonProperty("guild_pos")]
		public int GuildPosition;

		[JsonProperty("guild_score")]
		public int GuildTotalScore;

		/// <summary>
		/// Not serialised; built from _drops by Consumables.GetRewardConsumables.
		/// </summary>
		[JsonIgnore]
		public List<IConsumable> Drops
		{
			get
			{
				return Consumables.GetRewardConsumables(_drops);
			}
		}
	}

	[Serializable]
	public class PlayerReadyMessage
	{
		[JsonProperty(PropertyName = "id")]
		public string id;

		[JsonProperty(PropertyName = "match_id")]
		public string match_id;
	}

	[Serializable]
	public class PlayerTimeoutMessage
	{
		[JsonProperty(PropertyName = "match_id")]
		public string match_id;

		[JsonProperty(PropertyName = "pc")]
		public bool pc;

		/// <summary>
		/// Sent under the short key tur.
		/// </summary>
		[JsonProperty(PropertyName = "tur")]
		public int turn;
	}

	[Serializable]
	public class PlayerEmoteMessage
	{
		[JsonProperty(PropertyName = "id")]
		public string id;

		[JsonProperty(PropertyName = "match_id")]
		public string match_id;
	}

	public class OppLeftMessage
	{
		[JsonProperty(PropertyName = "match_id")]
		public string match_id;
	}

	public class EquippedAbilityData
	{
		[JsonProperty(PropertyName = "ability_ids")]
		public List<string> AbilityIDs = new List<string>();
	}

	public class EmpoweredAbilityData
	{
		/// <summary>
		/// Uses the same srcUid key as PVPAction.SourceUniqueID.
		/// </summary>
		[JsonProperty(PropertyName = "srcUid")]
		public int ActorUID;

		[JsonProperty(PropertyName = "abilityId")]
		public string AbilityID;

		[JsonProperty(PropertyName = "count")]
		public int Count;
	}
}
