// Plug-in stand-in for the Helpshift support SDK: keeps the user id it is given and shows no support screens.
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
        }
    }
}
