/*
 * Counts news entries stored as boolean true. The count is static, so other code can read it
 * without a controller instance.
 */
using System.Collections.Generic;

namespace BELNEZA.Events
{
    public class NotificationsNewsController : NotificationsListenerController
    {
        protected override int GetNotificationCount( object config)
        {
            return GetActiveNotificationCount();
        }

        /// <summary>
        /// Returns 0 when no NEWS dictionary exists. Entries set to false, null or any non-bool
        /// object are not counted.
        /// </summary>
        public static int GetActiveNotificationCount()
        {
            Dictionary<string, object> notifications = NotificationsManager.Instance.GetNotificationsForType( NotificationType.NEWS);
            if( null != notifications)
            {
                int totalCount = 0;
                string[] newsIds = new string[ notifications.Keys.Count];
                notifications.Keys.CopyTo( newsIds, 0);
                foreach( string newsId in newsIds)
                {
                    if( notifications[ newsId] is bool && ((bool)notifications[newsId] == true))
                        totalCount++;
                }
                return totalCount;
            }
            return 0;
        }
    }
}
