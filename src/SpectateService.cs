/*
 * Lets a client watch another player's match. SpectateMatch registers socket handlers, then asks
 * the server to spectate by nickname and stores the returned match id. That id is what LeaveMatch,
 * GetMatchCommands and OnReconnect later send. Incoming match actions go to ActorManager when
 * AISystem exists and are queued in MissedActions otherwise. Match messages are handed to
 * HailPVPService.
 */
#pragma warning disable 1591
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BELNEZA.Simulation;
using BELNEZA.Client;
using BELNEZA.Client.Model;

public class SpectateService
{
    /// <summary>
    /// Queues actions that arrive while AISystem.Instance is null. It is emptied whenever listening
    /// stops, on every ListenToSpectateMessages call, and by CleanUp.
    /// </summary>
    public List<HailMatchAction> MissedActions = new List<HailMatchAction>();

    private const string MATCH_ACTION_MESSAGE = "/spectate/match-action";
    /// <summary>
    /// Set only by a successful SpectateMatch reply that has a Match. CleanUp sets it to an empty
    /// string, and LeaveMatch does not clear it.
    /// </summary>
    private string _matchId;

    public void SpectateMatch(string targetNickname, Action<ResponseError, SpectateMatchResponse> callback)
    {
        // Handlers are registered before the request goes out, so match messages that arrive
        // before the reply are already routed.
        ListenToSpectateMessages();
        var request = new Dictionary<string, object> ();
        request ["nickname"] = targetNickname;
        ClientManager.Instance.Client
            .At("/match/spectate")
            .ForceSocket()
            .Body(request)
            .Get<OZResponseWrapper<SpectateMatchResponse>>(
                delegate (ResponseError err, OZResponseWrapper<SpectateMatchResponse> res)
                {
                    // A null response counts as failure even when err is null, and then the
                    // callback gets (null, null).
                    if (err != null || res == null)
                    {
                        callback(err, null);
                        return;
                    }
                    // Without a Match in the result, the previous _matchId and spectator list are
                    // kept, yet the callback still reports success.
                    if (res.result != null && res.result.Match != null)
                    {
                        _matchId = res.result.Match.match_id;
                        ClientManager.Instance.HailPVPService.Spectators = res.result.Spectators;
                    }
                    callback(null, res.result);
                });
    }

    public void LeaveMatch()
    {
        // Stops the handlers and clears MissedActions before the leave request. The callback is
        // empty, so a failed leave goes unnoticed.
        StopListeningToSpectateMessages ();
        var req = new Dictionary<string, object> { { "match_id", _matchId } };
        ClientManager.Instance.Client
            .At("/match/leave-spectate")
            .ForceSocket()
            .Body(req)
            .Post<BaseResponseWrapper>(delegate (ResponseError err, BaseResponseWrapper res) { });
    }

    public void GetMatchCommands(Action<ResponseError, GetMatchCommandsResponse> callback)
    {
        // Sends the stored match id, which is null or empty if no spectate succeeded since
        // construction or CleanUp.
        var req = new Dictionary<string, object> { { "match_id", _matchId } };
        ClientManager.Instance.Client
            .At("/match/get-match-commands")
            .Body(req)
            .Post<OZResponseWrapper<GetMatchCommandsResponse>>(delegate (ResponseError err, OZResponseWrapper<GetMatchCommandsResponse> res)
            {
                if (err != null || res == null)
                {
                    callback(err, null);
                    return;
                }
                callback(null, res.result);
            });
    }

    public void ListenToSpectateMessages()
    {
        // Removes the handlers on both routes before adding them again. This also empties
        // MissedActions, so a re-listen drops any queued actions.
        StopListeningToSpectateMessages();
        ClientManager.Instance.Client.On<HailMatchAction>(MATCH_ACTION_MESSAGE, OnMatchAction);
        ClientManager.Instance.Client.On<MatchMessage>("/match/message", OnMatchMessage);
    }

    public void StopListeningToSpectateMessages()
    {
        ClientManager.Instance.Client.Off(MATCH_ACTION_MESSAGE);
        ClientManager.Instance.Client.Off("/match/message");
        MissedActions.Clear();
    }

    public void CleanUp()
    {
        MissedActions.Clear();
        _matchId = string.Empty;
    }

    /// <summary>
    /// Ignores actions that come with an error or are null.
    /// </summary>
    public void OnMatchAction(ResponseError error, HailMatchAction action)
    {
        if (error != null || action == null)
        {
            return;
        }

        // Queues the action while AISystem is absent; otherwise ActorManager applies it at once,
        // in arrival order.
        if (AISystem.Instance == null)
        {
            MissedActions.Add(action);
        }
        else
        {
            ActorManager.Instance.ProcessPvpAction(action);
        }
    }

    /// <summary>
    /// Runs only when a match id is stored. It rejoins through HailPVPService with true as its
    /// second argument, then registers the handlers again, which clears MissedActions.
    /// </summary>
    public void OnReconnect()
    {
        if (!String.IsNullOrEmpty(_matchId))
        {
            ClientManager.Instance.HailPVPService.RejoinMatch(_matchId, true);
            ListenToSpectateMessages();
        }
    }

	/// <summary>
	/// Spectated match messages take the same path as the player's own, through
	/// HailPVPService.OnMatchMessage with the error unchanged.
	/// </summary>
	private void OnMatchMessage (ResponseError error, MatchMessage message)
	{
		ClientManager.Instance.HailPVPService.OnMatchMessage (error, message);
	}
}
