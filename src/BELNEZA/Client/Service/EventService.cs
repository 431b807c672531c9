/*
 * Event requests and their response types. ListEvents fetches the event list. RequestMatch and
 * CompleteMatch send the character id, with the battle result added on completion. GetLeaderboard
 * fetches the current standings. Each passes the unwrapped result or the error to its callback,
 * and EventInfo checks locally whether an event window covers a given time.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BELNEZA.Client.Service
{
	public class EventService {
		public EventService() {

		}

		public void ListEvents(Action<ResponseError, List<EventInfo>> callback) {
			ClientManager.Instance.Client.At ("/events/list").Get<OZResponseWrapper<EventWrapper>> ((err, res) => {
				if (err != null) {
					callback (err, null);
					return;
				}
				// The list arrives inside an EventWrapper, so the callback receives its events
				// field rather than the wrapper.
				callback (null, res.result.events);
			});
		}
		
		public void RequestMatch(string characterId, Action<ResponseError, MatchStartResponse> callback) {
			var body = new Dictionary<string, object> ();
			body ["chr_id"] = characterId;
			ClientManager.Instance.Client.At ("/events/match/request").Body(body).Post<OZResponseWrapper<MatchStartResponse>> ((err, res) => {
				if (err != null) {
					callback (err, null);
					return;
				}
				callback (null, res.result);
			});
		}

		public void CompleteMatch(string characterId, int battleResult, Action<ResponseError, MatchCompleteResponse> callback) {
			var body = new Dictionary<string, object> ();
			body ["battle_result"] = battleResult;
			body ["chr_id"] = characterId;
			ClientManager.Instance.Client.At ("/events/match/complete").Body(body).Post<OZResponseWrapper<MatchCompleteResponse>> ((err, res) => {
				if (err != null) {
					callback (err, null);
					return;
				}
				callback (null, res.result);
			});
		}

		public void GetLeaderboard(Action<ResponseError, LeaderboardWrapper> callback) {
			ClientManager.Instance.Client.At ("/events/leaderboard/current").Get
			<OZResponseWrapper<LeaderboardWrapper>> ((err, res) => {
				if (err != null) {
					callback (err, null);
					return;
				}
				callback (null, res.result);
			});
		}
	}

	public class MatchStartResponse {
		[JsonProperty("battle_id")]
		public string BattleId;
		[JsonProperty("opponent")]
		public Opponent Opponent;
	}

	public class Opponent {
		[JsonProperty("_id")]
		public string Id;
		[JsonProperty("name")]
		public string Name;
		[JsonProperty("rank")]
		public int Rank;
		[JsonProperty("level")]
		public int Level;
		[JsonProperty("pts")]
		public int Points;
	}

	/// <summary>
	/// Carries no fields, so a completed match yields only an empty object on success.
	/// </summary>
	public class MatchCompleteResponse {
	}

	public class LeaderboardWrapper {
		[JsonProperty("position")]
		public int Position;
		[JsonProperty("leaderboards")]
		public List<Leaderboard> Leaderboards;
	}

	public class Leaderboard {
		[JsonProperty("user_id")]
		public string UserId;
		[JsonProperty("username")]
		public string UserFriendlyName;
		[JsonProperty("position")]
		public int Position;
	}

	public class EventWrapper {
		public List<EventInfo> events;
	}
	public class EventInfo {
		[JsonProperty("_id")]
		public string Id;
		[JsonProperty("start")]
		public long Start;
		[JsonProperty("end")]
		public long End;
		
		/// <summary>
		/// Both bounds are moved back by the offset, converted from hours to seconds, and both ends
		/// are exclusive. With Start 36000 and offset 2, startTime is 28800, so now must be above
		/// 28800. A now equal to either bound counts as not available.
		/// </summary>
		public bool isAvailable(double now, int timezoneOffset) {
			long startTime = Start - timezoneOffset * 60 * 60;
			long endTime   = End   - timezoneOffset * 60 * 60;
			return (now > startTime) && (now < endTime);
		}
	}
}
