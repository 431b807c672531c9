// Plug-in stand-in for UTNotifications: keeps the local notifications scheduled on it (none is ever shown) and registers for no push.
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
    public class Manager : MonoBehaviour
    {
        public delegate void OnSendRegistrationIdHandler(string providerName, string registrationId);

        static Manager s_instance;
        readonly Dictionary<int, string> m_scheduled = new Dictionary<int, string>();

        /// <summary>Created on first use, kept across scenes.</summary>
        public static Manager Instance
        {
            get
            {
                if (s_instance == null)
                {
                    GameObject go = new GameObject("UTNotificationsManager");
                    DontDestroyOnLoad(go);
                    s_instance = go.AddComponent<Manager>();
                }
                return s_instance;
            }
        }

        /// <summary>Never raised: there is no push service to hand out an id.</summary>
        public event OnSendRegistrationIdHandler OnSendRegistrationId;

        public bool Initialize(bool willHandleReceivedNotifications, int startId, bool incrementalId)
        {
            return true;
        }

        public void ScheduleNotification(int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData, string notificationProfile)
        {
            m_scheduled[id] = title + ": " + text;
        }

        public void CancelAllNotifications()
        {
            m_scheduled.Clear();
        }
    }
}
