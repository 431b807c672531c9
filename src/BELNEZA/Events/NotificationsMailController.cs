/*
 * Counts mail entries whose stored value is boolean true, using NotificationType.MAIL rather than
 * the inspector's NotificationType.
 */
using System.Collections.Generic;

namespace BELNEZA.Events
{
    public class NotificationsMailController : NotificationsListenerController
    {
        protected override int GetNotificationCount( object config)
        {
            Dictionary<string, object> notifications = NotificationsManager.Instance.GetNotificationsForType( NotificationType.MAIL);
            if( null != notifications)
            {
                int totalCount = 0;
                // Keys are copied to an array before the loop. Example: {a: true, b: false, c:
                // null} gives 1.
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
