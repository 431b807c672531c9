/*
 * Request and response shapes for the UserService calls, serialized with Newtonsoft.Json.
 * JsonProperty attributes map C# member names onto the server's JSON keys, most of them
 * snake_case. Types without attributes, such as GuestTokenResponse, use the field name itself as
 * the key.
 */
namespace BELNEZA.Client.Service
{
	using System.Collections.Generic;
	using UnityEngine;
	using OZ;
	using BELNEZA.Client;
	using BELNEZA.Client.Model;
	using Newtonsoft.Json;

	public class GuestTokenResponse
	{
		public string token;
	}

	/// <summary>
	/// Sent as the body of /user/search.
	/// </summary>
	public class SearchUserQuery
	{
		[JsonProperty("nickname")]
		public string NickName;
		[JsonProperty("min_level")]
		public int MinLevel;
		[JsonProperty("already_in_guild")]
		public bool AlreadyInGuild;
	}

	public class SearchUserResponse
	{
		[JsonProperty("users")]
		public List<SearchedUser> Users;
	}

	public class SearchedUser
	{
		[JsonProperty("nickname")]
		public string Nickname;
		/// <summary>
		/// Trophies is kept as a string here, while UserPVP holds trophy counts as int.
		/// </summary>
		[JsonProperty("trophies")]
		public string Trophies;
		[JsonProperty("guild")]
		public string Guild;
		[JsonProperty("level")]
		public int Level;
		[JsonProperty("icon")]
		public string Icon;
		/// <summary>
		/// Starts at 1 so a reply that omits league still gives 1, because Json.NET leaves members
		/// that are missing from the JSON at their initial values.
		/// </summary>
		[JsonProperty("league")]
		public int League = 1;
	}
	
	public class UserProfileResponse
	{
		[JsonProperty("user")]
		public User User;
		[JsonProperty("stat")]
		public UserStat Stat;
		[JsonProperty("pvp")]
		public UserPVP UserPVP;
		[JsonProperty("cards")]
		public List<UserCard> Cards;
		[JsonProperty("deck")]
		public UserDeck Deck;
		[JsonProperty("favorite_card")]
		public string FavoriteCardId;
	}

	public class UserPVP
	{
		[JsonProperty("h_trophies")]
		public int HighestTrophies;
		[JsonProperty("t_wins")]
		public int TotalWins;
	}

	public class GetLinkAccountResponse
	{
		[JsonProperty("access_code")]
		public string accessCode;
		[JsonProperty("expires_in")]
		public int expiresIn;
	}

	/// <summary>
	/// The PvP season data arrives nested under pvp_info_result.
	/// </summary>
	public class GetPVPSeasonInfoResponse
	{
		[JsonProperty("pvp_info_result")]
		public PVPSeasonInfo SeasonInfo;
	}

	public class PVPSeasonInfo
	{
		[JsonProperty("currentSeason")]
		public int CurrentSeason;
		[JsonProperty("start_time")]
		public long StartTime;
		[JsonProperty("end_time")]
		public long EndTime;
		[JsonProperty("user_rank")]
		public int UserRank;
		[JsonProperty("guild_rank")]
		public int GuildRank;
	}

}
