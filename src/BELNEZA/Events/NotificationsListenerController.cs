/*
 * Shows or hides badge objects and sets a count label for one notification type. It refreshes on
 * Start, on every enable, and on each NOTIFICATIONS_UPDATED broadcast. Subclasses change only how
 * the count is computed, by overriding GetNotificationCount.
 */
using UnityEngine;
using TMPro;

namespace BELNEZA.Events
{
    public class NotificationsListenerController : MonoBehaviour 
    {
        public TextMeshProUGUI      NotificationCount;
        public GameObject[]         NotificationObjects;
        public NotificationType     NotificationType;

        private void Start()
        {
            UpdateNotification( null);
            // Registered once in Start and removed only in OnDestroy, so a disabled badge still
            // refreshes on broadcasts.
            GameEventsManager.Instance.RegisterListener( GameEventsConstants.NOTIFICATIONS_UPDATED, UpdateNotification);
        }

        // simple mechanism to update on enable, since it needs to occur after the manager's requests of NotificationsManager.Instance.GetNotificationsCountForType( nt)
        private void OnEnable()
        {
            UpdateNotification( null);
        }

        /// <summary>
        /// Ignores config and counts every stored entry of the type, whatever its value.
        /// </summary>
        protected virtual int GetNotificationCount( object config)
        {
            return NotificationsManager.Instance.GetNotificationsCountForType( NotificationType);
        }

        private void UpdateNotification( object config)
        {
            // get the notification count
            int count = GetNotificationCount( config);

            // update objects
            for( int i=0; i<NotificationObjects.Length; ++i)
            {
                // Every array element must be assigned, because a null entry throws here.
                NotificationObjects[ i].SetActive( count > 0);
            }

            // update count text if it exists
            if( null != NotificationCount)
            {
                NotificationCount.text = count.ToString();
            }
        }

        private void OnDestroy()
        {
            GameEventsManager.Instance.UnregisterListener( GameEventsConstants.NOTIFICATIONS_UPDATED, UpdateNotification);
        }
    }
}
