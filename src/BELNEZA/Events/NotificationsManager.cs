using System.Collections.Generic;
using Newtonsoft.Json;
using BELNEZA.Client;
using UnityEngine;

namespace BELNEZA.Events
{
    /// <summary>
    /// This class manages Notifications in various parts of the game. It keeps the current notifications
    /// by type and name, and saves them per user in PlayerPrefs. Most of them are just
    /// 'bool true', but the mechanism also allows for objects, in case there interesting detail one can store
    /// and display with the notification.
    /// </summary>
    public class NotificationsManager 
    {
        #region Singleton Object
        private static NotificationsManager _instance = null;
        public static NotificationsManager Instance
        {
            get
            {
                if( _instance == null)
                {
                    _instance = new NotificationsManager();
                }
                return _instance;
            }
        }
        #endregion

        // NOTE: unique for every person
        const string NOTIFICATION_PREFIX = "NOTIFICATION_TYPE_";

        /// <summary>
        /// Maps each type to id-to-data entries. Each type's dictionary is saved as JSON under a
        /// per-user PlayerPrefs key.
        /// </summary>
        private Dictionary<NotificationType, Dictionary<string, object>> _notifications = new Dictionary<NotificationType, Dictionary<string, object>>();

        // User id whose keys were read into _notifications.
        private string _loadedUser = string.Empty;
        
        /// <summary>
        /// Loads every type except NONE. The key depends on the user present at first access, so an
        /// instance created before login reads the keys with an empty user id.
        /// </summary>
        public NotificationsManager()
        {
            _notifications.Clear();
            _loadedUser = CurrentUserId();
            foreach (NotificationType notifType in System.Enum.GetValues(typeof(NotificationType)))
            {
                if (notifType == NotificationType.NONE)
                {
                    // Skip None
                    continue;
                }

                string savedData = PlayerPrefs.GetString(NotificationKey(notifType));
                Dictionary<string, object> notifications = null;

                if (!string.IsNullOrEmpty(savedData))
                {
                    // Values come back as JSON tokens, so true stays a bool but objects become
                    // JObjects rather than their original types.
                    notifications = JsonConvert.DeserializeObject<Dictionary<string, object>>(savedData);
                }
                else
                {
                    notifications = new Dictionary<string, object>();
                }

                if (!_notifications.ContainsKey(notifType))
                {
                    _notifications.Add(notifType, notifications);
                }
                else
                {
                    _notifications[notifType] = notifications;
                }
            }
        }
        
        /// <summary>
        /// Unknown types, including NONE, are ignored. Each accepted change rewrites the whole type
        /// to PlayerPrefs and broadcasts NOTIFICATIONS_UPDATED.
        /// </summary>
        public void StoreNewNotification( NotificationType type, string id, object data = null)
        {
            ReloadIfUserChanged();
            if( _notifications.ContainsKey( type))
            {
                if( !_notifications[ type].ContainsKey( id))
                {
                    // A null id throws from Dictionary.Add.
                    _notifications[ type].Add( id, data);
                }
                else
                {
                    // If we already know about it, but the value and data we are given
                    // are null, just return. Otherwise, update the value. We have to 
                    // do this even if the value hasn't changed, because some code relies
                    // on the fact that an update is sent out even if the value doesn't change. 
                    // Since we don't know which server calls, we just make sure we always update.
                    if (( _notifications[ type][id] == null) && (data == null))
                    {
                        return;
                    }

                    _notifications[ type][id] = data;
                }
                
                // The key is computed now, so it uses the user logged in at the time of this call.
                PlayerPrefs.SetString( NotificationKey( type), JsonConvert.SerializeObject(_notifications[type]));
                PlayerPrefs.Save();
                
                GameEventsManager.Instance.BroadcastMessage( GameEventsConstants.NOTIFICATIONS_UPDATED);
            }
        }
        
        public void RemoveNotification( NotificationType type, string id)
        {
            ReloadIfUserChanged();
            if( _notifications.ContainsKey( type) && _notifications[ type].ContainsKey( id))
            {
                _notifications[ type].Remove( id);
                PlayerPrefs.SetString( NotificationKey( type), JsonConvert.SerializeObject(_notifications[type]));
                PlayerPrefs.Save();
                
                GameEventsManager.Instance.BroadcastMessage( GameEventsConstants.NOTIFICATIONS_UPDATED);
            }
        }
        
        public void RemoveAllNotifications( NotificationType type)
        {
            ReloadIfUserChanged();
            if( _notifications.ContainsKey( type))
            {
                _notifications[ type].Clear();
                PlayerPrefs.SetString( NotificationKey( type), JsonConvert.SerializeObject(_notifications[type]));
                PlayerPrefs.Save();
                
                GameEventsManager.Instance.BroadcastMessage( GameEventsConstants.NOTIFICATIONS_UPDATED);
            }
        }
        
        public int GetNotificationsCountForType( NotificationType type)
        {
            if( _notifications.ContainsKey( type))
            {
                // Counts entries of any value, including false or null.
                return _notifications[ type].Count;
            }
            return 0;
        }
        
        /// <summary>
        /// Returns 1 if the id is present, otherwise 0.
        /// </summary>
        public int GetNotificationsCountForID( NotificationType type, string id)
        {
            if( _notifications.ContainsKey( type))
            {
                if( _notifications[ type].ContainsKey( id))
                    return 1;
            }
            return 0;
        }
       
        public Dictionary<string, object> GetNotificationsForType( NotificationType type)
        {
            if( _notifications.ContainsKey( type))
            {
                // Returns the live dictionary. Callers that change it bypass saving and
                // broadcasting.
                return _notifications[ type];
            }
            return null;
        }
        
        public object GetNotificationForID( NotificationType type, string id)
        {
            if( _notifications.ContainsKey( type))
            {
                if( _notifications[ type].ContainsKey( id))
                    return _notifications[ type][ id];
            }
            return null;
        }
        
        private static string CurrentUserId()
        {
            if (null != ClientManager.Instance.User)
            {
                return ClientManager.Instance.User.Id;
            }
            return string.Empty;
        }

        private void ReloadIfUserChanged()
        {
            if (_loadedUser != CurrentUserId())
            {
                NotificationsManager reloaded = new NotificationsManager();
                _notifications = reloaded._notifications;
                _loadedUser = reloaded._loadedUser;
            }
        }

        private string NotificationKey( NotificationType type)
        {
            string username = string.Empty;
            if (null != ClientManager.Instance.User)
            {
                username = ClientManager.Instance.User.Id;    
            }
            // The prefix already ends in an underscore, so the key holds a double underscore, e.g.
            // "NOTIFICATION_TYPE___Id_MAIL" for user "Id" and type MAIL.
            return NOTIFICATION_PREFIX + "_" + username + "_" + type.ToString();
        }
    }
}
