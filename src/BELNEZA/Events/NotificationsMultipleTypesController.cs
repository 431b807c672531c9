/*
 * Sums badge counts over several notification types. MAIL and NEWS count only entries stored as
 * boolean true, while every other type counts all of its entries. An empty NotificationTypeList
 * falls back to the single inherited NotificationType.
 */
using System.Collections.Generic;

namespace BELNEZA.Events
{
    public class NotificationsMultipleTypesController : NotificationsListenerController
    {
        public NotificationType[] NotificationTypeList;

        protected override int GetNotificationCount( object config)
        {
            int totalCount = 0;
            // Example: [MAIL, another type] with mail {a: true, b: false} and 3 entries under the
            // other type gives 1 + 3 = 4. A type listed twice is counted twice.
            if (NotificationTypeList.Length > 0)
            {
                for(int i = 0; i < NotificationTypeList.Length; i++)
                {
                    if (NotificationTypeList[i] == NotificationType.MAIL)
                    {
                        totalCount += GetCountForMail();;
                    }
                    else if (NotificationTypeList[i] == NotificationType.NEWS)
                    {
                        totalCount += GetCountForNews();
                    }
                    else
                    {
                        totalCount += NotificationsManager.Instance.GetNotificationsCountForType(NotificationTypeList[i]);
                    }
                }
            }
            else
            {
                // The fallback counts all entries regardless of their values, even when
                // NotificationType is MAIL or NEWS.
                totalCount = NotificationsManager.Instance.GetNotificationsCountForType(NotificationType);
            }
            return totalCount;
        }
        
        private int GetCountForMail()
        {
            return GetActiveNotificationsCountForBoolValue(NotificationType.MAIL);
        }

        private int GetCountForNews()
        {
            return GetActiveNotificationsCountForBoolValue(NotificationType.NEWS);
        }

        /// <summary>
        /// Uses the same true-only rule as the mail and news controllers. It returns 0 when the
        /// manager has no dictionary for the type.
        /// </summary>
        private int GetActiveNotificationsCountForBoolValue(NotificationType notifType)
        {
            Dictionary<string, object> notifications = NotificationsManager.Instance.GetNotificationsForType(notifType);
            if( null != notifications)
            {
                int totalCount = 0;
                string[] mailIds = new string[ notifications.Keys.Count];
                notifications.Keys.CopyTo( mailIds, 0);
                foreach( string mailId in mailIds)
                {
                    if( notifications[ mailId] is bool && ((bool)notifications[mailId] == true))
                        totalCount++;
                }
                return totalCount;
            }
            return 0;
        }
    }
}
