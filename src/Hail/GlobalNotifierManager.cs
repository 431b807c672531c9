/*
 * Queues notifications and shows them one at a time through a single GlobalNotifierController, and
 * only while the game is in the mode each notification asks for. The static calls reach the one
 * instance stored in Awake, and they are dropped if no instance exists yet. Adding an entry and
 * the ON_GAME_MODE_READY event both run CheckNotifications. It starts at most one play. Each
 * play's completion callback removes that entry and checks again, so entries for the current mode
 * play back to back in list order while the others wait.
 */
using BELNEZA.Events;
using System;
using UnityEngine;
using Hail;
using System.Collections.Generic;
using Hail.UI;

namespace Hail
{
/// <summary>
/// ModeToShow defaults to the menu mode, so a notification that leaves it unset waits until that
/// mode is reported ready.
/// </summary>
public class NotificationInfo
{
    public string Icon;
    public string Text;
    public GameModeManager.GameModeType ModeToShow = GameModeManager.GameModeType.HailMenuMode;
}

public class GlobalNotifierManager : MonoBehaviour
{
    #region variables
    private static GlobalNotifierManager _instance;
    private GlobalNotifierController _notifierController;

    private List<NotificationInfo> _notificationsList = new List<NotificationInfo>();

    /// <summary>
    /// Holds the enum's zero value until the first ON_GAME_MODE_READY event arrives.
    /// </summary>
    private GameModeManager.GameModeType _currentModeType;

    /// <summary>
    /// Set from the start of a play until its completion callback runs; while set,
    /// CheckNotifications returns at once.
    /// </summary>
    private bool _isPlaying;
    #endregion  // variables

    #region static methods
    public static void AddNotification(NotificationInfo notification)
    {
        if(_instance == null)
        {
            return;
        }

        _instance.AddNotificationInternal(notification);
    }

    public static void CleanUp()
    {
        if (_instance == null)
        {
            return;
        }

        _instance.CleanUpInternal();
    }
    #endregion  // static methods

    #region unity methods
    private void Awake()
    {
        _instance = this;
    }

    private void OnEnable()
    {
        GameEventsManager.Instance.RegisterListener("ON_GAME_MODE_READY", OnGameModeReady);
    }

	private void OnDisable()
    {
        GameEventsManager.Instance.UnregisterListener("ON_GAME_MODE_READY", OnGameModeReady);
    }
	#endregion	//unity methods
	
	#region methods
    private void AddNotificationInternal(NotificationInfo notification)
    {
        _notificationsList.Add(notification);
        CheckNotifications();
    }

    private void OnGameModeReady(object modeObject)
    {
        // The event payload is cast directly, so anything other than a boxed GameModeType throws
        // here.
        _currentModeType = (GameModeManager.GameModeType)modeObject;
        CheckNotifications();
    }

    /// <summary>
    /// The first waiting notification for the current mode is passed to the single notifier, one at a
    /// time; on completion it is removed from the list and the list is checked again.
    /// </summary>
    private void CheckNotifications()
    {
        if(_isPlaying)
        {
            return;
        }

        for(int i = 0; i < _notificationsList.Count; i++)
        {
            if(_notificationsList[i].ModeToShow == _currentModeType)
            {
                // The callback removes the entry by reference, not by index, so entries added
                // during the play do not change which one is removed.
                NotificationInfo closure = _notificationsList[i];
                _isPlaying = true;
                PlayNotification(_notificationsList[i], () =>
                {
                    _isPlaying = false;
                    _notificationsList.Remove(closure);
                    CheckNotifications();
                });
                break;
            }
        }
    }
    
    private void PlayNotification(NotificationInfo notification, Action onComplete)
    {
        if (_notifierController == null)
        {
            // The controller is loaded and added to the dialogue layer only on the first play,
            // then reused for every later notification.
            _notifierController = UIPrefabsManager.Load<GlobalNotifierController>(Constants.GlobalPath + "Global_NotifierTop");
            WindowsManager.AddToCanvas(_notifierController.gameObject, UILayer.DIALOGUE);
        }

        _notifierController.PlayNotification(notification, onComplete);
    }

    private void CleanUpInternal()
    {
        if(_notifierController != null)
        {
            WindowsManager.RemoveFromCanvas(_notifierController.gameObject);
        }

        // Clearing the flag lets the next add or mode event start a new play; queued entries stay
        // in the list.
        _isPlaying = false;
    }

	#endregion 	//methods
}
}
