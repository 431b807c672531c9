// Plug-in stand-in for the Helpshift support SDK: keeps the user id it is given; its FAQ screen is a log line with the user and the metadata the game hands over.
using System.Collections.Generic;

namespace Helpshift
{
    public class HelpshiftSdk
    {
        static HelpshiftSdk s_instance;

        public static HelpshiftSdk getInstance()
        {
            return s_instance ?? (s_instance = new HelpshiftSdk());
        }

        string m_userIdentifier;

        public void install()
        {
        }

        public void setUserIdentifier(string identifier)
        {
            m_userIdentifier = identifier;
        }

        public void showFAQs(Dictionary<string, object> configMap)
        {
            object meta;
            configMap.TryGetValue("hs-custom-metadata", out meta);
            Dictionary<string, object> m = meta as Dictionary<string, object>;
            UnityEngine.Debug.Log("[Helpshift] FAQ shown for user " + m_userIdentifier + (m == null ? "" : " (" + string.Join(", ", System.Linq.Enumerable.Select(m, kv => kv.Key + "=" + kv.Value)) + ")"));
        }
    }
}
