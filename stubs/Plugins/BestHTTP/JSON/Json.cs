// Plug-in replacement for BestHTTP: JSON text to plain values (Dictionary<string, object>, List<object>, string, long, double, bool, null), as socket.io event arguments arrive.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BestHTTP.JSON
{
    internal static class Json
    {
        public static object Decode(string json)
        {
            if (string.IsNullOrEmpty(json)) return null;
            JsonSerializerSettings settings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };
            // Malformed text throws from Newtonsoft here, where BestHTTP's Decode returns null.
            return ToPlain(JsonConvert.DeserializeObject<JToken>(json, settings));
        }

        internal static object ToPlain(JToken token)
        {
            if (token == null) return null;
            switch (token.Type)
            {
                case JTokenType.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JProperty p in ((JObject)token).Properties()) dict[p.Name] = ToPlain(p.Value);
                    return dict;
                case JTokenType.Array:
                    List<object> list = new List<object>();
                    foreach (JToken item in (JArray)token) list.Add(ToPlain(item));
                    return list;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                // Whole numbers come back as long (a BigInteger one as double), where BestHTTP's
                // parser gives every number as a double.
                case JTokenType.Integer:
                    object v = ((JValue)token).Value;
                    return v is System.Numerics.BigInteger ? (object)(double)(System.Numerics.BigInteger)v : System.Convert.ToInt64(v);
                case JTokenType.Float:
                    return System.Convert.ToDouble(((JValue)token).Value);
                case JTokenType.String:
                    return (string)token;
                default:
                    return ((JValue)token).Value;
            }
        }
    }
}
