/*
 * Runs the client side of a player-versus-player match over the shared ClientManager client. It
 * requests a match, listens for the server's matchFound push, and falls back to an HTTP async
 * request when the socket request errors or a configured timeout passes. Once a match is accepted,
 * InitMatch stores its id and seed, resets per-match flags and subscribes the in-match handlers;
 * SendMatchComplete later unsubscribes and reports the result. Handlers drop any message whose
 * match_id differs from the stored one. Actions that arrive before the ready flag is set are
 * queued, then replayed when the start-game message comes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static OZ.GameplayUtility;
using BELNEZA.Client.Gamedata;
using BELNEZA.Keystone.UI;
using UnityEngine;

namespace BELNEZA.Client.Service
{
	public class PVPService
	{
		/// <summary>
		/// Null until a match is accepted. OnMatchFound rejects every response once it is set, and
		/// the match-request timeout runs its callback only while it is still null.
		/// </summary>
		private string _matchID;

		/// <summary>
		/// Receives the accepted MatchFoundResponse. SendMatchRequest and SendTrainingMatchRequest
		/// set it, and so does WaitForMatch when it is given a callback.
		/// </summary>
		private Action<MatchFoundResponse, ResponseError> _cb;

		/// <summary>
		/// Set by FlagDesync when a matching desync message arrives, and cleared by InitMatch; the
		/// emote and opponent-left handlers skip their work while it is set.
		/// </summary>
		private bool _desync;

		/// <summary>
		/// While false, OnAction queues incoming actions; OnStartGame sets it and drains the queue.
		/// </summary>
		private bool _isReady;

		private bool _forfeit;

		private bool _async;

		private bool _isTrainerMatch;

		/// <summary>
		/// Records whether the server throbber is showing, so TogglePoorOpponentConnection acts
		/// only when the state changes.
		/// </summary>
		private bool _waitingForConnection;

		/// <summary>
		/// Turn wait lengths in seconds. The OPP_ pair below belong to the opponent and are each
		/// longer than the player's value: 10 against 11, and 0.1 against 1.
		/// </summary>
		private static float LONG_TIMEOUT = 10f;

		private static float SHORT_TIMEOUT = 0.1f;

		private static float OPP_LONG_TIMEOUT = 11f;

		private static float OPP_SHORT_TIMEOUT = 1f;

		private Coroutine _turnTimerRoutine;

		/// <summary>
		/// EasyTimer handle for the match-request timeout; disposing it in StopWaitingForMatch
		/// cancels the pending fallback.
		/// </summary>
		private IDisposable _matchRequestTimer;

		/// <summary>
		/// Turn count of the last action sent, reset to -1 by InitMatch.
		/// </summary>
		private int _lastTurn = -1;

		/// <summary>
		/// Built once and reused as coroutine yields; GetWaitForPlayer chooses among these four.
		/// </summary>
		private WaitForSeconds _longWait = new WaitForSeconds(LONG_TIMEOUT);

		private WaitForSeconds _shortWait = new WaitForSeconds(SHORT_TIMEOUT);

		private WaitForSeconds _oppLongWait = new WaitForSeconds(OPP_LONG_TIMEOUT);

		private WaitForSeconds _oppShortWait = new WaitForSeconds(OPP_SHORT_TIMEOUT);

		private DateTime _timerStartTime;

		private bool _timerActive;

		private float _currentWaitTime;

		private bool _minimized;

		private WaitForSeconds _pvpReadyWait = new WaitForSeconds(2f);

		private WaitForSeconds _pvpOppEnterWait = new WaitForSeconds(2f);

		private WaitForSeconds _pvpOppLeftWait = new WaitForSeconds(2f);

		private bool _waitingForConnectionVerify;

		private bool _opponentDisconnected;

		private bool _waitingOnReady;

		private int _turnTimedOut = -1;

		/// <summary>
		/// Actions received before ready, replayed by OnStartGame in the order they arrived.
		/// </summary>
		private Queue<PVPAction> _queuedActions = new Queue<PVPAction>();

		/// <summary>
		/// Socket event names. InitMatch and WaitForMatch pass these same strings to On, and
		/// SendMatchComplete and StopWaitingForMatch pass them to Off.
		/// </summary>
		private static string MATCH_FOUND_MESSAGE = "matchFound";

		private static string PVP_ACTION_MESSAGE = "pvpAction";

		private static string START_GAME = "startGame";

		private static string DESYNC_MESSAGE = "desync";

		private static string RESYNC_MESSAGE = "resync";

		private static string TARGET_CHANGED = "retarget";

		private static string OPP_QUIT_MESSAGE = "oppQuit";

		private static string OPP_DISCONNECTED_MESSAGE = "oppDisconnected";

		private static string OPP_RECONNECTED_MESSAGE = "oppReconnected";

		private static string MATCH_COMPLETE = "matchComplete";

		private static string EMOTE_MESSAGE = "emote";

		private static string CHECK_CONNECTION_MESSAGE = "checkConnection";

		private static string CONNECTION_VERIFIED_MESSAGE = "connectionVerified";

		public static bool ShowDesyncWarning = false;

		public const string ACTION_STUNNED = "stunned";

		public const string ACTION_TIMEDOUT = "timedout";

		public const string ACTION_ACT = "act";

		public bool IsReady
		{
			get
			{
				return _isReady;
			}
		}

		public string MatchID
		{
			get
			{
				return _matchID;
			}
		}

		public bool IsTrainerMatch
		{
			get
			{
				return _isTrainerMatch;
			}
		}

		public bool IsAsync
		{
			get
			{
				return _async;
			}
		}

		public PlayerInfo OpponentInfo { get; private set; }

		public PlayerInfo PCInfo { get; private set; }

		/// <summary>
		/// Starts matchmaking over the socket. It resets the ready, trainer and match-id state,
		/// then arms WaitForMatch with the configured async timeout so the request is resent over
		/// HTTP if no match id arrives in time. The socket POST also falls back to the async
		/// request on error, and passes an immediate async result straight to OnMatchFound.
		/// Otherwise the match arrives only through the matchFound push that WaitForMatch
		/// subscribed.
		/// </summary>
		public void SendMatchRequest(Action<MatchFoundResponse, ResponseError> callback, List<string> team)
		{
			_cb = callback;
			_isReady = false;
			_isTrainerMatch = false;
			// The id must be cleared before WaitForMatch runs, because both the timeout callback
			// and OnMatchFound test it for null.
			_matchID = null;
			WaitForMatch(GamedataManager.Instance.Gamedata.Constants.GetPVPMatchSendAsyncTimeoutSeconds(), delegate
			{
				SendAsyncMatchRequest(team);
			});
			ClientManager.Instance.Client.At("/match/request").ForceSocket().Background()
				.Body(team)
				.Post<OZResponseWrapper<MatchFoundResponse>>(delegate(ResponseError error, OZResponseWrapper<MatchFoundResponse> response)
				{
					// The error fallback and the timeout can both fire; a second response is then
					// dropped by OnMatchFound because _matchID is already set.
					if (error != null)
					{
						SendAsyncMatchRequest(team);
					}
					else if (response != null && response.result != null && response.result.IsAsync)
					{
						OnMatchFound(null, response.result);
					}
				});
		}

		/// <summary>
		/// Sets ready before posting over HTTP; OnMatchFound then recomputes it from the response's
		/// async and trainer flags.
		/// </summary>
		private void SendAsyncMatchRequest(List<string> team)
		{
			_isReady = true;
			ClientManager.Instance.Client.At("/match/request/async").ForceHTTP().Body(team)
				.Post<OZResponseWrapper<MatchFoundResponse>>(delegate(ResponseError error, OZResponseWrapper<MatchFoundResponse> response)
				{
					if (error == null)
					{
						OnMatchFound(null, response.result);
					}
				});
		}

		/// <summary>
		/// Requests a training match. Like the async path it sets ready up front and sends a
		/// successful result to OnMatchFound, but no timeout is armed here.
		/// </summary>
		public void SendTrainingMatchRequest(Action<MatchFoundResponse, ResponseError> callback, List<string> team)
		{
			_cb = callback;
			_matchID = null;
			_isReady = true;
			ClientManager.Instance.Client.At("/match/request/train").Body(team).Post<OZResponseWrapper<MatchFoundResponse>>(delegate(ResponseError error, OZResponseWrapper<MatchFoundResponse> response)
			{
				if (error == null)
				{
					OnMatchFound(null, response.result);
				}
			});
		}

		/// <summary>
		/// Passes null to the callback at once when Setup.ReconnectMatch is off. Otherwise it asks
		/// the server for a match to rejoin. On an error or an empty result the callback gets null;
		/// on success, OnReconnect restores the match state before the callback receives the
		/// message.
		/// </summary>
		public void SendMatchReconnect(Action<MatchReconnectMessage> callback)
		{
			if (!Setup.ReconnectMatch)
			{
				if (callback != null)
				{
					callback(null);
				}
				return;
			}
			Dictionary<string, string> body = new Dictionary<string, string> { 
			{
				"match_id",
				string.Empty
			} };
			ClientManager.Instance.Client.At("/match/reconnect").Body(body).Get<OZResponseWrapper<MatchReconnectMessage>>(delegate(ResponseError error, OZResponseWrapper<MatchReconnectMessage> response)
			{
				if (error != null || response.result == null)
				{
					if (callback != null)
					{
						callback(null);
					}
					return;
				}
				OnReconnect(null, response.result);
				if (callback != null)
				{
					callback(response.result);
				}
			});
		}

		/// <summary>
		/// Stops the match-found wait and its timer first, so no fallback fires after the cancel.
		/// It then posts the current match id, which is null if no match was found yet; the
		/// callback ignores the response.
		/// </summary>
		public void SendMatchRequestCancel(Action callback)
		{
			StopWaitingForMatch();
			Dictionary<string, string> body = new Dictionary<string, string> { { "match_id", _matchID } };
			ClientManager.Instance.Client.At("/match/cancel").Body(body).Post<BaseResponseWrapper>(delegate
			{
				callback();
			});
		}

		/// <summary>
		/// Posts the forfeit, and once that returns, reports the match complete with result 0 and
		/// the given stars, handing the caller's callback through.
		/// </summary>
		public void SendMatchForfeit(int stars, Action<ResponseError, PVPMatchCompleteResponse> callback)
		{
			Dictionary<string, string> body = new Dictionary<string, string> { { "match_id", _matchID } };
			ClientManager.Instance.Client.At("/match/forfeit").Body(body).Post<BaseResponseWrapper>(delegate
			{
				SendMatchComplete(0, stars, callback);
			});
		}

		/// <summary>
		/// Unsubscribes the listed match messages, then posts the result with opp_stars fixed at 0.
		/// The callback gets the error alone on failure, (null, null) when no response came back,
		/// and the result otherwise.
		/// </summary>
		public void SendMatchComplete(int result, int stars, Action<ResponseError, PVPMatchCompleteResponse> callback)
		{
			ClientManager.Instance.Client.Off(MATCH_FOUND_MESSAGE);
			ClientManager.Instance.Client.Off(MATCH_COMPLETE);
			ClientManager.Instance.Client.Off(EMOTE_MESSAGE);
			ClientManager.Instance.Client.Off(OPP_QUIT_MESSAGE);
			ClientManager.Instance.Client.Off(RESYNC_MESSAGE);
			ClientManager.Instance.Client.Off(START_GAME);
			ClientManager.Instance.Client.Off(TARGET_CHANGED);
			ClientManager.Instance.Client.Off(OPP_DISCONNECTED_MESSAGE);
			ClientManager.Instance.Client.Off(OPP_RECONNECTED_MESSAGE);
			ClientManager.Instance.Client.Off(CHECK_CONNECTION_MESSAGE);
			ClientManager.Instance.Client.Off(CONNECTION_VERIFIED_MESSAGE);
			ClientManager.Instance.Client.Off(DESYNC_MESSAGE);
			Dictionary<string, object> body = new Dictionary<string, object>();
			body["match_id"] = _matchID;
			body["result"] = result;
			body["stars"] = stars;
			body["opp_stars"] = 0;
			ClientManager.Instance.Client.At("/match/complete").Body(body).Post<OZResponseWrapper<PVPMatchCompleteResponse>>(delegate(ResponseError error, OZResponseWrapper<PVPMatchCompleteResponse> response)
			{
				if (error != null)
				{
					if (callback != null)
					{
						callback(error, null);
					}
				}
				else if (response == null)
				{
					if (callback != null)
					{
						callback(null, null);
					}
				}
				else if (callback != null)
				{
					callback(null, response.result);
				}
			});
		}

		public void SendAction(string actionID, int sourcePos, int targetPos)
		{
		}

		/// <summary>
		/// Does nothing when ClientManager has no instance. Otherwise it stamps the action with the
		/// current match id and records its turn count and the long timeout as the current wait,
		/// then posts it and ignores the response.
		/// </summary>
		public void SendAction(PVPAction m)
		{
			if (!(ClientManager.Instance == null))
			{
				m.match_id = _matchID;
				_lastTurn = m.TurnCount;
				_currentWaitTime = LONG_TIMEOUT;
				ClientManager.Instance.Client.At("/match/act").Body(m).Post<BaseResponseWrapper>(delegate
				{
				});
			}
		}

		public void SendEmote(string emoteId)
		{
			// Emotes, like target changes, are sent only for live matches, not async ones.
			if (!_async)
			{
				PlayerEmoteMessage playerEmoteMessage = new PlayerEmoteMessage();
				playerEmoteMessage.match_id = _matchID;
				playerEmoteMessage.id = emoteId;
				ClientManager.Instance.Client.At("/match/emote").Body(playerEmoteMessage).Post<BaseResponseWrapper>(delegate
				{
				});
			}
		}

		/// <summary>
		/// WaitingForReadyRoutine resends this every two seconds until the match is ready.
		/// </summary>
		public void SendMatchReady()
		{
			Dictionary<string, object> body = new Dictionary<string, object>();
			body["match_id"] = _matchID;
			ClientManager.Instance.Client.At("/match/ready").Body(body).Post<BaseResponseWrapper>(delegate
			{
			});
		}

		public void SendOpponentLoadTimeout()
		{
		}

		public void SendTargetChange(int target)
		{
			if (!_async)
			{
				TargetMessage targetMessage = new TargetMessage();
				targetMessage.match_id = _matchID;
				targetMessage.target = target;
				ClientManager.Instance.Client.At("/match/target").Body(targetMessage).Post<BaseResponseWrapper>(delegate
				{
				});
			}
		}

		/// <summary>
		/// Marks a verification as pending and shows the poor-connection throbber;
		/// OnConnectionVerified clears the pending flag when a matching connectionVerified message
		/// arrives.
		/// </summary>
		private void SendCheckConnection()
		{
			_waitingForConnectionVerify = true;
			Dictionary<string, object> body = new Dictionary<string, object>();
			body["match_id"] = _matchID;
			TogglePoorOpponentConnection(true);
			ClientManager.Instance.Client.At("/match/checkConnection").Body(body).Post<BaseResponseWrapper>(delegate
			{
			});
		}

		/// <summary>
		/// Sent by OnCheckConnection as the reply to a checkConnection message for this match.
		/// </summary>
		private void SendConnectionVerified()
		{
			Dictionary<string, object> body = new Dictionary<string, object>();
			body["match_id"] = _matchID;
			ClientManager.Instance.Client.At("/match/connectionVerified").Body(body).Post<BaseResponseWrapper>(delegate
			{
			});
		}

		/// <summary>
		/// Stops the timer and drops the matchFound subscription first, even when the response is
		/// then rejected. It rejects errors, responses missing opponent or player data, and any
		/// response once a match id is set, so only the first valid match is taken. Ready is set at
		/// once for async or trainer matches; live matches wait for the start-game message. It then
		/// stores the player info, initialises the match and passes the response to the stored
		/// callback.
		/// </summary>
		private void OnMatchFound(ResponseError err, MatchFoundResponse response)
		{
			StopWaitingForMatch();
			if (err != null || response == null || response.opponent == null || response.pc == null || _matchID != null)
			{
				return;
			}
			_isReady = response.IsAsync || response.isTrainer;
			OpponentInfo = response.opponent;
			PCInfo = response.pc;
			InitMatch(response.match_id, response.seed, response.IsAsync, response.isTrainer, response.opponent);
			if (_cb != null)
			{
				_cb(response, err);
			}
		}

		/// <summary>
		/// Any action push, even one for another match, hides the poor-connection throbber and
		/// clears the disconnected flag. Actions for the current match are queued while not ready.
		/// </summary>
		private void OnAction(ResponseError err, PVPAction response)
		{
			TogglePoorOpponentConnection(false);
			_opponentDisconnected = false;
			if (response == null || string.IsNullOrEmpty(response.match_id) || response.match_id != _matchID)
			{
				return;
			}
			if (!_isReady)
			{
				_queuedActions.Enqueue(response);
			}
		}

		private void OnStartGame(ResponseError err, StartGameMessage m)
		{
			if (m != null && !string.IsNullOrEmpty(m.match_id) && !(m.match_id != _matchID))
			{
				// The server's seed replaces the one set by InitMatch before queued actions
				// replay.
				RandomUtility.SetSeed(m.seed);
				_isReady = true;
				// Every queued action is replayed in order. Because ready is now true,
				// OnAction does not queue it again.
				while (_queuedActions.Count > 0)
				{
					PVPAction response = _queuedActions.Dequeue();
					OnAction(null, response);
				}
			}
		}

		private void OnPlayerEmote(ResponseError err, PlayerEmoteMessage m)
		{
			if (m != null && !string.IsNullOrEmpty(m.match_id) && !(m.match_id != _matchID) && !_desync)
			{
			}
		}

		private void OnOppLeft(ResponseError err, OppLeftMessage m)
		{
			if (m != null && !string.IsNullOrEmpty(m.match_id) && !(m.match_id != _matchID) && !_desync)
			{
			}
		}

		private void OnResync(ResponseError err, ResyncMessage m)
		{
			if (m != null && !string.IsNullOrEmpty(m.match_id) && !(m.match_id != _matchID))
			{
			}
		}

		private void OnDesync(ResponseError err, DesyncMessage m)
		{
			if (m != null && !string.IsNullOrEmpty(m.match_id) && !(m.match_id != _matchID))
			{
				FlagDesync();
			}
		}

		/// <summary>
		/// Rebuilds match state from a reconnect message. Each player whose nickname differs from
		/// the signed-in user's becomes OpponentInfo, and the rest become PCInfo; with players "A"
		/// (self) and "B", B is the opponent. InitMatch then runs it as a live, non-trainer match.
		/// </summary>
		private void OnReconnect(ResponseError err, MatchReconnectMessage response)
		{
			if (response == null || string.IsNullOrEmpty(response.MatchId))
			{
				return;
			}
			if (err != null)
			{
				return;
			}
			for (int i = 0; i < response.Players.Count; i++)
			{
				if (response.Players[i].Nickname != ClientManager.Instance.User.Nickname)
				{
					OpponentInfo = response.Players[i];
				}
				else
				{
					PCInfo = response.Players[i];
				}
			}
			InitMatch(response.MatchId, response.Seed, false, false, OpponentInfo);
		}

		/// <summary>
		/// Clears ready, so later actions queue until the next start-game message, then starts the
		/// reconnect-wait coroutine.
		/// </summary>
		private void OnOppReconnect(ResponseError err, OppReconnectMessage response)
		{
			if (response != null && !string.IsNullOrEmpty(response.match_id) && !(response.match_id != _matchID))
			{
				_opponentDisconnected = false;
				_isReady = false;
				OpponentReconnectWait();
			}
		}

		/// <summary>
		/// Marks the opponent as disconnected and hides the poor-connection throbber.
		/// </summary>
		private void OnOppDisconnect(ResponseError err, OppDisconnectMessage response)
		{
			if (response != null && !string.IsNullOrEmpty(response.match_id) && !(response.match_id != _matchID))
			{
				if (!_opponentDisconnected)
				{
					_opponentDisconnected = true;
				}
				TogglePoorOpponentConnection(false);
			}
		}

		private void OnCheckConnection(ResponseError err, CheckConnectionMessage response)
		{
			if (response != null && !string.IsNullOrEmpty(response.match_id) && !(response.match_id != _matchID))
			{
				SendConnectionVerified();
			}
		}

		private void OnConnectionVerified(ResponseError err, ConnectionVerifiedMessage response)
		{
			if (response != null && !string.IsNullOrEmpty(response.match_id) && !(response.match_id != _matchID))
			{
				_waitingForConnectionVerify = false;
			}
		}

		private void OnTimeoutDelayFinished(float remainder = 0f)
		{
		}

		/// <summary>
		/// Subscribes OnMatchFound to the matchFound push and arms a one-shot timer of
		/// timeoutSeconds converted to milliseconds, so 30 becomes 30000. The timer's callback is
		/// queued onto the main thread, and timeoutCallback runs there only if no match id was set
		/// meanwhile. Passing matchFoundCallback also replaces the stored callback and clears the
		/// match id.
		/// </summary>
		public void WaitForMatch(int timeoutSeconds, Action timeoutCallback, Action<MatchFoundResponse, ResponseError> matchFoundCallback = null)
		{
			_isReady = false;
			_isTrainerMatch = false;
			if (matchFoundCallback != null)
			{
				_cb = matchFoundCallback;
				_matchID = null;
			}
			ClientManager.Instance.Client.On<MatchFoundResponse>(MATCH_FOUND_MESSAGE, OnMatchFound);
			_matchRequestTimer = EasyTimer.SetTimeout(delegate
			{
				MainThreadManager.Instance.QueueEvent(delegate
				{
					if (_matchID == null)
					{
						timeoutCallback();
					}
				});
			}, timeoutSeconds * 1000);
		}

		/// <summary>
		/// Can be called more than once: the timer is disposed only when present, and the
		/// subscription is removed each time.
		/// </summary>
		public void StopWaitingForMatch()
		{
			if (_matchRequestTimer != null)
			{
				_matchRequestTimer.Dispose();
				_matchRequestTimer = null;
			}
			ClientManager.Instance.Client.Off(MATCH_FOUND_MESSAGE);
		}

		/// <summary>
		/// Acts only while a turn timer is active and the app was minimised.
		/// </summary>
		public void OnMaximize()
		{
			if (!_timerActive || !_minimized)
			{
				return;
			}
			_minimized = false;
		}

		/// <summary>
		/// Acts only while a turn timer is active; it records the minimised state and drops the
		/// coroutine handle.
		/// </summary>
		public void OnMinimize()
		{
			if (_timerActive && !_minimized)
			{
				_minimized = true;
				_turnTimerRoutine = null;
			}
		}

		/// <summary>
		/// PVPService is not a MonoBehaviour, so its coroutines run through
		/// GameplayUtilProxyMonobehaviiour.
		/// </summary>
		public Coroutine OpponentReconnectWait()
		{
			return GameplayUtilProxyMonobehaviiour.StartCoroutine(OpponentReconnectWaitRoutine());
		}

		public IEnumerator OpponentReconnectWaitRoutine()
		{
			yield return true;
		}

		/// <summary>
		/// Shows the named throbber for two seconds, then hides it; OpponentLeftWaitRoutine does
		/// the same with its own throbber.
		/// </summary>
		public IEnumerator OpponentEnteredWaitRoutine()
		{
			WindowsManager.ShowThrobber("pvp_opp_entered_throbber");
			yield return _pvpOppEnterWait;
			WindowsManager.HideThrobber("pvp_opp_entered_throbber");
		}

		public IEnumerator OpponentLeftWaitRoutine()
		{
			WindowsManager.ShowThrobber("pvp_opp_left_throbber");
			yield return _pvpOppLeftWait;
			WindowsManager.HideThrobber("pvp_opp_left_throbber");
		}

		/// <summary>
		/// Only one run at a time, guarded by _waitingOnReady; a second call while one runs does
		/// nothing and never invokes its callback. For a live, non-trainer match it resends ready
		/// every two seconds until ready, a forfeit, or the guard is cleared. After 20 resends,
		/// about 40 seconds, it forces ready. Every other exit hides the throbber and invokes the
		/// callback.
		/// </summary>
		public IEnumerator WaitingForReadyRoutine(Action callback = null)
		{
			if (!_waitingOnReady)
			{
				_waitingOnReady = true;
				WindowsManager.ShowThrobber("pvp_waiting_throbber");
				int failsafe = 0;
				while (!ClientManager.Instance.PVPService.IsReady && !_forfeit && _waitingOnReady && failsafe < 20 && !_async && !_isTrainerMatch)
				{
					yield return _pvpReadyWait;
					if (_forfeit || !_waitingOnReady)
					{
						break;
					}
					ClientManager.Instance.PVPService.SendMatchReady();
					failsafe++;
				}
				if (failsafe >= 20)
				{
					_isReady = true;
				}
				WindowsManager.HideThrobber("pvp_waiting_throbber");
				_waitingOnReady = false;
				if (callback != null)
				{
					callback();
				}
			}
		}

		/// <summary>
		/// The flag changes even for async matches, but the throbber is shown or hidden only for
		/// live ones.
		/// </summary>
		private void TogglePoorOpponentConnection(bool enabled)
		{
			if (enabled != _waitingForConnection)
			{
				_waitingForConnection = enabled;
				if (!_async)
				{
					if (enabled)
					{
						WindowsManager.ShowThrobber("server_throbber");
					}
					else
					{
						WindowsManager.HideThrobber("server_throbber");
					}
				}
			}
		}

		/// <summary>
		/// Stores the id, seeds the random generator, resets the per-match flags and, for trainer
		/// matches, replaces the opponent's nickname with its localised text. It then swaps the
		/// matchFound subscription for the in-match handlers.
		/// </summary>
		private void InitMatch(string matchId, int seed, bool isAsync, bool isTrainer, PlayerInfo opponent)
		{
			_matchID = matchId;
			RandomUtility.SetSeed(seed);
			_async = isAsync;
			_lastTurn = -1;
			_turnTimedOut = -1;
			_desync = false;
			_forfeit = false;
			_waitingForConnection = false;
			_waitingForConnectionVerify = false;
			_opponentDisconnected = false;
			_waitingOnReady = false;
			_isTrainerMatch = isTrainer;
			if (_isTrainerMatch)
			{
				opponent.Nickname = LocalizationManager.Instance.Localize(opponent.Nickname);
			}
			ClientManager.Instance.Client.Off(MATCH_FOUND_MESSAGE);
			ClientManager.Instance.Client.On<PVPAction>(PVP_ACTION_MESSAGE, OnAction);
			ClientManager.Instance.Client.On<PlayerEmoteMessage>(EMOTE_MESSAGE, OnPlayerEmote);
			ClientManager.Instance.Client.On<OppLeftMessage>(OPP_QUIT_MESSAGE, OnOppLeft);
			ClientManager.Instance.Client.On<ResyncMessage>(RESYNC_MESSAGE, OnResync);
			ClientManager.Instance.Client.On<StartGameMessage>(START_GAME, OnStartGame);
			ClientManager.Instance.Client.On<OppReconnectMessage>(OPP_RECONNECTED_MESSAGE, OnOppReconnect);
			ClientManager.Instance.Client.On<OppDisconnectMessage>(OPP_DISCONNECTED_MESSAGE, OnOppDisconnect);
			ClientManager.Instance.Client.On<CheckConnectionMessage>(CHECK_CONNECTION_MESSAGE, OnCheckConnection);
			ClientManager.Instance.Client.On<ConnectionVerifiedMessage>(CONNECTION_VERIFIED_MESSAGE, OnConnectionVerified);
			ClientManager.Instance.Client.On<DesyncMessage>(DESYNC_MESSAGE, OnDesync);
		}

		/// <summary>
		/// Returns the cached yield for the local player or the opponent; GetWaitForPlayerFloat
		/// returns the same lengths as numbers, so (false, true) gives 11.
		/// </summary>
		private WaitForSeconds GetWaitForPlayer(bool isPlayer, bool longTime)
		{
			if (isPlayer)
			{
				return longTime ? _longWait : _shortWait;
			}
			return longTime ? _oppLongWait : _oppShortWait;
		}

		private float GetWaitForPlayerFloat(bool isPlayer, bool longTime)
		{
			if (isPlayer)
			{
				return longTime ? LONG_TIMEOUT : SHORT_TIMEOUT;
			}
			return longTime ? OPP_LONG_TIMEOUT : OPP_SHORT_TIMEOUT;
		}

		private void FlagDesync()
		{
			_desync = true;
		}
	}
}
