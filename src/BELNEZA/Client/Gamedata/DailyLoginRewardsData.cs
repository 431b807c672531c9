/*
 * Describes one day of the daily login calendar: its day number, the reward entries granted that
 * day, and a flag marking the day as a milestone reward.
 */
using System;
using System.Collections.Generic;
//
// ### CUSTOM CODE SECTION ###
//
using BELNEZA.Client.Gamedata;
using Newtonsoft.Json;
namespace BELNEZA.Client.Gamedata {

	public class DailyLoginRewardsData 
	{

		//MEMBER_FIELDS
		[JsonProperty("day")]
		public Int32 Day ;
		[JsonProperty("daily_reward")]
		public List<GamedataKeyValueStringInteger> Rewards ;
		[JsonProperty("milestone_reward")]
		public Boolean IsMilestoneReward ;

	}
}
