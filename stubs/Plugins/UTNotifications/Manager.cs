// Plug-in stand-in for UTNotifications: registration hands the game this device's push id at once; local notifications scheduled on it are kept and logged (none is ever shown).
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

        /// <summary>Raised by Initialize with the push service's id for this device.</summary>
        public event OnSendRegistrationIdHandler OnSendRegistrationId;

        public bool Initialize(bool willHandleReceivedNotifications, int startId, bool incrementalId)
        {
            if (OnSendRegistrationId != null) OnSendRegistrationId("FCM", "push-" + SystemInfo.deviceUniqueIdentifier.Substring(0, 16));
            return true;
        }

        public void ScheduleNotification(int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData, string notificationProfile)
        {
            m_scheduled[id] = title + ": " + text;
            Debug.Log("[UTNotifications] local notification " + id + " in " + triggerInSeconds + " s: " + m_scheduled[id]);
        }

        public void CancelAllNotifications()
        {
            m_scheduled.Clear();
        }
    }
}
