/*
 * Wraps the event service for the rest of the client. It caches the event list from ListEvents,
 * which GetCurrentEvent searches for the event available now. Match and leaderboard calls are
 * forwarded to the service, and each passes back either an error with a null result or the result
 * with a null error.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BELNEZA.Client;
using BELNEZA.Client.Service;

public class EventManager : MonoBehaviour
{
    //Singleton
    private static EventManager _instance;
    /// <summary>
    /// Assigned in Awake, so the last awakened instance is the one returned.
    /// </summary>
    public static EventManager Instance { get { return _instance; } }

    public void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// Null until ListEvents succeeds; GetCurrentEvent reads it directly.
    /// </summary>
    private List<EventInfo> _events;
    public List<EventInfo> Events { get { return _events; } }

    public void ListEvents(Action<List<EventInfo>> callback)
    {
        // On error the callback gets null, and _events keeps its previous value.
        ClientManager.Instance.EventService.ListEvents((err, events) => {
            if (err != null)
            {
                callback(null);
                return;
            }

            _events = events;
            callback(events);
        });
    }

    /// <summary>
    /// Returns the first event, in list order, that reports itself available for the current UTC
    /// time and the user's timezone, or null if none does.
    /// </summary>
    public EventInfo GetCurrentEvent()
    {
        double time = ClientManager.Instance.GetUTCTime();
        int clientTimezone = ClientManager.Instance.User.TimeZone;

        for (int i = 0; i < _events.Count; i++)
        {
            if (_events[i].isAvailable(time, clientTimezone))
            {
                return _events[i];
            }
        }
        return null;
    }

    /// <summary>
    /// On error the callback gets (err, null); otherwise it gets (null, response).
    /// </summary>
    public void RequestMatch(string characterId, Action<ResponseError, MatchStartResponse> callback)
    {
        ClientManager.Instance.EventService.RequestMatch(characterId, (err, res) =>
        {
            if(err != null)
            {
                callback(err, null);
                return;
            }
            callback(null, res);
        });
    }

    public void CompleteMatch(string characterId, int battleResult, Action<ResponseError, MatchCompleteResponse> callback)
    {
        ClientManager.Instance.EventService.CompleteMatch(characterId, battleResult, (err, res) =>
        {
            if (err != null)
            {
                callback(err, null);
                return;
            }
            callback(null, res);
        });
    }

    public void GetLeaderboard(Action<ResponseError, LeaderboardWrapper> callback)
    {
        ClientManager.Instance.EventService.GetLeaderboard((err, res) =>
        {
            if (err != null)
            {
                callback(err, null);
                return;
            }
            callback(null, res);
        });
    }
}
