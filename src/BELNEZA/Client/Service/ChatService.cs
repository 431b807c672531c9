/*
 * Chat requests and the JSON types they return. Connect, Disconnect and SendMessage each make one
 * call through the shared client and pass the unwrapped result to their callback. ChatMessage
 * holds a guild message with its donation data. It counts the current user's donations against a
 * cap set per league and per rarity, and it turns its millisecond timestamp into relative text.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BELNEZA.Client.Service
{
	public class ChatService {
		public ChatService() {

		}
		
		public void Connect(Action<ResponseError, ConnectResponse> callback) {
			// Connect is flagged ForceSocket and Background, and the callback gets the token and
			// recent messages from ConnectResponse.
			ClientManager.Instance.Client.At ("/chat/connect").ForceSocket().Background().Post<OZResponseWrapper<ConnectResponse>> ((err, res) => {
				if (err != null) {
					callback (err, null);
					return;
				}
				callback (null, res.result);
			});
		}

		public void Disconnect(Action<ResponseError, BaseResponseWrapper> callback) {
			ClientManager.Instance.Client.At ("/chat/disconnect").Post<BaseResponseWrapper> ((err, res) => {
				if (err != null) {
					callback (err, null);
					return;
				}
				callback (null, res);
			});
		}

		public void SendMessage(string message, Action<ResponseError, ChatMessage> callback) {
			var body = new Dictionary<string, object> ();
			body ["msg"] = message;
			ClientManager.Instance.Client.At ("/guild/message/send").ForceSocket().Body(body).Post<OZResponseWrapper<ChatMessageResponseWrapper>> ((err, res) => {
				// A missing response or result is handled like a failure: the callback gets
				// whatever err holds and a null message. On success the message is read one level
				// deeper, from result.Message.
				if (err != null || res == null || res.result == null) {
					callback (err, null);
					return;
				}
				callback (null, res.result.Message);
			});
		}
	}

	public class ConnectResponse {
		[JsonProperty("token")]
		public string Token;
		[JsonProperty("last_msgs")]
		public List<ChatMessage> LastMessages;
	}

	public class ChatMessage {

		[JsonProperty("from")]
		public string From;
		
		[JsonProperty("msg")]
		public string Message;

		[JsonProperty("_t")]
		public long Timestamp;

		[JsonProperty("room")]
		public string Room;

		[JsonProperty("type")]
		public int _messageType;

		[JsonProperty("status")]
		public int _guildStatus;
		
		[JsonProperty("_c")]
		public int StatusCounter;

		[JsonProperty("payload")]
		public ChatMessagePayload Payload;


		[JsonProperty("_d_by")]
		public List<string> DonatedBy;
		[JsonProperty("_d_nick")]
		public Dictionary<string,string> DonationNicknames;

        public ChatMessage()
        {
        }

		/// <summary>
		/// Overwrites this instance from another one, and a null source leaves it unchanged.
		/// DonationNicknames is not copied. The payload is copied into the existing object only
		/// when this message already has one, so a null Payload stays null.
		/// </summary>
		public void CopyMessage(ChatMessage message) {
			if (message == null) return;
			
			From = message.From;
			Message = message.Message;
			Timestamp = message.Timestamp;
			Room = message.Room;
			_messageType = message._messageType;
			_guildStatus = message._guildStatus;
			StatusCounter = message.StatusCounter;
			DonatedBy = message.DonatedBy;
			if (Payload != null) {
				Payload.CopyPayload (message.Payload);
			}
		}

		public Model.GuildUserStatus GuildStatus { get { return (Model.GuildUserStatus)_guildStatus; } }

		public GuildMessageTypes MessageType { get { return (GuildMessageTypes)_messageType; } }

		/// <summary>
		/// Counts how many DonatedBy entries equal the current user's ShortHash. For example,
		/// donors [a, b, a] with hash a give 2. A null or empty list, or a null hash, gives 0.
		/// </summary>
		public int GetTotalDonations() {
			var donations = 0;
			if (DonatedBy != null && DonatedBy.Count > 0) {
				var myHash = ClientManager.Instance.User.ShortHash;
				if (myHash != null) {
					for (var i = 0; i < DonatedBy.Count; i++) {
						if (myHash.Equals (DonatedBy [i]))
							donations++;
					}
				}
			}
			return donations;
		}

		/// <summary>
		/// Checks whether the user has reached the donation limit for this request.
		/// </summary>
		/// <returns><c>true</c>, if no more donations are allowed, <c>false</c> otherwise.</returns>
		public bool HasReachedMaxDonations() {
            // A missing item id, an unknown card or an unknown league all count as reached, which
            // blocks further donations. Any SystemException thrown during the lookups returns
            // false instead. The cap is the league's GuildDonateAmounts entry for the card's
            // rarity.
            try
            {
                if (Payload == null || Payload.ItemId == null)
                {
                    return true;
                }
                var card = GamedataManager.Instance.Gamedata.Cards.FindByPK(Payload.ItemId);
                if (card == null)
                {
                    return true;
                }
                var pvpLeagueData = GamedataManager.Instance.Gamedata.PvpLeaguesData.GetLeagueByIndex((int)ClientManager.Instance.UserStat.League);
                if (pvpLeagueData == null)
                {
                    return true;
                }
                var maxDonatesAllowed = pvpLeagueData.GuildDonateAmounts[card.Rarity];
                return GetTotalDonations() >= maxDonatesAllowed;
            }
            catch (SystemException)
            {
                return false;
            }
		}

		public static string GetTimeStampInDeltaTextFormat(long timestamp) {
			// The timestamp is in milliseconds and is cut to whole seconds before it is subtracted
			// from the UTC time. Each later step divides with integer division, so 3725 seconds
			// becomes 62 minutes and then 1 hour, giving "1 hour ago". A month counts as 30 days
			// and a year as 12 such months.
			var deltaTime = (int)(ClientManager.Instance.GetUTCTime() - timestamp / 1000);
			
			if (deltaTime == 0) {
				return "now";
			}
			
			// < 1 minute
			if (deltaTime < 60) {
				if (deltaTime < 2) {
					return deltaTime + " second ago";
				}
				return deltaTime + " seconds ago";
			}
			
			// in minutes
			deltaTime /= 60;
			if (deltaTime < 60) {
				if (deltaTime < 2) {
					return deltaTime + " minute ago";
				}
				return deltaTime + " minutes ago";
			}
			
			// in hours
			deltaTime /= 60;
			if (deltaTime < 24) {
				if (deltaTime < 2) {
					return deltaTime + " hour ago";
				}
				return deltaTime + " hours ago";
			}
			
			// in days
			deltaTime /= 24;
			if (deltaTime < 30) {
				if (deltaTime < 2) {
					return deltaTime + " day ago";
				}
				return deltaTime + " days ago";
			}
			
			// in months
			deltaTime /= 30;
			if (deltaTime < 12) {
				if (deltaTime < 2) {
					return deltaTime + " month ago";
				}
				return deltaTime + " months ago";
			}
			
			// in years
			deltaTime /= 12;
			if (deltaTime < 2) {
				return deltaTime + " year ago";
			}
			return deltaTime + " years ago";
		}

		public string GetTimestampText() {
			return GetTimeStampInDeltaTextFormat (Timestamp);
		}
	}

	public class ChatMessagePayload {
		[JsonProperty("u_don")]
		public int UserDonations;
		[JsonProperty("u_lvl")]
		public int UserLevel;
		[JsonProperty("u_tro")]
		public int UserTrophies;
		[JsonProperty("d_max")]
		public int DonationMax;
		[JsonProperty("i_id")]
		public string ItemId;
		[JsonProperty("total_i")]
		public int TotalItemCount;
		[JsonProperty("target_id")]
		public string TargetId;
		[JsonProperty("xp")]
		public int XP;
		[JsonProperty("level")]
		public int Level;

		[JsonProperty("match_data")]
		public MatchInfo MatchData;

		[JsonProperty("replay_views")]
		public int ReplayViews;

		[JsonProperty("approver_nickname")]
		public string ApproverNickname;

        public ChatMessagePayload()
        {
        }

		/// <summary>
		/// Looks the donated item up among the current user's cards through CardManager. An empty
		/// or null id returns null without a lookup.
		/// </summary>
		public Model.UserCard GetDonationItemCard() {
			if (String.IsNullOrEmpty (ItemId)) { return null; }
			return CardManager.Instance.GetUserCardById(ItemId);
		}

		/// <summary>
		/// Copies only the donation and target fields. XP, Level, MatchData, ReplayViews and
		/// ApproverNickname keep their current values.
		/// </summary>
		public void CopyPayload(ChatMessagePayload payload) {
			if (payload == null) return;
			
			UserDonations = payload.UserDonations;
			UserLevel = payload.UserLevel;
			UserTrophies = payload.UserTrophies;
			DonationMax = payload.DonationMax;
			ItemId = payload.ItemId;
			TotalItemCount = payload.TotalItemCount;
			TargetId = payload.TargetId;
		}
	}

	public class GuildMemberMatchStatus {
		[JsonProperty("nickname")]
		public string MemberNickname;
		[JsonProperty("status")]
		public int _status;

        public GuildMemberMatchStatus()
        {
        }

		/// <summary>
		/// Any positive status counts as being in a match; zero or a negative value does not.
		/// </summary>
		public bool InMatch { get { return _status > 0; } }
	}
}
