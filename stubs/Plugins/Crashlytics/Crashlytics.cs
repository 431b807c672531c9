// Plug-in stand-in for Fabric Crashlytics: keeps and logs the key/values it is given; reports nothing.
using System.Collections.Generic;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        static readonly Dictionary<string, string> s_values = new Dictionary<string, string>();

        public static void SetKeyValue(string key, string value)
        {
            s_values[key] = value;
            UnityEngine.Debug.Log("[Crashlytics] " + key + " = " + value);
        }
    }
}
