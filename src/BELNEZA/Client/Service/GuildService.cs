/*
 * Client-side wrapper for the guild, chat-action and leaderboard server calls. Each method builds
 * a body from a model or a small dictionary, sends it through ClientManager.Instance.Client to a
 * fixed path, unwraps the OZResponseWrapper result and passes it to the caller's callback. On
 * failure the error is passed with a null result. Several handlers also update shared client state
 * before or after the callback: UserStat.GuildIcon, a cached daily-donation count, a cached
 * leaderboard for the user's own guild, ChatManager messages, CardManager counts and
 * GameEventsManager broadcasts. The friendly-battle calls coordinate with HailPVPService and share
 * one stored message id.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using BELNEZA.Client.Model;
using BELNEZA.Events;
using Newtonsoft.Json;

namespace BELNEZA.Client.Service
{
    /// <summary>
    /// Opens no connection of its own; every request goes through ClientManager.Instance.Client.
    /// The only state kept here is the daily donation count, the user's own guild leaderboard and
    /// the id of the last friendly request message.
    /// </summary>
    public class GuildService
    {

        // ------------------------------------
        // CREATE GUILD
        // ------------------------------------
        // PARAMS
        // guild instance
        public void CreateGuild( BELNEZA.Client.Model.Guild guild , Action<ResponseError,GuildInfoResponse> callback )
        {
            // The whole guild model is posted as the body; the callback gets either the error with
            // a null result, or a null error with the unwrapped GuildInfoResponse.
            ClientManager.Instance.Client.At("/guild")
                                    .Body(guild)
                                    .Post<OZResponseWrapper<GuildInfoResponse>>(  (err,res) => {
                // On any error the response is not read and the result argument is null, so
                // callers must check the error before using the result.
                if(err!=null)
                {
                    callback(err, null);
                    return;
                }
                callback(null, res.result);
            });
        }

        // ------------------------------------
        // UPDATE GUILD
        // ------------------------------------
        // PARAMS
        // - guild instance
        
        public void UpdateGuild( BELNEZA.Client.Model.Guild guild, Action<ResponseError,BELNEZA.Client.Model.Guild> callback )
        {
            // Unlike CreateGuild, the reply carries the updated Guild itself rather than a
            // GuildInfoResponse.
            ClientManager.Instance.Client.At("/guild/update")
                                    .Body(guild)
                                    .Post<OZResponseWrapper<BELNEZA.Client.Model.Guild>>(  (err,res) => {
                if(err!=null)
                {
                    callback(err, null);
                    return;
                }
                // The icon from the server is copied into UserStat before the callback runs, so
                // code inside the callback already sees the new icon.
                ClientManager.Instance.UserStat.GuildIcon = res.result.Icon;
                callback(null, res.result);
            });
        }
 
        // ------------------------------------
        // REQUEST TO JOIN A GUILD
        // ------------------------------------
        // Params
        // - guildid (string)
        // - a message to send (along with the request)
        public void JoinGuild( string guildId , string message,  Action<ResponseError,GuildInfoResponse> callback )
        {
            // The guild id is sent under the key "guild" and the request text under "msg".
            Dictionary<string,object> doc = new Dictionary<string, object>();
            doc["guild"] = guildId;
            doc["msg"] = message;
            // This request is marked Background(); of the other calls in this class, only the
            // friends leaderboard is.
            ClientManager.Instance.Client.At("/guild/join")
                                    .Background()
                                    .Body(doc)
                                    .Post<OZResponseWrapper<GuildInfoResponse>>(  (err,res) => {
                if(err!=null)
                {
                    callback(err, null);
                    return;
                }       
                callback(null, res.result);
            });
                
        }

        // ------------------------------------
        // LEAVE A GUILD
        // ------------------------------------
        // Params
        // - none necessary
        public void LeaveGuild( Action<ResponseError> callback)
        {
            string guildId = ClientManager.Instance.UserStat.GuildId;
            // Chat is disconnected before the leave request is sent. If the request fails, chat is
            // reconnected with a null argument; if it succeeds, the stored chat messages are
            // cleared instead.
            ChatManager.Instance.Disconnect();
            ClientManager.Instance.Client.At("/guild/leave")
                                    .Post<BaseResponseWrapper>( (err,res) => {
                if(err==null)
                    ChatManager.Instance.ClearMessages();
                else
                    ChatManager.Instance.Connect(null);
                
                // The callback gets only the error (null on success), and only after the chat
                // state has been settled.
                callback(err);


            });
        }


        // ------------------------------------
        // GET GUILD INFO
        // ------------------------------------
        // Params
        // - guildid (string)
        public void GetGuildInfo( string guildId, Action<ResponseError,GuildInfoResponse> callback )
        {
            // The guild id goes in the body of a GET under "guild", the same key JoinGuild uses.
            Dictionary<string,object> body = new Dictionary<string, object>();
            body["guild"] = guildId;
            ClientManager.Instance.Client.At("/guild/info")
                                    .Body( body )
                                    .Get<OZResponseWrapper<GuildInfoResponse>>( (err,res) => {
                if(err!=null)
                {
                    callback(err, null);
                    return;
                }       
                callback(null, res.result);

            } );
        }

        /// <summary>
        /// Last known daily donation count. It is 0 until GetUserGuildInfo or SendDonation receives
        /// a reply that carries the value.
        /// </summary>
        private int _dailyDonations;

        /// <summary>
        /// Read-only from outside; only the handlers in GetUserGuildInfo and SendDonation write the
        /// backing field.
        /// </summary>
        public int DailyDonations
        {
            get
            {
                return _dailyDonations;
            }
        }

        // ------------------------------------
        // GET USER'S GUILD INFO
        // ------------------------------------
        // Params
        // - none necessary
        public void GetUserGuildInfo(Action<ResponseError, GuildInfoResponse> callback)
        {
            // Fetches the current user's guild with no body. Besides returning the result, it
            // refreshes the cached daily donations and the user's guild icon.
            ClientManager.Instance.Client.At("/guild/user-info").Get<OZResponseWrapper<GuildInfoResponse>>((err, res) =>
            {
                if (err != null)
                {
                    callback(err, null);
                    return;
                }

                // A successful reply without a result is tolerated: caching and the event are
                // skipped, and the callback receives a null result with a null error.
                if (res != null && res.result != null)
                {
                    // GuildInfoResponse.DailyDonations starts at int.MinValue, so that value
                    // remains only when the JSON lacks "daily_donations". For example, a reply
                    // with 3 sets the cache to 3, while a reply without the key leaves the
                    // previous cache untouched.
                    if (res.result.DailyDonations != Int32.MinValue)
                    {
                        _dailyDonations = res.result.DailyDonations;
                    }
                    if (res.result.Guild != null)
                    {
                        // The icon is written only when it differs. When Guild is null, the stored
                        // icon is left as it was.
                        if (ClientManager.Instance.UserStat.GuildIcon != res.result.Guild.Icon)
                        {
                            ClientManager.Instance.UserStat.GuildIcon = res.result.Guild.Icon;

                        }
                    }
                    // The event is broadcast for every non-null result, whether or not the icon
                    // changed, so it does not by itself signal a change.
                    GameEventsManager.Instance.BroadcastMessage("ON_GUILD_CHECK_ICON");
                }
                
                callback(null, res != null ? res.result : null);
            });
        }

        // ------------------------------------
        // GET GUILD LEADERBOARD
        // ------------------------------------
        // Params
        // - guildId

        public GuildLeaderboardResponse UserGuildLeaderboard;
        
        /// <summary>
        /// Fetches a guild's member leaderboard. When that guild is the user's own, the result is
        /// also kept in UserGuildLeaderboard.
        /// </summary>
        public void GetGuildLeaderboard( string guildId, Action<ResponseError,GuildLeaderboardResponse> callback )
        {
            Dictionary<string,object> body = new Dictionary<string, object>();
            body["guild"] = guildId;
            ClientManager.Instance.Client.At("/guild/leaderboard")
                                    .Body( body )
                                    .Get<OZResponseWrapper<GuildLeaderboardResponse>>( (err,res) => {
                if(err!=null)
                {
                    callback(err, null);
                    return;
                }       

                // The caller's callback runs before the cache is updated, so inside the callback
                // UserGuildLeaderboard still holds the previous value.
                callback(null, res.result);
                // If the user has no guild id the cache is cleared. A leaderboard for another
                // guild leaves the cache as it was. string.Equals compares ordinally and is
                // case-sensitive.
                if ( string.IsNullOrEmpty(ClientManager.Instance.UserStat.GuildId) )
                    UserGuildLeaderboard = null;
                else if (guildId.Equals(ClientManager.Instance.UserStat.GuildId) )
                    UserGuildLeaderboard = res.result;

            } );
        }

        // ------------------------------------
        // SEARCH GUILDS BY CRITERIA
        // ------------------------------------
        // Params
        // - SearchGuildQuery
        public void SearchGuild(  SearchGuildQuery query , Action<ResponseError,GuildSearchResponse> callback  )
        {
            // The SearchGuildQuery object is posted as the JSON body, so its JsonProperty names
            // are the keys the server receives.
            ClientManager.Instance.Client.At("/guild/search")
                                    .Body( query )
                                    .Post<OZResponseWrapper<GuildSearchResponse>>( (err,res) => {
                if(err!=null)
                {
                    callback(err, null);
                    return;
                }       
                callback(null, res.result);

            } );
        }
        // ------------------------------------
        // GET USER LEADERBOARD
        // ------------------------------------
        // Params
        // - None
        public void GetGlobalUserLeaderboard( Action<ResponseError,UserLeaderboardResponse> callback )
        {
            // Sends no body; the result maps a single "user" entry and a "top" list.
            ClientManager.Instance.Client.At("/leaderboards/global/user")
                                    .Get<OZResponseWrapper<UserLeaderboardResponse>>( (err,res) => {
                if(err!=null)
                {
                    callback(err, null);
                    return;
                }       
                callback(null, res.result);

            } );
        }

        // ------------------------------------
        // GET FACEBOOK USER LEADERBOARD
        // ------------------------------------
        // Params
        // - None
        public void GetFriendsLeaderboard( Action<ResponseError,List<UserLeaderboardInfo>> callback )
        {
            // Returns a bare list instead of a UserLeaderboardResponse, so there is no separate
            // "user" entry. Like JoinGuild, it runs with Background().
            ClientManager.Instance.Client.At("/leaderboards/facebook")
                .Background()
                                    .Get<OZResponseWrapper<List<UserLeaderboardInfo>>>( (err,res) => {
                if (err != null)
                {
                    callback(err, null);
                    return;
                }       
                callback(null, res.result);

            } );
        }

        // ------------------------------------
        // GET LOCAL LEADERBOARD
        // ------------------------------------
        // Params
        // - None
        public void GetLocalUserLeaderboard( Action<ResponseError,UserLeaderboardResponse> callback )
        {
            // Same response shape as the global user leaderboard, read from the local path.
            ClientManager.Instance.Client.At("/leaderboards/local/user")
                                    .Get<OZResponseWrapper<UserLeaderboardResponse>>( (err,res) => {
                if(err!=null)
                {
                    callback(err, null);
                    return;
                }       
                callback(null, res.result);

            } );
        }
        // ------------------------------------
        // GET GLOBAL GUILD LEADERBOARD
        // ------------------------------------
        // Params
        // - None
        public void GetGlobalGuildLeaderboard( Action<ResponseError,GuildsLeaderboardResponse> callback )
        {
            // Guild-level entries come back as GuildsLeaderboardInfo, not as the member-level
            // GuildLeaderboard used by GetGuildLeaderboard.
            ClientManager.Instance.Client.At("/leaderboards/global/guild")
                                    .Get<OZResponseWrapper<GuildsLeaderboardResponse>>( (err,res) => {
                if(err!=null)
                {
                    callback(err, null);
                    return;
                }       
                callback(null, res.result);

            } );
        }

        // ------------------------------------
        // GET GLOBAL USER LEADERBOARD FOR RAINBOW ROAD CHAMPIONSHIP
        // ------------------------------------
        // Params
        // - None
        public void GetGlobalUserRainbowRoadLeaderboard(Action<ResponseError, UserLeaderboardResponse> callback)
        {
            // Same response shape as GetGlobalUserLeaderboard, read from the rainbow path.
            ClientManager.Instance.Client.At("/leaderboards/global/user/rainbow")
                                    .Get<OZResponseWrapper<UserLeaderboardResponse>>((err, res) =>
                                    {
                                        if (err != null)
                                        {
                                            callback(err, null);
                                            return;
                                        }
                                        callback(null, res.result);
                                    });
        }
        // ------------------------------------
        // GET GLOBAL GUILD LEADERBOARD FOR RAINBOW ROAD CHAMPIONSHIP
        // ------------------------------------
        // Params
        // - None
        public void GetGlobalGuildRainbowRoadLeaderboard(Action<ResponseError, GuildsLeaderboardResponse> callback)
        {
            // Same response shape as GetGlobalGuildLeaderboard, read from the rainbow path.
            ClientManager.Instance.Client.At("/leaderboards/global/guild/rainbow")
                                    .Get<OZResponseWrapper<GuildsLeaderboardResponse>>((err, res) =>
                                    {
                                        if (err != null)
                                        {
                                            callback(err, null);
                                            return;
                                        }
                                        callback(null, res.result);
                                    });
        }
        /// <summary>
        /// GET USER AND GUILD POSITIONS FOR RAINBOW ROAD CHAMPIONSHIP
        /// </summary>

        public void GetRainbowRoadLeaderboardPositions(Action<ResponseError, RainbowRoadLeaderboardPositions> callback)
        {
            // Returns only two integers, for user and guild (see RainbowRoadScores), rather than
            // lists of entries.
            ClientManager.Instance.Client.At("/leaderboards/rainbow/position")
                                    .Get<OZResponseWrapper<RainbowRoadLeaderboardPositions>>((err, res) =>
                                    {
                                        if (err != null)
                                        {
                                            callback(err, null);
                                            return;
                                        }
                                        callback(null, res.result);
                                    });
        }

        // ------------------------------------
        // GET LOCAL GUILD LEADERBOARD
        // ------------------------------------
        // Params
        // - None
        public void GetLocalGuildLeaderboard( Action<ResponseError,GuildsLeaderboardResponse> callback )
        {
            // Same response shape as GetGlobalGuildLeaderboard, read from the local path.
            ClientManager.Instance.Client.At("/leaderboards/local/guild")
                                    .Get<OZResponseWrapper<GuildsLeaderboardResponse>>( (err,res) => {
                if(err!=null)
                {
                    callback(err, null);
                    return;
                }       
                callback(null, res.result);

            } );
        }

        // ------------------------------------
        // GET QUEST FOR A GUILD  LEADERBOARD
        // ------------------------------------
        // Params
        // - guildId
        // - quest Id
        public void GetGuildQuestLeaderboard( string guildId, string questId, Action<ResponseError,GuildLeaderboardResponse> callback )
        {
            Dictionary<string,object> doc = new Dictionary<string, object>();

            // This call uses the keys "guildId" and "questId", unlike the "guild" key of the other
            // guild calls. Add cannot collide here because the dictionary is new and the keys
            // differ.
            doc.Add("guildId", guildId);
            doc.Add("questId", questId);

            // The reply is a GuildLeaderboardResponse, so GetWeeklyDonationsForUserRef works on it
            // the same way as on a plain guild leaderboard.
            ClientManager.Instance.Client.At("/leaderboards/quest")
                                    .Body(doc)
                                    .Get<OZResponseWrapper<GuildLeaderboardResponse>>( (err,res) => {
                if(err!=null)
                {
                    callback(err, null);
                    return;
                }       
                callback(null, res.result);

            } );
        }



        // ------------------------------------
        // -- GUILD CHAT API CALLS ------------
        // ------------------------------------
        // ------------------------------------


        // ------------------------------------
        // Approve user's request to join the guild
        // ------------------------------------
        // PARMAS 
        // - messageId of the request
        public void ApproveUser( long messageId , Action<ResponseError,ChatMessage> callback  ) 
        {
            // The join request is identified by its chat message id, sent as a long under
            // "messageId".
            Dictionary<string,long> doc = new Dictionary<string, long>();
            doc["messageId"] = messageId;
            ClientManager.Instance.Client.At("/guild/approve")
                                    .Body(doc)
                                    .Post<OZResponseWrapper<ChatMessageResponseWrapper>>( (err,res) => {
                if(err!=null)
                {
                    callback(err, null);
                    return;
                }       

                // A success without a result is passed on as (null, null), so a null message does
                // not by itself mean failure.
                if(res==null||res.result==null)
                {
                    callback(null, null);
                    return;
                }

                // The chat copy of the request is replaced by the server's version before any
                // error message is shown.
                ChatManager.Instance.UpdateMessage( res.result.Message , false  );
                // A StatusCounter of -1 triggers the "already in guild" message. The callback
                // still receives the message with a null error.
                if ( res.result.Message.StatusCounter == -1 ) {
                    ClientErrorManager.ShowErrorMessage ("ID_ERROR_USER_ALREADY_IN_GUILD");
                }
                callback(null, res.result.Message);

            } );
        }
        // ------------------------------------
        // DENY USER
        // ------------------------------------
        // Params
        // - messageId of the original request
        public void DenyUser( long messageId , Action<ResponseError,ChatMessage> callback  ) 
        {
            // Sends the request's message id under "messageId", the same body shape as
            // ApproveUser.
            Dictionary<string,long> doc = new Dictionary<string, long>();
            doc["messageId"] = messageId;
            ClientManager.Instance.Client.At("/guild/deny")
                                    .Body(doc)
                                    .Post<OZResponseWrapper<ChatMessageResponseWrapper>>( (err,res) => {
                if(err!=null)
                {
                    callback(err, null);
                    return;
                }       
                // The server reply is not read. The message is removed locally by passing the id
                // to RemoveMessageAtTimestamp; FriendlyRequest likewise keeps a message's
                // Timestamp as its id.
                ChatManager.Instance.RemoveMessageAtTimestamp( messageId );
                // On success the callback always gets a null message.
                callback(null, null);

            } );
        }

        // KICK USER
        public void KickUser( string targetId , Action<ResponseError,ChatMessage> callback )
        {
            // The target user is identified by a string id under "targetId".
            Dictionary<string,string> doc = new Dictionary<string, string>();
            doc["targetId"] = targetId;
            ClientManager.Instance.Client.At("/guild/kick")
                                    .Body(doc)
                                    .Post<OZResponseWrapper<ChatMessageResponseWrapper>>( (err,res) => {
                if(err!=null)
                {
                    callback(err, null);
                    return;
                }       

                if(res==null||res.result==null)
                {
                    callback(null, null);
                    return;
                }


                // When the reply has no result, the early return above skips both the callback
                // with a message and the broadcast.
                callback(null, res.result.Message);
                // The broadcast runs after the callback returns.
                GameEventsManager.Instance.BroadcastMessage("ON_GUILD_SHOULD_CALL_SERVER");

            } );
        }

        // ------------------------------------
        // SHARE AI REPLAY 
        // ------------------------------------
        // Params
        // - message - string
        // - matchinfo - JSON instance
        public void ShareReplay( string message, MatchInfo matchInfo , Action<ResponseError> callback )
        {
            // The MatchInfo object is nested in the body under "match_data" next to the text under
            // "message".
            Dictionary<string,object> doc = new Dictionary<string, object>();

            doc.Add("message", message);
            doc.Add("match_data", matchInfo);

            ClientManager.Instance.Client.At("/guild/share-replay")
                                    .Body(doc)
                                    .Post<BaseResponseWrapper>( (err,res) => {
                if(err!=null)
                {
                    callback(err);
                    return;
                }       
                // The reply body is not read; only success or error is reported.
                callback(null);

            } );
        }


        // ------------------------------------
        // ASK DONATION 
        // ------------------------------------
        // Params
        // - itemId
        public void AskDonation(  string itemId , Action<ResponseError,ChatMessage> callback )
        {
            // The requested item goes under "itemId". The server's chat message for the request is
            // then put into chat before the callback.
            Dictionary<string,string> doc = new Dictionary<string, string>();

            doc["itemId"] = itemId;
            ClientManager.Instance.Client.At("/guild/donation/ask")
                                    .Body(doc)
                                    .Post<OZResponseWrapper<ChatMessageResponseWrapper>>( (err,res) => {
                if(err!=null)
                {
                    callback(err, null);
                    return;
                }       
                
                if(res==null||res.result==null)
                {
                    callback(null, null);
                    return;
                }

                ChatManager.Instance.UpdateMessage(res.result.Message , false );
                callback(null, res.result.Message);

            } );
        }

        // ------------------------------------
        // SEND DONATION 
        // ------------------------------------
        // Params
        // - messageId
        public void SendDonation( long messageId , Action<ResponseError,ChatMessage> callback )
        {
            // The donation targets a request message by its id, sent under "messageId".
            Dictionary<string,long> doc = new Dictionary<string, long>();

            doc["messageId"] = messageId;
            ClientManager.Instance.Client.At("/guild/donation/send")
                                    .Body(doc)
                                    .Post<OZResponseWrapper<ChatMessageResponseWrapper>>( (err,res) => {
                if(err!=null)
                {
                    callback(err, null);
                    return;
                }      

                if(res==null||res.result==null)
                {
                    callback(null, null);
                    return;
                }

                // The donated item's accumulated count is decremented only when the reply message
                // and its payload are both present.
                if(res.result.Message!=null && res.result.Message.Payload!=null)
                    CardManager.Instance.DecrementAccumulated(res.result.Message.Payload.ItemId);

                // Same int.MinValue rule as in GetUserGuildInfo: the cache changes only when the
                // reply includes "daily_donations".
                if (res.result.DailyDonations != Int32.MinValue)
                    _dailyDonations = res.result.DailyDonations;
                ChatManager.Instance.UpdateMessage(res.result.Message , false );
                callback(null, res.result.Message);

            } );
        }

        // ------------------------------------
        // FRIENDLY REQUEST 
        // ------------------------------------
        // Params
        // - character name, 
        // api hails

        private long _friendlyRequestMessageID;
        /// <summary>
        /// The callback order here is (match, error), the reverse of the other methods. The
        /// character id is posted first; only after a successful post does the code wait for an
        /// opponent through HailPVPService, using the friendly-battle timeout from game data.
        /// </summary>
        public void FriendlyRequest( string character , Action<HailMatchFoundResponse,ResponseError> callback )
        {


            Dictionary<string,object> doc = new Dictionary<string, object>();

            doc["chr_id"] = character;

            ClientManager.Instance.Client.At("/guild/friendly/request")
                                    .Body(doc)
                                    .Post<OZResponseWrapper<ChatMessageResponseWrapper>>( (err,res) => {
                if(err!=null)
                {
                    // A failed post reports the error with a null match and starts no wait.
                    callback(null,err);
                    return;
                }

                // update message and keep displaying it
                if(res.result!=null)
                {
                    if(res.result.Message!=null)
                    {
                        ChatManager.Instance.UpdateMessage(res.result.Message , false );
                        // The message Timestamp is stored as the id that FriendlyCancel sends. A
                        // later request overwrites it.
                        _friendlyRequestMessageID = res.result.Message.Timestamp;
                    }
                }
                
                // once the request is done, start waiting for the `challenge`
                ClientManager.Instance.HailPVPService.WaitForMatch(GamedataManager.Instance.Gamedata.Constants.GetPVPFriendlyBattleTimeout(), () => {
                    // match is cancelled.
                    ClientErrorManager.ShowErrorMessage("ID_20_GUILDS_FRIENDLYBATTLE_EXPIRED");
                    // The timeout reports a newly constructed ResponseError carrying no server
                    // details, so callers get a non-null error with a null match.
                    ResponseError timeoutError=new ResponseError();
                    callback(null,timeoutError);
                }, (responseError , matchResponse) => {
                    if(responseError!=null)
                    {
                        // A wait error is passed on with a null match, and the chat message is
                        // left as it was.
                        callback(null,responseError);
                        return;
                    }

                    //update message 
                    if(res.result!=null)
                    {
                        if(res.result.Message!=null)
                        {
                            res.result.Message.StatusCounter=1; // sets the message to one
                            // The opponent's nickname is written into the payload of the same
                            // message object received from the request, and that object is pushed
                            // to chat again.
                            res.result.Message.Payload.TargetId = matchResponse.opponent.Nickname;
                            ChatManager.Instance.UpdateMessage(res.result.Message , false );
                        }

                    }
                    // The match result reaches the caller only after the chat message has been
                    // updated.
                    callback(matchResponse, null);
                    
                });

                

            } );
        }

        // ------------------------------------
        // FRIENDLY CANCEL 
        // ------------------------------------
        // Params
        // - none necessary

        public void FriendlyCancel( Action<ResponseError> callback )
        {


            // Sends the id saved by the last FriendlyRequest. If no request stored one, the
            // field's default of 0 is sent.
            Dictionary<string,long> doc = new Dictionary<string, long>();

            doc["messageId"] = _friendlyRequestMessageID;
            // HailPVPService listening is stopped before the cancel is posted, and stays stopped
            // even if the post then fails.
            ClientManager.Instance.HailPVPService.StopListening();
            ClientManager.Instance.Client.At("/guild/friendly/cancel")
                                    .Body(doc)
                                    .Post<OZResponseWrapper<ChatMessageResponseWrapper>>( (err,res) => {
                if(err!=null)
                {
                    callback(err);
                    return;
                }

                // update message and keep displaying it
                if(res.result!=null)
                {
                    // A returned message replaces the chat copy so the request shows its cancelled
                    // state from the server.
                    if(res.result.Message!=null)
                        ChatManager.Instance.UpdateMessage(res.result.Message , false );
                }
                
                callback(null);

            } );
        }

        // ------------------------------------
        // FRIENDLY REQUEST ACCEPT
        // ------------------------------------
        // Params
        // - character name, 
        // - message id provided by the chat message that caused this request
        public void FriendlyAccept( string character , long messageId , Action<HailMatchFoundResponse,ResponseError> callback )
        {


            // Same reversed (match, error) callback order as FriendlyRequest. The body carries
            // both the originating message id and the character id.
            Dictionary<string,object> doc = new Dictionary<string, object>();

            doc["messageId"] = messageId;
            doc["chr_id"] = character;

            // The wait is started before the accept is posted, so it is already listening whenever
            // the match arrives. Its match handler passes the match and the error straight
            // through.
            ClientManager.Instance.HailPVPService.WaitForMatch(GamedataManager.Instance.Gamedata.Constants.GetPVPFriendlyBattleTimeout(), () => {
                // match timeout 
                ClientErrorManager.ShowErrorMessage("ID_20_GUILDS_FRIENDLYBATTLE_EXPIRED");
                // On timeout the caller gets a ResponseError with no server details and a null
                // match.
                ResponseError err=new ResponseError();
                callback(null,err);
            }, (responseError , matchResponse) => {
                callback(matchResponse, responseError);
            });

            ClientManager.Instance.Client.At("/guild/friendly/accept")
                .Body(doc)
                .Post<BaseResponseWrapper>((err, res) => {
                    // A failed accept stops the wait above and reports the error. A successful
                    // accept does nothing here; the result comes from the wait.
                    if(err!=null)
                    {
                        ClientManager.Instance.HailPVPService.StopListening();
                        callback(null,err);
                        return;
                    }


                } );


        }

        /// <summary>
        /// Sends the user id under "userId" and reports only the error; the response body is not
        /// read.
        /// </summary>
        public void PromoteUser( string userId , Action<ResponseError> callback )
        {
            Dictionary<string,string> doc = new Dictionary<string, string>();

            doc["userId"] = userId;

            ClientManager.Instance.Client.At("/guild/promote")
                                    .Body(doc)
                                    .Post<BaseResponseWrapper>( (err,res) => {
                if(err!=null)
                {
                    callback(err);
                    return;
                }
                
                callback(null);

            } ); 
        }
        /// <summary>
        /// Mirror of PromoteUser on the demote path, with the same body and the same error-only
        /// callback.
        /// </summary>
        public void DemoteUser( string userId , Action<ResponseError> callback )
        {
            Dictionary<string,string> doc = new Dictionary<string, string>();

            doc["userId"] = userId;

            ClientManager.Instance.Client.At("/guild/demote")
                                    .Body(doc)
                                    .Post<BaseResponseWrapper>( (err,res) => {
                if(err!=null)
                {
                    callback(err);
                    return;
                }
                
                callback(null);

            } ); 
        }
    }

    /// <summary>
    /// Maps "user" to a single entry and "top" to a list of entries of the same type.
    /// </summary>
    public class UserLeaderboardResponse 
    {
        [JsonPropertyAttribute("user")]
        public UserLeaderboardInfo User;

        [JsonPropertyAttribute("top")]
        public List<UserLeaderboardInfo> TopLeaderboardList;
    }

    /// <summary>
    /// The JSON "leaderboard" array maps to a list of guild-level entries.
    /// </summary>
    public class GuildsLeaderboardResponse 
    {
        [JsonPropertyAttribute("leaderboard")]
        public List<GuildsLeaderboardInfo> TopGuildsLeaderboardList;
    }

    // ------------------------------------
    // QUERY TO SEARCH FOR A GUILD
    // ------------------------------------
    // PARAM
    // - guild query
    public class SearchGuildQuery 
	{	
		[JsonPropertyAttribute("name")]
		public string Name;

		[JsonPropertyAttribute("region")]
		public string Region;

		/// <summary>
		/// CanJoin starts as true, so a newly built query carries can_join true unless it is
		/// changed.
		/// </summary>
		[JsonPropertyAttribute("can_join")]
		public bool CanJoin = true;

		/// <summary>
		/// The numeric filters default to 0 when not set.
		/// </summary>
		[JsonPropertyAttribute("min_members")]
		public int MinMembers;

		[JsonPropertyAttribute("max_members")]
		public int MaxMembers;

		[JsonPropertyAttribute("min_points")]
		public int MinPoints;

		[JsonPropertyAttribute("level")]
		public int Level;

	}

    /// <summary>
    /// The JSON "guilds" array maps to full Guild models, the same type CreateGuild and UpdateGuild
    /// use.
    /// </summary>
    public class GuildSearchResponse 
    {
        [JsonPropertyAttribute("guilds")]
        public List<BELNEZA.Client.Model.Guild> Guilds;
    }

    // ------------------------------------
    // QUERY TO GET GUILD INFO
    // ------------------------------------
    public class GuildInfoResponse
    {
        [JsonPropertyAttribute("guild")]
        public BELNEZA.Client.Model.Guild Guild;

        /// <summary>
        /// The JSON "pos" maps to GlobalPosition.
        /// </summary>
        [JsonPropertyAttribute("pos")]
        public int GlobalPosition;

        [JsonPropertyAttribute("online")]
        public int OnlineCount;

        /// <summary>
        /// int.MinValue acts as a marker. Newtonsoft leaves a field at its initial value when the
        /// key is missing, so this value means the reply had no "daily_donations".
        /// </summary>
        [JsonPropertyAttribute("daily_donations")]
        public int DailyDonations = int.MinValue;
    }

    public class GuildLeaderboardResponse 
    {
        /// <summary>
        /// Member entries; "weekly" holds separate typed lists read by
        /// GetWeeklyDonationsForUserRef.
        /// </summary>
        [JsonPropertyAttribute("leaderboard")]
        public List<GuildLeaderboard> Leaderboard;
        [JsonPropertyAttribute("weekly")]
        public List<WeeklyLeaderboard> WeeklyLeaderboard;
        /// <summary>
        /// Lookup from ref id to weekly donation score, built on first use. JsonIgnore keeps it out
        /// of the JSON mapping.
        /// </summary>
        [JsonIgnore]
        private Dictionary<string, int> _weeklyDonationsDict = new Dictionary<string, int> ();
        /// <summary>
        /// Returns the "w_don" weekly score for a ref id, or 0 when the id is unknown or the lookup
        /// fails.
        /// </summary>
        public int GetWeeklyDonationsForUserRef(string refId)
        {
            try {
                // The cache is filled only while empty. If there are no "w_don" items it stays
                // empty, and the lists are scanned again on each call.
                if(_weeklyDonationsDict.Count <= 0) {
                    for (int i = 0; i < WeeklyLeaderboard.Count; i++) {
                        if (WeeklyLeaderboard[i].Type == "w_don") {
                            for (int j = 0; j < WeeklyLeaderboard[i].Items.Count; j++) {
                                // Add throws on a repeated RefId. The catch then returns 0, and
                                // the entries added before the throw stay in the cache, so later
                                // calls skip the rebuild.
                                _weeklyDonationsDict.Add (WeeklyLeaderboard[i].Items [j].RefId, WeeklyLeaderboard [i].Items [j].Score);
                            }
                        }
                    }
                }

                // Example: with "w_don" items {a: 5, b: 2}, a lookup of "b" returns 2 and a lookup
                // of "c" falls through to 0.
                if (_weeklyDonationsDict.ContainsKey (refId)) {
                    return _weeklyDonationsDict [refId];
                }
                return 0; 
            } catch {
                // Any exception, including a null WeeklyLeaderboard or Items list, is turned into
                // 0.
                return 0;
            }

        }
    }

    public class WeeklyLeaderboard
    {
        /// <summary>
        /// Type selects the kind of weekly list; only "w_don" is read in this file.
        /// </summary>
        [JsonPropertyAttribute("l_type")]
        public string Type;

        [JsonPropertyAttribute("items")]
        public List<WeeklyLeaderboardItem> Items;
    }

    public class WeeklyLeaderboardItem
    {
        [JsonPropertyAttribute("ref_id")]
        public string RefId;

        [JsonPropertyAttribute("score")]
        public int Score;
    }

    /// <summary>
    /// Fields shared by member, user and guild leaderboard entries.
    /// </summary>
    public abstract class LeaderboardInfo
    {
        [JsonPropertyAttribute("id")]
        public string Id;

        /// <summary>
        /// The JSON "rank" maps to Position.
        /// </summary>
        [JsonPropertyAttribute("rank")]
        public int Position;

        /// <summary>
        /// Trophies is a long, unlike the int scores elsewhere in this file.
        /// </summary>
        [JsonPropertyAttribute("trophies")]
        public long Trophies;

        [JsonPropertyAttribute("level")]
        public int Level;

        [JsonPropertyAttribute("ref_id")]
        public string RefId;

        public int PositionChange;

        [JsonPropertyAttribute("online_status")]
        public int _onlineStatus;

        [JsonPropertyAttribute("match_status")]
        public int _matchStatus;

        public bool IsOnline
        {
            // Any positive online_status counts as online. Zero or negative values, including the
            // 0 left by a missing key, read as offline.
            get { return _onlineStatus > 0; }
        }

        public bool IsInMatch
        {
            // Same rule as IsOnline, applied to match_status.
            get { return _matchStatus > 0; }
        }


        
    }

    public class GuildLeaderboard : LeaderboardInfo
    {
        [JsonPropertyAttribute("status")]
        public int _guildStatus;

        /// <summary>
        /// Donations and Score come from JSON; WeeklyDonations below does not.
        /// </summary>
        [JsonPropertyAttribute("donations")]
        public int Donations;

        [JsonPropertyAttribute("score")]
        public int Score;

        /// <summary>
        /// Not read from JSON, so it stays 0 unless assigned in code.
        /// </summary>
        [JsonIgnore]
        public int WeeklyDonations;
        
        public GuildUserStatus GuildStatus
        {
            // The raw integer is cast to GuildUserStatus without a check, so a value not defined
            // in the enum passes through unnamed.
            get { return (GuildUserStatus)_guildStatus; }
        }
    }


    /// <summary>
    /// Adds guild and Facebook identity fields to each user entry.
    /// </summary>
    public class UserLeaderboardInfo : LeaderboardInfo
    {
        [JsonPropertyAttribute("guild_id")]
        public string GuildId;

        [JsonPropertyAttribute("guild_name")]
        public string GuildName;

        [JsonPropertyAttribute("guild_icon")]
        public string GuildIcon;

        [JsonPropertyAttribute("fb_id")]
        public string FacebookId;
    }

    /// <summary>
    /// Adds the guild's icon, name and member counts to each guild entry.
    /// </summary>
    public class GuildsLeaderboardInfo : LeaderboardInfo
    {
        [JsonPropertyAttribute("guild_icon")]
        public string GuildIcon;

        [JsonPropertyAttribute("tot_users")]
        public int TotalMembers;

        [JsonPropertyAttribute("max_users")]
        public int MaxMembers;

        [JsonPropertyAttribute("guild_name")]
        public string GuildName;
    }

    /// <summary>
    /// Shared reply for the chat-related guild actions. DailyDonations uses the same int.MinValue
    /// marker as GuildInfoResponse, and within this file it is read only by SendDonation.
    /// </summary>
    public class ChatMessageResponseWrapper
    {
        [JsonPropertyAttribute("message")]
        public ChatMessage Message;

        [JsonPropertyAttribute("daily_donations")]
        public int DailyDonations = int.MinValue;
    }
}
