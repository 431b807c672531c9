/*
 * Runs the client side of a player-versus-player match through ClientManager's client. It sends
 * matchmaking, training and direct-battle requests, then waits for the server's matchFound push.
 * After that it relays card actions, ready, tick, emote and completion calls for the one active
 * match. Socket handlers for matchFound, pvpAction, startGame and oppDisconnected feed
 * OnMatchFound, OnPVPAction, OnStartGame and OnOpponentDisconnected, and the match-room handler
 * carries emotes and spectator counts. _matchID is set by the first accepted matchFound and
 * cleared by ResetVariables, so SendReady, SendAction, SendEmote and completion need a match found
 * first. Replay, simulation and history calls are stand-alone requests that hand results or errors
 * straight to their callbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using BELNEZA.Keystone;
using BELNEZA.Client;
using Newtonsoft.Json;
using BELNEZA.Simulation;
using BELNEZA.Client.Model;
using BELNEZA.Events;
using Hail.UI;

public class HailPVPService
{
	/// <summary>
	/// Stays 0 until the ready response or the startGame message supplies the server's start time;
	/// ResetVariables puts it back to 0.
	/// </summary>
	public double StartTimestamp = 0;
	/// <summary>
	/// Timer started by SendReady that marks the player ready if startGame never arrives;
	/// OnStartGame and ResetVariables dispose it.
	/// </summary>
	private System.IDisposable _readyTimeout;
	public bool Ready { get; private set; }
	public int Spectators { get; set; }
	/// <summary>
	/// Starts true and is only changed by the request methods: SendMatchRequest sets it false and
	/// SendTrainingMatchRequest sets it true; ResetVariables leaves it alone.
	/// </summary>
	public bool IsTraining { get { return _isTraining; } }
	/// <summary>
	/// Set to true only after a direct battle is found, and cleared by StopListening and
	/// ResetVariables.
	/// </summary>
	public bool IsRevenge { get { return _isRevenge; } }
	public const string MATCH_MESSAGE_EVENT = "/match/message";
	/// <summary>
	/// Copied from the matchFound payload's slot in OnMatchFound and not cleared by ResetVariables.
	/// </summary>
	public int ClientSlot = 0;
	private bool _isRevenge = false;

	private bool _isTraining = true;
	public HailMatchFoundResponse CurrentMatch;

	/// <summary>
	/// Receives the match found result or request errors; WaitForMatch can replace it when it is
	/// given a new callback.
	/// </summary>
	private System.Action<ResponseError, HailMatchFoundResponse> _findMatchCallback;
	/// <summary>
	/// Per-match count of cards this player used, filled by ExecuteAction and sent by
	/// SendMatchComplete; OnStartGame and ResetVariables replace it with an empty dictionary.
	/// </summary>
	private Dictionary<string, SafeInt> _cardsUsed = new Dictionary<string, SafeInt>();
	
	/// <summary>
	/// Non-null while a match is active; OnMatchFound ignores further matchFound messages until
	/// ResetVariables or WaitForMatch with a callback clears it.
	/// </summary>
	private string _matchID;
	private System.IDisposable _matchRequestTimer;
	/// <summary>
	/// Server reply to the last matchmaking request; OnMatchFound uses its request id to filter
	/// confirmations, and SendMatchRequestCancel posts it back to cancel.
	/// </summary>
	private MatchRequestResponse _matchRequestInfo;

	const string MATCH_FOUND_MESSAGE = "matchFound";
	const string PVP_ACTION_MESSAGE = "pvpAction";
	const string START_GAME = "startGame";
	const string REVENGE_MESSAGE = "revengeMessage";
	const string OPPONENT_DISCONNECTED = "oppDisconnected";
	//App should keep track of this to be able to request replays.
	private string _previousMatchId;


	/// <summary>
	/// These three start at -1 as an "unloaded" marker and are read from gamedata constants the
	/// first time they are needed, then cached for the life of the service.
	/// </summary>
	private int _sendActionMaxAttempts = -1;
	private int _sendActionTimeoutSeconds = -1;
	private int _waitForReadySeconds = -1;




	public void SendMatchRequest(
		System.Action<ResponseError, HailMatchFoundResponse> callback, 
		List<UserCard> towers, List<UserCard> abilities, List<UserCard> cards, System.Action<MatchRequestResponse> matchRequestInfoCallback = null)
	{	
		// Must run before the request goes out, because it resets the previous match state and
		// starts listening for matchFound.
		SetUpMatchBeforeRequest(callback);
		
		var body = new Dictionary<string, object>();
		body.Add("cards", cards);
		body.Add("tower", towers);
		body.Add("specials", abilities);
		// Average client latency is sent with every match request so the server gets the current
		// connection estimate.
		body.Add("lat", ClientManager.Instance.Client.GetAverageLatency() );
		body.Add("sim_version", BuildInfo.SimVersion);

		var uri = "/match/request";
		
		// Players still in the first-time experience use the FTE route: with 3 configured FTE
		// battles and 2 total wins, 2 < 3 picks "/match/request/fte", while 3 wins keeps
		// "/match/request".
		if (Setup.FTEEnabled && GamedataManager.Instance != null &&
			ClientManager.Instance.UserStat.TotalWins < GamedataManager.Instance.Gamedata.FTEBattles.Items.Count)
		{
			uri = "/match/request/fte";
		}
		
		_isTraining = false;
		
		ClientManager.Instance.Client.At(uri).ForceSocket().Body(body).Post<OZResponseWrapper<MatchRequestResponse>>((err, res) => {
			
			// A request error goes to the match found callback with a null match, so callers
			// handle both outcomes in one place.
			if (err != null)
			{
				_findMatchCallback(err, null);
			} else if (res != null){
				
				// Stored so OnMatchFound can reject confirmations for another request and so a
				// cancel can name this request.
				_matchRequestInfo = res.result;
				
				if (matchRequestInfoCallback != null)
				{
					matchRequestInfoCallback(res.result);
				}
			}

		});
	}
	
	public void SendTrainingMatchRequest(
	    System.Action<ResponseError, HailMatchFoundResponse> callback, 
	    List<UserCard> towers, List<UserCard> cards)
	{
		SetUpMatchBeforeRequest(callback);
		
		var body = new Dictionary<string, object>();
		body.Add("cards", cards);
		body.Add("tower", towers);
	    body.Add("lat", ClientManager.Instance.Client.GetAverageLatency() );
	    
	    _isTraining = true;
		// Unlike the ranked request, this route is not forced onto the socket and no request-info
		// callback is offered.
		ClientManager.Instance.Client.At("/match/request/train").Body(body).Post<OZResponseWrapper<MatchRequestResponse>>((err, res) => {
			
			if (err != null)
			{
				_findMatchCallback(err, null);
			} else if (res != null){
				
				_matchRequestInfo = res.result;
			}
		});
	}
	
	
	public void SendMatchRequestCancel(System.Action callback)
	{
	    // Listeners and the match wait timer are removed first, so a matchFound that arrives
	    // during the cancel is not handled.
	    StopListening();
	    // With no request on record there is nothing to cancel on the server, so the callback runs
	    // at once.
	    if (_matchRequestInfo == null) {
	        callback();
	        return;
	    }
	    
		
	    // The callback runs whether or not the cancel succeeded, and the stored request is cleared
	    // afterwards.
	    ClientManager.Instance.Client.At("/match/cancel").Body(_matchRequestInfo).Post<BaseResponseWrapper>((err,res) => {
	    	callback();
            _matchRequestInfo = null;
	    });
	}

	public void OnReconnect()
	{
		// Only a match that was in progress is rejoined, as a player rather than a spectator.
		if (!System.String.IsNullOrEmpty(_matchID))
		{
			RejoinMatch(_matchID, false);
			// ListenToMessages removes the match-room listener, so JoinMatchRoom has to come after
			// it or room messages would be lost.
			ListenToMessages();
			JoinMatchRoom();
		}
	}

	public void RejoinMatch(string matchId, bool isSpectate)
	{
		Dictionary<string, object> body = new Dictionary<string, object>();
		body.Add("match_id", matchId);
		body.Add("spectate", isSpectate);
		// Fire and forget: the response and any error are ignored.
		ClientManager.Instance.Client.At("/match/rejoin-match").Body(body).Post<BaseResponseWrapper>((err, res) => {
		});
	}
	
	
	void SetUpMatchBeforeRequest(System.Action<ResponseError, HailMatchFoundResponse> callback)
	{
		ResetVariables();
		_findMatchCallback = callback;
		// Starts a 500-second wait with an empty timeout action, so expiry does nothing visible;
		// the direct battle methods replace this wait with a 30-second one.
		WaitForMatch(500, () => {});
	}

	void OnMatchFound(ResponseError err, HailMatchFoundResponse response)
	{	
		// Only the first accepted match is taken; later matchFound messages are dropped until
		// _matchID is cleared.
		if (_matchID != null)
			return;

		if (_matchRequestInfo != null)
		{
			// Direct matches skip the request-id check; ordinary ones drop a confirmation whose
			// request id is set and differs from ours, while a null id is accepted.
			if (!_matchRequestInfo.directMatch)
			{
				// Ignore confirmation if it doesn't match our current request id
				if (response.pc.MatchRequestId != null && !response.pc.MatchRequestId.Equals(_matchRequestInfo.m_req_id))
					return;
			}
		}

		_matchID = response.match_id;
		// Kept separately because ResetVariables clears _matchID but not this, so the last match
		// can still be replayed later.
		_previousMatchId = response.match_id;
		// A match arrived, so the pending wait timer must not fire its timeout.
		if (_matchRequestTimer != null)
		{
			_matchRequestTimer.Dispose();
			_matchRequestTimer = null;
		}
		ClientSlot = response.pc.slot;
		CurrentMatch = response;

		if (_findMatchCallback != null)
		{
			_findMatchCallback(err, response);
		}
	}

	public void WaitForMatch(int timeoutSeconds, System.Action timeoutCallback, System.Action<ResponseError, HailMatchFoundResponse> matchFoundCallback = null)
	{
		
		// Passing a new callback also clears _matchID, so OnMatchFound will accept the next match
		// even if one was already recorded.
		if (matchFoundCallback != null) {
			_findMatchCallback = matchFoundCallback;
			_matchID = null;
		}
		
		ListenToMessages();

		
		// The timer fires off the main thread, so the check and the callback are queued onto the
		// main thread. The delay is in milliseconds, so 30 seconds becomes 30000. An earlier wait's
		// timer was disposed by ListenToMessages, through StopListening.
		_matchRequestTimer = EasyTimer.SetTimeout(()=>{
			
			MainThreadManager.Instance.QueueEvent(() => {
				// Double check match wasn't received
				if (_matchID == null)
				{
					timeoutCallback();
				}
			});
		}, timeoutSeconds*1000);
	}

	

	void ListenToMessages()
	{
		// Clearing before registering keeps one handler per event and removes the match-room
		// listener too, which callers must re-add with JoinMatchRoom.
		StopListening();
		StopListeningToMatchMessages();

		ClientManager.Instance.Client.On<HailMatchFoundResponse>(MATCH_FOUND_MESSAGE, OnMatchFound);
		ClientManager.Instance.Client.On<HailMatchAction>(PVP_ACTION_MESSAGE, OnPVPAction);
		ClientManager.Instance.Client.On<StartGameMessage>(START_GAME, OnStartGame);
		ClientManager.Instance.Client.On<OppponentDisconnectedMessage>(OPPONENT_DISCONNECTED, OnOpponentDisconnected);
	}

	public void StopListening()
	{	
		ClientManager.Instance.Client.Off(MATCH_FOUND_MESSAGE);
		ClientManager.Instance.Client.Off(PVP_ACTION_MESSAGE);
		ClientManager.Instance.Client.Off(START_GAME);
		ClientManager.Instance.Client.Off(OPPONENT_DISCONNECTED);
		// The wait for a match stops with the listeners; WaitForMatch starts a new one.
		if (_matchRequestTimer != null)
		{
			_matchRequestTimer.Dispose();
			_matchRequestTimer = null;
		}
		
		// Stopping the listeners also ends any direct-battle state.
		_isRevenge = false;
	}
	
	public void StopListeningToMatchMessages()
	{
		ClientManager.Instance.Client.Off(MATCH_MESSAGE_EVENT);
	}

	public void JoinMatchRoom()
	{
		// Match-room messages (emotes and spectator counts) are handled separately from the
		// matchmaking listeners and are removed by StopListeningToMatchMessages.
		ClientManager.Instance.Client.On<MatchMessage>(MATCH_MESSAGE_EVENT, OnMatchMessage);
	}

	public void LeaveMatchRoom()
	{
		// The local listener is removed even when there is no match to leave on the server.
		StopListeningToMatchMessages();

		if (!string.IsNullOrEmpty(_matchID))
		{
			var body = new Dictionary<string, object>();
			body.Add("match_id", _matchID);
			ClientManager.Instance.Client.At("/match/leave-room").ForceSocket().Body(body).Post<BaseResponseWrapper>((err, res)=>{
			});
		}
	}

	public void CleanUp()
	{
		// Stops both listener groups before clearing state, so no handler runs against the reset
		// fields.
		StopListening();
		StopListeningToMatchMessages();
		ResetVariables();
	}

	/// <summary>
	/// Clears per-match state but keeps _findMatchCallback, ClientSlot, _isTraining and
	/// _previousMatchId.
	/// </summary>
	private void ResetVariables()
	{
        _matchRequestInfo = null;
		_matchID = null;
		_cardsUsed = new Dictionary<string, SafeInt>();
		Spectators = 0;
		_isRevenge = false;

		// A pending ready timer from the last match is disposed so it cannot set Ready on the next
		// one.
		if (_readyTimeout != null)
		{
			_readyTimeout.Dispose();
			_readyTimeout = null;
		}

		Ready = false;
		StartTimestamp = 0;

		CurrentMatch = null;
	}

	public void OnMatchMessage(ResponseError error, MatchMessage message)
	{
        // Room messages that carry an error are dropped without notice.
        if (error != null) {
            return;
        }

        if (message.Type == MatchMessageType.EMOTE) {
            if(!string.IsNullOrEmpty(message.EmoteId)) {
                var emoteInfo = new EmoteInfo();

                emoteInfo.EmoteId = message.EmoteId;
                // The emote counts as the player's own when its slot maps to team 0.
                emoteInfo.IsPlayer = (AISystem.SlotToTeam(message.Slot) == 0);

                GameEventsManager.Instance.BroadcastMessage("EMOTE_MESSAGE", emoteInfo);
            }
        } else if (message.Type == MatchMessageType.SPECTATE_COUNT) {

            this.Spectators = message.Spectators;

            // The count is stored even when no battle HUD exists, so it is still available when
            // one is shown.
            if (BattleHudManager.Instance != null) {
                BattleHudManager.Instance.UpdateSpectators(Spectators);
            }
        }

        
	}

	public void SendReady(List<BaseAISystemCommand> serializedCommands)
	{
		var body = new Dictionary<string, object>();
		body["match_id"] = _matchID;

		// Commands are only attached when there are some; an empty or null list sends just the
		// match id.
		if (serializedCommands != null && serializedCommands.Count > 0) {
			body["serialized_commands"] = serializedCommands;
		}

		if (_waitForReadySeconds < 0)
		{
			// Defaults to 10 seconds when the constant is missing, so the ready fallback fires
			// after 10 * 1000 = 10000 ms.
			_waitForReadySeconds = GamedataManager.Instance.Gamedata.Constants.GetIntConstant("pvp_wait_for_ready_seconds", 10);
		}
		
		// If startGame never comes, Ready still becomes true after the wait so the match can
		// start; OnStartGame disposes this timer when the message does arrive.
		_readyTimeout = EasyTimer.SetTimeout(()=>{

			//Consider player ready and let the background receive the startGame response
			Ready = true;
		}, _waitForReadySeconds * 1000);

		ClientManager.Instance.Client.At("/match/ready").ForceSocket().Body(body).Post<OZResponseWrapper<StartGameMessage>>((err, res) => {

			// On error the timeout above is what eventually sets Ready.
			if (err != null) {

				return;
			}

			if (res != null && res.result != null)
			{
				StartTimestamp = res.result.StartTimestamp;
			}
		});
	}
	
	
	
	/// <summary>
	/// Send action command for use card
	/// </summary>  
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="level">Level.</param>
	/// <param name="cardId">Card identifier.</param>
	/// <param name="tick">Tick.</param>
	/// <param name="buffer">Buffer.</param>
	public void SendAction(int x, int y, int level, string cardId, int tick, int buffer, System.Action<bool> commandCallback)
	{	
		// Without a running simulation the call returns without invoking the callback at all.
		if (AISystem.Instance == null)
			return;

		// With no active match the callback is told the action failed.
		if (string.IsNullOrEmpty(_matchID)) {
			if (commandCallback != null) {
				commandCallback(false);
			}
			return;
		}
		// The local player always sends as the Blue team's slot.
		int clientSlot = AISystem.TeamToSlot((int)AISystem.Team.Blue);

		var actionContainer = new HailMatchAction();
		actionContainer.match_id = _matchID;

		actionContainer.Latency = ClientManager.Instance.Client.GetAverageLatency();
		// TypeName is set to the command's full type name, and replayed commands are rebuilt from
		// the stored type name.
		actionContainer.Command = new UseCardAISystemCommand(clientSlot, level, cardId, tick, buffer, x, y, AISystem.Instance) {
			TypeName = "BELNEZA.Simulation.UseCardAISystemCommand"
		};

		
		
		if (_sendActionMaxAttempts < 0)
		{
			// Default of 1 attempt and 5-second timeout when the constants are missing; both are
			// read once and cached.
			_sendActionMaxAttempts = GamedataManager.Instance.Gamedata.Constants.GetIntConstant("battle_send_action_max_attempts", 1);
		}

		if (_sendActionTimeoutSeconds < 0)
		{
			_sendActionTimeoutSeconds = GamedataManager.Instance.Gamedata.Constants.GetIntConstant("battle_send_action_timeout_seconds", 5);
		}

		ClientManager.Instance.Client.At("/match/act").ForceSocket().Background()
			.MaxAttempts(_sendActionMaxAttempts).Timeout(_sendActionTimeoutSeconds).Body(actionContainer).Post<OZResponseWrapper<HailMatchAction>>((err, res) => {

			// Success needs both no error and a response; the callback hears the outcome before
			// the action is applied.
			bool success = err == null && res != null;
			
			if (commandCallback != null) {
				commandCallback(success);
			}
			
			if (!success)
			    return;
                
            // The server's echo of the action is applied through the same path as actions pushed
            // by pvpAction.
            ExecuteAction(res.result);
		});
	}
	
	public void UpdateUsedCards(string cardId)
	{
		// First use of a card adds it at 0, and the increment below brings it to 1; a second use
		// makes it 2.
		if (!_cardsUsed.ContainsKey(cardId))
		{
			_cardsUsed.Add(cardId, 0);
		}

		_cardsUsed[cardId] += 1;

		// Besides the per-match count, a running total across matches is kept on the device.
		IncreaseFavoriteCardsPlayerPrefs(cardId);
	}

	void IncreaseFavoriteCardsPlayerPrefs(string card)
	{
		try {
		// Read-modify-write of the whole JSON dictionary: for stored {"a":2}, using "a" saves
		// {"a":3}, and using "b" saves {"a":2,"b":1}.
		var cards = GetFavoritePlayerCards();	

		if (!cards.ContainsKey(card)) {
			cards.Add(card, 0);
		}

		cards[card]++;

		var strCards = JsonConvert.SerializeObject(cards);
		PlayerPrefs.SetString(PlayerPrefsFavoriteCardKey(), strCards);
		} catch (System.Exception) {
			//Probably something wrong with player prefs. eat exception and don't save
		}
	}

	private string PlayerPrefsFavoriteCardKey()
	{
		// The key includes the user id, so each user on the same device keeps separate totals.
		return string.Format("user_favorite_cards_{0}", ClientManager.Instance.User.Id);
	}

	Dictionary<string, int> GetFavoritePlayerCards()
	{
		var key = PlayerPrefsFavoriteCardKey();

		Dictionary<string, int> cards = null;

		// A missing key, unreadable JSON or a stored JSON null all end in an empty dictionary.
		if (PlayerPrefs.HasKey(key))
		{
			try {
				cards = JsonConvert.DeserializeObject<Dictionary<string, int> >(PlayerPrefs.GetString(key));
			} catch (System.Exception) {
				//Most likely bad deserialization of player prefs, eat the exception
				//and start a new dictionary
			}
		}

		if (cards == null) {
			cards = new Dictionary<string, int>();
		}

		return cards;
	}

	private UserCard GetFavoriteCardAndCount()
	{
		var cards = GetFavoritePlayerCards();
		
		int favoriteCardCount = 0;
		string favoriteCardName = null;

		// The strict comparison keeps the first card found at the highest count, so for {a:3, b:5,
		// c:5} enumerated in that order the result is b with 5.
		foreach (var crd in cards.Keys)
		{
			if (cards[crd] > favoriteCardCount)
			{
				favoriteCardName = crd;
				favoriteCardCount = cards[crd];
			}
		}

		// No stored cards, or only counts of zero or less, give null, which is sent as the
		// fav_card value.
		if (favoriteCardName == null || favoriteCardCount == 0)
		{
			return null;
		}

		return new UserCard() {
			ID = favoriteCardName,
			Accumulated = favoriteCardCount
		};
	}


	public void SendCurrentTick(int currentTick)
	{
		var body = new Dictionary<string, object>();
		body["current_tick"] = currentTick;
		body["match_id"] = _matchID;
		// Fire and forget: the response and any error are ignored.
		ClientManager.Instance.Client.At("/match/send-tick").Body(body).Post<BaseResponseWrapper>((err, res) => {
		});
	}

	public void OnPVPAction(ResponseError err, HailMatchAction action)
	{
		// Pushed actions are ignored while no simulation runs, no match is active, or the push
		// carries an error.
		if (AISystem.Instance == null || System.String.IsNullOrEmpty(_matchID) || err != null)
			return;

		ExecuteAction(action);
	}

    private void ExecuteAction(HailMatchAction action) {
        if (action == null || System.String.IsNullOrEmpty(_matchID)) {
			AISystem.AddLambdaLog("ACTION OR MATCHID IS NULL.");
            return;
        }
		
        // Actions from another match are logged with both ids and dropped.
        if (!_matchID.Equals(action.match_id)) {
			AISystem.AddLambdaLog("RECEIVED ACTION DOESN'T MATCH ID DOESN'T MATCH CURRENT MATCH ID "+
				"AID:[" + action.match_id + "] MID:["+_matchID+"]"
			);
            return;
        }
		
		AISystem.AddLambdaLog("RECEIVED ACTION "+action.ActionID +" LAST ACTION IS "+action.LastActionID + " MATCH ID IS "+action.match_id);
	
        // The card is only counted when the actor manager reports it loaded the action, and only
        // for commands whose slot maps to the Blue team.
        bool loaded = ActorManager.Instance.ProcessPvpAction(action);
        
        if (loaded) {
            int commandSlot = action.Command.Slot;
            bool mine = AISystem.SlotToTeam(commandSlot) == (int)AISystem.Team.Blue;

            if (mine) {
                UpdateUsedCards(action.Command.CardId);
            }
        }
	}

	public void OnStartGame (ResponseError err, StartGameMessage action)
	{
		// Counts gathered before the start are discarded, so only cards used after startGame are
		// reported at completion.
		_cardsUsed = new Dictionary<string, SafeInt>();
		
		if (_readyTimeout != null)
		{
			_readyTimeout.Dispose();
			_readyTimeout = null;
		}

		

		// A null message, as passed by OnOpponentDisconnected, keeps the existing timestamp but
		// still marks the player ready.
		if (action != null)
		{
			StartTimestamp = action.StartTimestamp;
		}
		Ready = true;
	}

	
	public void SendMatchComplete (
		SafeInt result, 
		SafeInt stars, 
		int opponentStars, 
		string serializedGameData, 
		string gameEndType, 
		AISystem.State state, 
		System.Action<ResponseError, PVPMatchCompleteResponse> callback)
	{
		// Listeners stop first so no further actions change the card counts while the result is
		// being built.
		StopListening();

		//Convert any cards used into dictionary
		var cardsUsed = new Dictionary<string, int>();

		foreach (var crd in _cardsUsed.Keys)
		{
			// SafeInt counts are cast to plain ints so they serialize as numbers.
			cardsUsed.Add(crd, (int)_cardsUsed[crd]);
		}

		var body = new Dictionary<string, object>();
		body["match_id"] = _matchID;
		body["result"] = (int)result;
		body["stars"] = (int)stars;
		body["opp_stars"] = opponentStars;
		body["cards"] = cardsUsed;
		// The hash covers the match id, the string forms of result and stars, and the JSON of the
		// card counts, in that order; changing any of these or their order changes the hash.
		body["req_hash"] = ClientManager.Instance.Hash256(_matchID+result+stars+JsonConvert.SerializeObject(cardsUsed));
		// Reads the tick total from the running simulation, so AISystem.Instance must still exist
		// here.
		body["last_tick"] = AISystem.Instance.TotalTicks;
		body["state"] = state;
		body["game_end_type"] = gameEndType;
		body["game_data"] = serializedGameData;
		body["fav_card"] = GetFavoriteCardAndCount();

		ClientManager.Instance.Client.At("/match/complete").ForceSocket().Body(body).Post<OZResponseWrapper<PVPMatchCompleteResponse>>((err, res) => {
			// With no callback the server's reply, including any drops, is not processed.
			if (callback == null)
				return;

			if (err != null) {

				callback(err, null);
				return;
			}

			// An empty reply reports neither an error nor a result.
			if (res == null || res.result == null) {
				callback(null, null);
				return;
			}

			// Add received drops (if any) to player inventory
			if (res.result.DropsRewarded && res.result.Drops != null)
			{
				for (var i = 0; i < res.result.Drops.Count; i++)
				{
					var drop = res.result.Drops[i].GetID();

					// Only drops whose id starts with "pvp_chest_" are passed to the inventory;
					// others are left to the caller through the result.
					if (drop.StartsWith("pvp_chest_"))
					{
						InventoryManager.Instance.NewChestReceived(drop);
					}
				}
			}

			callback(null, res.result);
		});
	}

	public void SendEmote(string emoteId)
	{
        // Emotes outside an active match are dropped without a request.
        if(System.String.IsNullOrEmpty(_matchID)) {
            return;
        }

		var msg = new MatchMessage();
		msg.MatchId = _matchID;
		msg.EmoteId = emoteId;
		// Emotes are sent from the player's Blue team slot, which OnMatchMessage maps back to team
		// 0.
		msg.Slot = AISystem.TeamToSlot((int)AISystem.Team.Blue);

		ClientManager.Instance.Client.At("/match/emote").Body(msg).Post<BaseResponseWrapper>((err,res) => {});
	}
	

	private void OnOpponentDisconnected(ResponseError err, OppponentDisconnectedMessage message)
	{
		// Disconnect notices for any other match are ignored.
		if (message.match_id != _matchID)
		{
			return;
		}

		//Make sure connection progress comes to a halt
		if (!Ready)
		{
			// Running the start handler with no message disposes the ready timer and sets Ready,
			// so a player still waiting for startGame is not left waiting.
			OnStartGame(null, null);
		}
		
		GlobalCalloutsController.ShowCallout(LocalizationManager.Instance.Localize("ID_OPPONENT_DISCONNECTED"), GlobalCalloutsController.GetPresetPosition(GlobalCalloutsController.PresetPosition.MIDDLE), "Hail/0.0_Global/HudTextCallout");
	}
	

	public void GetMatchReplay(ReplayOptions options, bool opponentTeam, System.Action<ResponseError, GetMatchReplayResponse> callback)
	{
        // A null options object calls back at once, before any request, with neither error nor
        // result.
        if (options == null) {
            callback(null, null);
            return;
        }
		var body = new Dictionary<string, object>();
        body["match_id"] = options.MatchId;
        body["opponent_team"] = opponentTeam;
        body["debug"] = options.IsDebug;
		
        // Guild, message and user ids are sent only when a guild id is given.
        if (!string.IsNullOrEmpty(options.GuildId))
        {
            body["guild_id"] = options.GuildId;
            body["message_id"] = options.MessageId;
            body["user_id"] = options.UserId;
        }

        ClientManager.Instance.Client.At("/match/replay").Body(body).Post<OZResponseWrapper<GetMatchReplayResponse>>((err, res)=> {

			if (err != null)
			{
				callback(err, null);

				return;
			}

			if (res == null || res.result == null) {
				callback(null, null);
				return;
			}

			callback(null, res.result);
		});
		
	}

	public void RunSim(string matchId, System.Action<ResponseError, MatchSimResult> callback) {
		var body = new Dictionary<string, object>();
		body["match_id"] = matchId;
		body["cl"] = BuildInfo.CL;

		// Server-side simulation gets a 60-second timeout and is tagged with the client's build
		// number.
		ClientManager.Instance.Client.At("/match/sim").Body(body).Timeout(60).Post<OZResponseWrapper<MatchSimResult>>((err, res) => {

			if (err != null)
			{
				callback(err, null);

				return;
			}

			if (res == null || res.result == null) {
				callback(null, null);
				return;
			}

			callback(null, res.result);
		});
	}

	public void GetMatchSimSnapshots(string matchId, int startAt, int endAt, System.Action<ResponseError, MatchSimResult> callback) {
		var body = new Dictionary<string, object>();
		body["match_id"] = matchId;
		// The tick range is passed as given; the callback receives the same result type as RunSim.
		body["start_at_tick"] = startAt;
		body["end_at_tick"] = endAt;

		ClientManager.Instance.Client.At("/match/sim-snapshots").Body(body).Timeout(60).Post<OZResponseWrapper<MatchSimResult>>((err, res) => {

			if (err != null)
			{
				callback(err, null);

				return;
			}

			if (res == null || res.result == null) {
				callback(null, null);
				return;
			}

			callback(null, res.result);
		});
	}

	public void GetUserReplays(System.Action<ResponseError, GetUserReplaysResponse> callback)
	{
		
		var body = new Dictionary<string, object>();
        body["sim_version"] = BuildInfo.SimVersion;

        // Uses GET with a body carrying the simulation version.
        ClientManager.Instance.Client.At("/match/history").Body(body).Get<OZResponseWrapper<GetUserReplaysResponse>>((err, res)=> {

			if (err != null)
			{
				callback(err, null);

				return;
			}

			if (res == null || res.result == null) {
				callback(null, null);
				return;
			}

			callback(null, res.result);
		});
		
	}
	
	public void GetLatestMatches(System.Action<ResponseError, List<string>> callback)
	{
        ClientManager.Instance.Client.At("/match/latest-matches").Get<OZResponseWrapper<List<string>>>((err, res) => {

			if (err != null)
			{
				callback(err, null);

				return;
			}

			// Only a missing response is treated as empty; a null result inside it is passed
			// through to the callback.
			if (res == null) {
				callback(null, null);
				return;
			}

			callback(null, res.result);
		});
	}

	//Shortcut for testing, passing null will use the previous matchId of the latest match played
	public void RunSim(string matchId = null)
	{
		if (matchId == null)
		{
			// Null picks the last match found in this session; it is not cleared by CleanUp.
			matchId = _previousMatchId;
		}

		// The replay stops at 10000 ticks or as soon as the match is over, whichever comes first.
		int maxTicks = 10000;
		
		var options = new ReplayOptions();
		options.MatchId = matchId;

		GetMatchReplay(options, false, (err, res) => {

			if (err != null)
			{
				return;
			}

			var gameProvider = new AISystemClientGameDataProvider();
			var aiSystem = new AISystem(gameProvider, false, false, matchId, false);
			var gameData = JsonConvert.DeserializeObject<Dictionary<string, object> >(res.GameData);
			// The commands arrive as a JSON array; each is rebuilt as its concrete type from its type_name.
			var comms = new List<BaseAISystemCommand>();
			foreach (var command in (Newtonsoft.Json.Linq.JArray)gameData["SerializedCommands"])
			{
				comms.Add(AISystem.GetDeserializedCommand(command.ToString()));
			}
			
			// The recorded client slot becomes the local priority before the commands are loaded
			// and ticked.
			aiSystem.LocalPriority = System.Convert.ToInt32( gameData["ClientSlot"] );
			aiSystem.LoadSerializedCommands(comms);

			for (int i = 0; i < maxTicks; i++)
			{
				
				aiSystem.Tick();
				
				if (aiSystem.MatchOver)
				{
					break;
				}
			}
			
		});
	}

	public void GetMatchCommands(System.Action<ResponseError, GetMatchCommandsResponse> callback)
	{
		var body = new Dictionary<string, object>();
        body["match_id"] = _matchID;
        

        ClientManager.Instance.Client.At("/match/get-match-commands").Body(body).Post<OZResponseWrapper<GetMatchCommandsResponse>>((err, res)=> {

			// An empty response is reported through the error path with whatever error was
			// present, which may be null.
			if (err != null || res == null)
			{
				callback(err, null);

				return;
			}

			callback(null, res.result);
		});

	}




	public void SendRevengeMessage(RevengeMessage revengeMessage, System.Action<ResponseError, BaseResponseWrapper> callback = null)
	{
		// A message without a match id is dropped and the callback is never called.
		if (System.String.IsNullOrEmpty(revengeMessage.matchId))
		{
			return;
		}

        ClientManager.Instance.Client.At("/match/revenge").ForceSocket().Body(revengeMessage).Post<BaseResponseWrapper>((err, res) => {
			if (callback != null)
			{
				callback(err, res);
			}
		});
	}


	public void SubscribeToRevengeMessages(System.Action<RevengeMessage> OnMessage)
	{
		ClientManager.Instance.Client.On<RevengeMessage>(REVENGE_MESSAGE, (err, res) => {
			// Pushes with an error, no payload or an empty message text are not passed on.
			if (err != null || res == null || System.String.IsNullOrEmpty(res.message))
			{
				return;
			}

			OnMessage(res);
		});
	}


	public void UnsubscribeToRevengeMessages()
	{
		ClientManager.Instance.Client.Off(REVENGE_MESSAGE);
	}


	public void DirectBattleRequest(int selectedDeck, System.Action<ResponseError, DirectMatchRequestResponse> matchCreatedCallback, System.Action<ResponseError, HailMatchFoundResponse> matchFoundCallback, System.Action<ResponseError> matchRequestErrorCallback)
	{
		// The 500-second wait started here is replaced once the server answers the request.
		SetUpMatchBeforeRequest(matchFoundCallback);
		
		var body = new Dictionary<string, object>();
		body.Add("selected_deck", selectedDeck);
		body.Add("lat", ClientManager.Instance.Client.GetAverageLatency() );
		body.Add("sim_version", BuildInfo.SimVersion);
		
		ClientManager.Instance.Client.At("/match/direct/request").Body(body).Post<OZResponseWrapper<DirectMatchRequestResponse>>((err, res) => {
			
			
			if (err != null)
			{
				// On a request error only the error callback runs; no 30-second wait is started.
				matchRequestErrorCallback(err);
				return;
			}
			
			

			//Once the server sends the Direct Match Id, start listening to Match Found event
			ClientManager.Instance.HailPVPService.WaitForMatch(30,() => {
				//Time expired waiting for the friend to accept
				ClientErrorManager.ShowErrorMessage("ID_DIRECT_MATCH_WAIT_TIME_EXPIRED");
				// A timeout reaches the caller through the match found callback as an empty
				// ResponseError with no match.
				ResponseError responseError = new ResponseError();
				matchFoundCallback(responseError, null);
			},(responseError, matchResponse)=>{
				//Friend Accepted
				
				if (responseError != null) {
					matchFoundCallback(responseError, null);
					return;
				}

				matchFoundCallback(null, matchResponse);
				
				// Set only after the caller has been told of a successful match.
				_isRevenge = true;
			});

			// The caller learns the match was created after the wait has been set up.
			matchCreatedCallback(err, res.result);
		});
	}
	
	
	public void AcceptDirectBattleRequest(int selectedDeck, string matchCode, System.Action<ResponseError, HailMatchFoundResponse> matchFoundCallback, System.Action<ResponseError> matchAcceptErrorCallback)
	{
		SetUpMatchBeforeRequest(matchFoundCallback);

		var body = new Dictionary<string, object>();
		body.Add("match_code", matchCode);
		body.Add("selected_deck", selectedDeck);
		body.Add("lat", ClientManager.Instance.Client.GetAverageLatency() );
		body.Add("sim_version", BuildInfo.SimVersion);

		
		//Once the server sends the Direct Match Id, start listening to Match Found event
		ClientManager.Instance.HailPVPService.WaitForMatch(30,() => {
			//Time expired waiting for the opponent response
			ClientErrorManager.ShowErrorMessage("ID_DIRECT_MATCH_WAIT_TIME_EXPIRED");
			ResponseError responseError = new ResponseError();
			// Unlike DirectBattleRequest, a timeout here is reported through the error callback,
			// not the match found callback.
			matchAcceptErrorCallback(responseError);
		},(responseError, matchResponse)=>{

			matchFoundCallback(responseError, matchResponse);
			
			if (responseError == null)
			{
				_isRevenge = true;
			}
		});
        
        ClientManager.Instance.Client.At("/match/direct/accept").Body(body).Post<BaseResponseWrapper>((err, res) => {
			
			if (err != null)
			{
				// A failed accept stops the listeners and the 30-second wait before the error is
				// reported.
				StopListening();
				matchAcceptErrorCallback(err);
				return;
			}
		});
	}

}
