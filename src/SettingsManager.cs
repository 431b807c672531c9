/*
 * Keeps the current user's settings and the list of completed FTE ids, both fetched from and sent
 * to the client's user settings service. GetSettings and BatchUpdateFTE route their responses
 * through SettingsCallback. On success it replaces the cached settings and rebuilds the id list
 * from the FTE field before calling the caller's callback.
 */
using System;
using System.Collections.Generic;
using BELNEZA.Client;
using BELNEZA.Client.Model;

public class SettingsManager : ClientListener
{
    private static SettingsManager _instance;
    private UserSettings _settings = new UserSettings();
    private List<string> _completedFteIds = new List<string>();

    public static SettingsManager Instance
    {
        get { return _instance; }
    }

    public UserSettings Settings
    {
        get
        {
            return _settings;
        }
    }

    public override void Awake()
    {
        _instance = this;
        base.Awake();
    }

    /// <summary>
    /// On error the cache is left as it was and the caller gets null settings. If the FTE field is
    /// null, the earlier id list is kept.
    /// </summary>
    public void SettingsCallback(ResponseError err, UserSettings settings, Action<ResponseError, UserSettings> callback)
    {
        if (err != null)
        {
            if (callback != null)
                callback(err, null);
            return;
        }
        _settings = settings;

        if(_settings.FTE != null)
        {
            // The list is cleared and refilled in place, so a reference handed out earlier by
            // GetCompletedFteIds sees the new contents.
            _completedFteIds.Clear();
            for (int i = 0; i < _settings.FTE.Count; i++)
            {
                _completedFteIds.Add(_settings.FTE[i]);
            }
        }

        if (callback != null)
            callback(null, _settings);
    }

    public void AddIdToCompletedFTEs(string id)
    {
        // There is no duplicate check. The whole list is then uploaded, and although the reply is
        // ignored here, SettingsCallback still refreshes the cache on success.
        _completedFteIds.Add(id);
        BatchUpdateFTE((err, settings) =>
        {
            return;
        });
    }

    public void BatchUpdateFTE(Action<ResponseError, UserSettings> callback)
    {
        ClientManager.Instance.UserSettingsService.BatchUpdateFTE(_completedFteIds, (err, settings) =>
        {
            SettingsCallback(err, settings, callback);
        });
    }

    public List<string> GetCompletedFteIds()
    {
        // Returns the live list, not a copy, so changes made by a caller are sent on the next
        // batch update.
        return _completedFteIds;
    }

    public void SaveOptions()
    {
        ClientManager.Instance.UserSettingsService.SaveOptions(_settings);
    }

    public void GetSettings(Action<ResponseError, UserSettings> callback)
    {
        ClientManager.Instance.UserSettingsService.GetSettings((err, settings) =>
        {
            SettingsCallback(err, settings, callback);
        });
    }

    public void CompleteRateMyApp()
    {
        ClientManager.Instance.UserSettingsService.CompleteRateMyApp(_settings);
    }
}
