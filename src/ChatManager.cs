/*
 * Keeps one shared guild-chat message list and the socket subscriptions that feed it. Connect asks
 * the chat service for a connection and replaces the list with the server's recent messages. It
 * then prunes duplicate requests and finished requests, records chat notifications for messages
 * newer than the saved last-connect time, and subscribes to three socket events. Incoming and sent
 * messages go through UpdateMessage, which merges them by timestamp, reacts by message type with
 * broadcasts, and drops messages that are done or that belong to a member who left. Pause,
 * reconnect and disconnect clear connection state so the next Connect rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BELNEZA.Client;
using BELNEZA.Client.Model;
using BELNEZA.Client.Service;
using Hail.UI;
using BELNEZA.Events;
using BestHTTP.SocketIO;

public class ChatManager : MonoBehaviour
{
    /// <summary>
    /// Both suffixes are appended to the user id to form PlayerPrefs keys, so each account on a
    /// device keeps its own last-connect time and saved donor list.
    /// </summary>
    private const string PREFS_KEY_SUFFIX = "_CHAT_LAST_CONNECT_TIMESTAMP";
    private const string DONATIONS_PREFS_KEY_SUFFIX = "_LAST_DONATIONS_CHECK";

    /// <summary>
    /// Socket event names registered in ListenToChatMessages and unregistered by name in
    /// StopListening.
    /// </summary>
    private const string NEW_MESSAGE_EVENT = "/chat/message-received";
    private const string GUILD_UPDATE_EVENT = "/guild/update";
    private const string GUILD_MEMBER_MATCH_STATUS = "/guild/member-match-status";

    /// <summary>
    /// Assigned in Awake, so the most recently awakened instance is the one other code reaches.
    /// </summary>
    private static ChatManager _instance;
    public static ChatManager Instance { get { return _instance; } }

    //Server
    private ConnectResponse _connectionResponse;
    private Socket _socket;
    /// <summary>
    /// True while the three socket handlers are registered; it lets ListenToChatMessages remove
    /// earlier handlers before adding them again, so each event has only one handler.
    /// </summary>
    private bool _isListening = false;
    /// <summary>
    /// Set while a service connect is in flight, so repeated Connect calls do not start a second
    /// request.
    /// </summary>
    private bool _connecting = false;

    /// <summary>
    /// Guild the current connection belongs to; Connect compares it with UserStat.GuildId to decide
    /// whether it can skip reconnecting.
    /// </summary>
    private string _guildId;

    //Chat messages
    private List<ChatMessage> _messages = new List<ChatMessage>();
    /// <summary>
    /// Returns the live list, not a copy. Connect replaces the list object, so a reference taken
    /// earlier will not see later messages.
    /// </summary>
    public List<ChatMessage> Messages { get { return _messages; } }

    //Donations
    public Dictionary<string, bool> MembersMatchStatus = new Dictionary<string, bool>();
    /// <summary>
    /// The current user's own donation request, found by matching From to the user's nickname.
    /// SetPrefsDonations and CheckForDonationsWhileAway read its donor data.
    /// </summary>
    private ChatMessage _activeUserDonationRequest;

    public void Awake()
    {
        _instance = this;
    }

    public void Connect(Action onConnect)
    {
        if (GameModeManager.Instance.CurrentModeType == GameModeManager.GameModeType.GuildMode)
        {
            NotificationsManager.Instance.RemoveAllNotifications(NotificationType.GUILDS);
        }

        // The callback runs at once when already connected to the same guild, and also when
        // another connect is still in flight, before that connect has finished.
        if (_connecting || (_connectionResponse != null && _guildId == ClientManager.Instance.UserStat.GuildId))
        {
            if(onConnect != null)
            {
                onConnect();
            }
            return;
        }
        _connecting = true;

        _guildId = ClientManager.Instance.UserStat.GuildId;

        // With no guild the flag is reset and the method returns without invoking onConnect.
        if (String.IsNullOrEmpty(_guildId))
        {
            _connecting = false;
            return;
        }

        ClientManager.Instance.ChatService.Connect((err, res) => {
            // Cleared before the error check so a failed attempt still allows a retry.
            _connecting = false;

            // On error the callback still runs, but _connectionResponse stays null, so the next
            // Connect tries again; no listeners are registered.
            if(err != null)
            {
                if(onConnect != null)
                {
                    onConnect();
                }
                return;
            }

            _connectionResponse = res;
            if (res.LastMessages == null || res.LastMessages.Count == 0)
            {
                _messages = new List<ChatMessage>();
            }
            else
            {
                _messages = res.LastMessages;
            }

            // Older duplicate donation requests are removed first, so the indexes collected below
            // refer to the pruned list.
            CheckDuplicateDonationRequests();

            // Indexes are gathered in ascending order and removed from last to first, so earlier
            // removals do not shift later ones. For indexes [1, 3], 3 is removed before 1.
            List<int> indexesToRemove = new List<int>();
            for(int i = 0; i < _messages.Count; i++)
            {
                var message = _messages[i];
                if (!IsValidMessage(message))
                {
                    indexesToRemove.Add(i);
                    continue;
                }

                if(message.MessageType == GuildMessageTypes.ASK_DONATION)
                {
                    // The user's request is remembered even if it is complete and removed below.
                    // If several match, the last one in list order wins.
                    if(message.From != null && message.From.Equals(ClientManager.Instance.User.Nickname))
                    {
                        _activeUserDonationRequest = message;
                    }

                    if(this.IsDonationComplete(message))
                    {
                        indexesToRemove.Add(i);
                    }
                }
                else if(message.MessageType == GuildMessageTypes.ASK_TO_JOIN)
                {
                    // A join request whose StatusCounter is 1 is treated as handled and dropped.
                    if(message.StatusCounter == 1)
                    {
                        indexesToRemove.Add(i);
                    }
                }
            }
            for(int i = indexesToRemove.Count - 1; i >= 0; i--)
            {
                _messages.RemoveAt(indexesToRemove[i]);
            }
            
            String userChatPrefsKey = ClientManager.Instance.User.Id + PREFS_KEY_SUFFIX;
            // On the first connect there is no key, so no notifications are stored and only the
            // time is saved.
            if (PlayerPrefs.HasKey(userChatPrefsKey))
            {
                float lastCheckedTimestamp = PlayerPrefs.GetFloat(userChatPrefsKey);
                for (int i = 0; i < _messages.Count; i++)
                {
                    // Timestamp is a long, so the division by 1000 is integer division, matching
                    // the seconds saved from GetUTCTime. Example: timestamp 5999 gives 5, which is
                    // above a stored 4, so a notification keyed "5999" is stored.
                    if((_messages[i].Timestamp/1000) > lastCheckedTimestamp)
                    {
                        NotificationsManager.Instance.StoreNewNotification(NotificationType.CHAT, _messages[i].Timestamp.ToString());
                    }
                }
            }
            
            PlayerPrefs.SetFloat(userChatPrefsKey, (float)ClientManager.Instance.GetUTCTime());
            PlayerPrefs.Save();

            // Only one of the two signals is given: a supplied callback suppresses the
            // ON_CHAT_CONNECTED broadcast.
            if(onConnect != null)
            {
                onConnect();
            }
            else
            {
                GameEventsManager.Instance.BroadcastMessage("ON_CHAT_CONNECTED");
            }

            // Listeners are registered last, after the list is built, so live messages merge into
            // the loaded list.
            ListenToChatMessages();
        });
    }

	//Checks whether  there's the proper infos needed for a donation request.
	//If a message is invalid then it will be deleted.
	private bool IsValidMessage(ChatMessage msg)
	{
		//In case the gamedata is not loaded we obviously cannot check
		if(GamedataManager.Instance.Gamedata == null)
		{
			return true;
		}
		
		if(msg.MessageType == GuildMessageTypes.ASK_DONATION && msg.Payload != null)
		{
		}
		
		// Every path returns true, so Connect's validity check removes no message.
		return true;
	}


    /// <summary>
    /// Unity passes false on resume. Clearing the response then makes the next Connect skip its
    /// early return and reconnect, even for the same guild.
    /// </summary>
    public void OnApplicationPause(bool result)
    {
        //We are reconnecting, reset the connection response so it will reconnect on the next service method
        if(result == false)
        {
            _connectionResponse = null;
        }
    }

   

    /// <summary>
    /// Merges one message into the list by timestamp and applies type-specific effects.
    /// increaseCounter is true for socket messages and false for messages the user just sent.
    /// </summary>
    public void UpdateMessage(ChatMessage message, bool increaseCounter = false)
    {
		// Cooldown hours come from gamedata constants, defaulting to 3.
		int donationAllowedFrequencyInHour = GamedataManager.Instance.Gamedata.Constants.GetIntConstant("GUILD_SEND_DONATION_MIN_COOLDOWN_HOURS", 3);
		// Other players' donation requests are ignored until the cooldown has passed since the
		// user joined the guild. Example: joined at 10000 s with 3 hours gives 10000 + 10800 =
		// 20800, so a request at time 15000 is ignored and one at 21000 is processed. A join time
		// of 0 disables the filter.
		if(message.From != null &&
		   !message.From.Equals(ClientManager.Instance.User.Nickname) && 
			message.MessageType == GuildMessageTypes.ASK_DONATION &&
			ClientManager.Instance.UserStat.GuildJoinAtSeconds != 0 &&
			ClientManager.Instance.UserStat.GuildJoinAtSeconds + 
		   donationAllowedFrequencyInHour * ConstantsManager.TimeConstants.SECONDS_IN_HOUR > ClientManager.Instance.GetUTCTime())
		{
			return;
		}
		
        bool isNewMessage = true;
        // The loop has no break, so every entry sharing the timestamp is updated in place.
        for(int i = 0; i < _messages.Count; i++)
        {
            if(_messages[i].Timestamp == message.Timestamp)
            {
                _messages[i].CopyMessage(message);
                isNewMessage = false;
            }
        }        

        bool refreshChatWindow = false;

        // Only a new message is appended, notified and marks a refresh. Updating an existing
        // message refreshes only if something is removed below.
        if (isNewMessage)
        {
            _messages.Add(message);
            refreshChatWindow = true;

            NotificationsManager.Instance.StoreNewNotification(NotificationType.CHAT, message.Timestamp.ToString());
        }

        switch(message.MessageType)
        {
		case GuildMessageTypes.ASK_DONATION:
			
			bool userMadeRequest = message.From != null && message.From.Equals(ClientManager.Instance.User.Nickname);

			if(userMadeRequest)
			{
				_activeUserDonationRequest = message;
			}
			
			// A counter above zero means at least one donation has been made.
			if(message.StatusCounter > 0)
			{
				// For the user's own request arriving over the socket, one copy of the requested
				// card is added to local card amounts per update.
				if(increaseCounter && userMadeRequest)
				{
					UserCard card = CardManager.Instance.GetUserCardById(message.Payload.ItemId);
					if(card != null)
					{
						Dictionary<string, int> oneCardDict = new Dictionary<string, int>();
						oneCardDict.Add(card.ID, 1);
						
						CardManager.Instance.UpdateCardAmounts(oneCardDict);
					}
				}
				
				if(IsDonationComplete(message))
				{
					RemoveMessageAtTimestamp(message.Timestamp);
					refreshChatWindow = true;
				}
				else
				{
					// Listeners get an empty string when the payload or its donation card is
					// missing.
					string itemId = string.Empty;
					UserCard itemCard = null;
					if(message != null && message.Payload != null)
					{						
						itemCard = message.Payload.GetDonationItemCard();
						if(itemCard != null)
						{
							itemId = itemCard.ID;
						}
					}
					
					GameEventsManager.Instance.BroadcastMessage("ON_CARD_DONATED", itemId);
				}
			}
			
			break;
			
            case GuildMessageTypes.FRIENDLY_BATTLE:
                GameEventsManager.Instance.BroadcastMessage("ON_GUILD_FRIENDLY_BATTLE_MESSAGE");
                break;

            case GuildMessageTypes.ASK_TO_JOIN:
                if(message.StatusCounter == 1)
                {
                    RemoveMessageAtTimestamp(message.Timestamp);
                    refreshChatWindow = true;
                }
                break;

            case GuildMessageTypes.USER_KICKED:
            case GuildMessageTypes.PROMOTED:
            case GuildMessageTypes.DEMOTED:
                // Payload is used without a null check for these types. The guild view reloads
                // only when the current user is the target.
                if (message.Payload.TargetId.Equals (ClientManager.Instance.User.Nickname)) 
                {	
					Hail.UI.GuildTabController.GetStatsAndReloadGuilds ();
                }
                break;

            case GuildMessageTypes.JOINED_GUILD:
            case GuildMessageTypes.LEFT_GUILD:
			if(!message.From.Equals(ClientManager.Instance.User.Nickname))
			{
				//Other people left or joined a guild, refresh current user guild
                GameEventsManager.Instance.BroadcastMessage("ON_GUILD_SHOULD_CALL_SERVER");
			}
			
                break;

            default:
                break;
        }

        //If someone was kicked or left then we need to remove all messages sent by this player (requests, promotions, demotions, etc.)
        //We leave just the "left" or "kicked" message
        if (message.MessageType == GuildMessageTypes.USER_KICKED
            || message.MessageType == GuildMessageTypes.LEFT_GUILD)
        {
            // Timestamps are collected first and removed afterwards, so the list is not changed
            // during the scan. The kick or leave message itself is excluded by its own timestamp.
            List<long> timestampsToRemove = new List<long>();
            for (int i = 0; i < _messages.Count; i++)
            {
                if (_messages[i].From != null && _messages[i].From.Equals(message.From) && 
                	_messages[i].Timestamp != message.Timestamp)
                {
                    timestampsToRemove.Add(_messages[i].Timestamp);
                }
            }

            if (timestampsToRemove.Count > 0)
            {
                refreshChatWindow = true;
                for (int i = 0; i < timestampsToRemove.Count; i++)
                {
                    RemoveMessageAtTimestamp(timestampsToRemove[i]);
                }
            }
        }
		
		// Run again so that a new request from a player removes that player's earlier one.
		CheckDuplicateDonationRequests();
		
        // The method sends at most one GUILD_MESSAGE_RECEIVED broadcast per call.
        if(refreshChatWindow)
        {
            GameEventsManager.Instance.BroadcastMessage("GUILD_MESSAGE_RECEIVED");
        }
    }

    /// <summary>
    /// Scans from the end so the last request in list order per sender is kept and earlier ones are
    /// removed. Example: [A1, B1, A2] keeps A2 and B1 and removes A1.
    /// </summary>
    private void CheckDuplicateDonationRequests()
    {
        List<long> timestampsToRemove = new List<long>();
        Dictionary<string, int> requestsPerPlayer = new Dictionary<string,int>();
        for (int i = this._messages.Count - 1; i >= 0; i--)
        {
            if(this._messages[i].MessageType != GuildMessageTypes.ASK_DONATION)
            {
                continue;
            }
            if (requestsPerPlayer.ContainsKey(this._messages[i].From))
            {
                timestampsToRemove.Add(this._messages[i].Timestamp);
            }
            else
            {
                requestsPerPlayer.Add(this._messages[i].From, 1);
            }
        }
        for (int i = 0; i < timestampsToRemove.Count; i++)
        {
            RemoveMessageAtTimestamp(timestampsToRemove[i]);
        }
    }

    /// <summary>
    /// Removes only the first entry with the given timestamp.
    /// </summary>
    public void RemoveMessageAtTimestamp(long timestamp)
    {
        for (int i = 0; i < _messages.Count; i++)
        {
            if (_messages[i].Timestamp == timestamp)
            {
                _messages.RemoveAt(i);
                break;
            }
        }
    }
    
    /// <summary>
    /// A donation request counts as complete when its counter reaches DonationMax. With a max of
    /// 10, a counter of 10 gives true and 9 gives false. A null payload gives false.
    /// </summary>
    private bool IsDonationComplete(ChatMessage msg)
    {
        if (msg.MessageType == GuildMessageTypes.ASK_DONATION && 
		    msg.Payload != null &&
		    msg.StatusCounter >= msg.Payload.DonationMax)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Saves the current donor list as JSON under the per-user key, the baseline that
    /// CheckForDonationsWhileAway compares against.
    /// </summary>
    public void SetPrefsDonations()
    {
        // Offline donation handling
        if (_activeUserDonationRequest == null || _activeUserDonationRequest.DonatedBy == null) { return; }

        String donationCheckPrefsKey = ClientManager.Instance.User.Id + DONATIONS_PREFS_KEY_SUFFIX;
        string stringify = Newtonsoft.Json.JsonConvert.SerializeObject(_activeUserDonationRequest.DonatedBy);
        PlayerPrefs.SetString(donationCheckPrefsKey, stringify);
        PlayerPrefs.Save();
    }

    public void CheckForDonationsWhileAway()
    {
        // Offline donation handling
        if (_activeUserDonationRequest == null || _activeUserDonationRequest.DonationNicknames == null) { return; }
        // end Offline donation handling

        if (_activeUserDonationRequest.DonatedBy == null || _activeUserDonationRequest.DonatedBy.Count <= 0) { return; }
        if (_activeUserDonationRequest.Payload == null || _activeUserDonationRequest.Payload.ItemId == null) { return; }

        String DonationCheckPrefsKey = ClientManager.Instance.User.Id + DONATIONS_PREFS_KEY_SUFFIX;
        List<String> lastChecked = new List<string>();
        if (PlayerPrefs.HasKey(DonationCheckPrefsKey))
        {
            lastChecked = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(PlayerPrefs.GetString(DonationCheckPrefsKey));
        }

        List<String> newDonations = new List<string>();
        // Each saved entry cancels one matching current entry, so repeats are counted. With saved
        // [x, y] and current [x, y, x], newDonations is [x].
        for (int i = 0; i < _activeUserDonationRequest.DonatedBy.Count; i++)
        {
            if (lastChecked.Contains(_activeUserDonationRequest.DonatedBy[i]))
            {
                lastChecked.Remove(_activeUserDonationRequest.DonatedBy[i]);
            }
            else
            {
                newDonations.Add(_activeUserDonationRequest.DonatedBy[i]);
            }
        }

        // Donors with no nickname mapping are skipped; the rest are counted per nickname for the
        // popup.
        Dictionary<string, int> namesToDonationCounts = new Dictionary<string, int>();
        for (int i = 0; i < newDonations.Count; i++)
        {
            if (!_activeUserDonationRequest.DonationNicknames.ContainsKey(newDonations[i]))
                continue;

            string currentDonorName = _activeUserDonationRequest.DonationNicknames[newDonations[i]];
            if (namesToDonationCounts.ContainsKey(currentDonorName))
            {
                namesToDonationCounts[currentDonorName]++;
            }
            else
            {
                namesToDonationCounts.Add(currentDonorName, 1);
            }
        }

        // The popup opens only when at least one new donation maps to a nickname.
        if (namesToDonationCounts.Count > 0)
        {

            DonationsReceivedNotificationController notification = WindowsManager.Open<DonationsReceivedNotificationController>("Hail/5.0_Messaging/5.0.1_CardReceived", UILayer.POPUP, false);
            notification.Init(_activeUserDonationRequest.Payload.ItemId, namesToDonationCounts);
        }

        // The baseline is saved even when no popup opened, so the same donations are not reported
        // again.
        string stringify = Newtonsoft.Json.JsonConvert.SerializeObject(_activeUserDonationRequest.DonatedBy);
        PlayerPrefs.SetString(DonationCheckPrefsKey, stringify);
        PlayerPrefs.Save();

        
    }

    /// <summary>
    /// Clearing the guild id makes Connect's same-guild check fail, so the next Connect reconnects.
    /// </summary>
    public void OnReconnect()
    {
        _guildId = null;
    }

    /// <summary>
    /// Registers handlers for new messages, guild updates and member match status, removing any
    /// earlier registrations first.
    /// </summary>
    private void ListenToChatMessages()
    {
        if(_isListening)
        {
            StopListening();
        }

        _isListening = true;

        //For each received chat message
        ClientManager.Instance.Client.On<ChatMessage>(NEW_MESSAGE_EVENT, (_err, msg) =>
        {
            if (msg != null)
            {
                UpdateMessage(msg, true);
            }
        });

        //Guild updated
        ClientManager.Instance.Client.On<Guild>(GUILD_UPDATE_EVENT, (err, updatedGuild) =>
        {
            //Validation
            if (updatedGuild == null)
            {
                return;
            }

            if(GuildTabController.CurrentGuild == null)
            {
                return;
            }

            bool levelup = false;
            int oldLevel = GuildTabController.CurrentGuild.Level;

            // A level change is detected by inequality, not only by an increase. The XP broadcast
            // is sent on every update, and the level-up broadcast carries the old level.
            if(updatedGuild.Level != GuildTabController.CurrentGuild.Level)
            {
                levelup = true;
            }

            GuildTabController.CurrentGuild.Xp = updatedGuild.Xp;
            GuildTabController.CurrentGuild.Level = updatedGuild.Level;

            GameEventsManager.Instance.BroadcastMessage("ON_GUILD_XP_UPDATE");

            if (levelup)
            {
                GameEventsManager.Instance.BroadcastMessage("ON_GUILD_LEVEL_UP", oldLevel);
            }
        });

        ClientManager.Instance.Client.On<GuildMemberMatchStatus>(GUILD_MEMBER_MATCH_STATUS, (err, res) =>
        {
            if (err != null)
            {
                return;
            }

            // Keeps only the latest match status per member nickname.
            if(MembersMatchStatus.ContainsKey(res.MemberNickname))
            {
                MembersMatchStatus[res.MemberNickname] = res.InMatch;
            }
            else
            {
                MembersMatchStatus.Add(res.MemberNickname, res.InMatch);
            }

            GameEventsManager.Instance.BroadcastMessage("ON_GUILD_MEMBER_MATCH_STATUS");
        });
    }

    /// <summary>
    /// Local state is reset before the service call, and the service response is ignored.
    /// </summary>
    public void Disconnect()
    {
        ResetChatConnection();

        if (ClientManager.Instance != null)
        {
            ClientManager.Instance.ChatService.Disconnect((err, res) => {
            });
        }
    }

    /// <summary>
    /// Clears connection state and listeners but keeps the message list; ClearMessages empties it
    /// separately.
    /// </summary>
    public void ResetChatConnection()
    {
        _guildId = null;
        _connectionResponse = null;

        StopListening();
    }

    public void ClearMessages()
    {
        _messages.Clear();
    }

    /// <summary>
    /// On success it reports the message length to analytics and merges the returned message
    /// without increaseCounter. The callback gets the error, or null on success.
    /// </summary>
    public void SendChatMessage(string message, Action<ResponseError> callback = null)
    {
        ClientManager.Instance.ChatService.SendMessage(message, (err, msg) => {
            if( err == null)
            {
                AnalyticsManager.Instance.ReportChatEvent("guild", _guildId, message.Length);

                if(msg != null)
                {
                    UpdateMessage(msg);
                }
            }

            if(callback != null)
            {
                callback(err);
            }
        });
    }

    /// <summary>
    /// Handlers are removed by event name, and only when the client exists.
    /// </summary>
    private void StopListening()
    {
        _isListening = false;

        if (ClientManager.Instance != null && ClientManager.Instance.Client != null)
        {
            ClientManager.Instance.Client.Off(NEW_MESSAGE_EVENT);
            ClientManager.Instance.Client.Off(GUILD_UPDATE_EVENT);
            ClientManager.Instance.Client.Off(GUILD_MEMBER_MATCH_STATUS);
        }
    }

    /// <summary>
    /// Destroying the object disconnects from the chat service.
    /// </summary>
    void OnDestroy()
    {
        Disconnect();
    }

}
