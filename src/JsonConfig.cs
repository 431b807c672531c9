/*
 * Installs global Json.NET defaults with two read-only converters that coerce mismatched JSON
 * scalars: numbers or numeric text into int targets, and numbers into string targets. Initialize
 * must run before the JsonConvert calls that are meant to use them. Each converter reads the token
 * as a JValue, branches on its value's runtime type and casts through JValue's explicit
 * conversions.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;


class CustomIntConverter : JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        return (objectType == typeof(int));
    }

    public override bool CanWrite { get { return false; } }

    public override object ReadJson(JsonReader reader, Type objectType, 
                                 object existingValue, JsonSerializer serializer)
    {
        // A null token or a JSON null value yields null.
        JValue token = serializer.Deserialize<JValue>(reader);
        if ((token != null) && (token.Value != null))
        {
            // The cast rounds to nearest with halves to even: 3.7 gives 4, 2.5 gives 2.
            if (token.Value.GetType() == typeof(Double))
            {
                JValue val = new JValue(token.Value);
                return (int)val;
            }
            if (token.Value.GetType() == typeof(float))
            {
                JValue val = new JValue(token.Value);
                return (int)val;
            }
            // Json.NET reads integer literals as Int64, so a plain 42 lands here; values beyond
            // the int range throw OverflowException.
            if (token.Value.GetType() == typeof(Int64))
            {
                JValue val = new JValue(token.Value);
                return (int)val;
            }
            // Text such as "42" parses to 42; non-integer text throws FormatException.
            if (token.Value.GetType() == typeof(String))
            {
                JValue val = new JValue(token.Value);
                return (int)val;
            }
            else
            {
                return serializer.Deserialize(reader);
            }
        }
        else
        {
            return null;
        }
    }

    public override void WriteJson(JsonWriter writer, object value, 
                                   JsonSerializer serializer)
    {
    }
}

class CustomStringConverter : JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        return (objectType == typeof(String));
    }

    public override bool CanWrite { get { return false; } }

    public override object ReadJson(JsonReader reader, Type objectType,
                                 object existingValue, JsonSerializer serializer)
    {
        JValue token = serializer.Deserialize<JValue>(reader);
        if ((token != null) && (token.Value != null))
        {
            // Numbers become invariant-culture text: 42 gives "42", 1.5 gives "1.5".
            if (token.Value.GetType() == typeof(Int32))
            {
                JValue val = new JValue(token.Value);
                return (String)val;
            }
            if (token.Value.GetType() == typeof(Int64))
            {
                JValue val = new JValue(token.Value);
                return (String)val;
            }
            if (token.Value.GetType() == typeof(double))
            {
                JValue val = new JValue(token.Value);
                return (String)val;
            }
            else
            {
                // JSON strings and other scalars use the token's explicit string conversion.
                return (String)token;
            }
        }
        else
        {
            return null;
        }
    }

    public override void WriteJson(JsonWriter writer, object value,
                                   JsonSerializer serializer)
    {
    }
}


public static class JsonConfig
{
    public static void Initialize()
    {
        // The factory builds fresh settings per request; when writing, null members are dropped
        // and reference loops are skipped instead of throwing.
        JsonConvert.DefaultSettings = () => new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            // Date-like strings stay strings, so string fields keep the text as sent.
            DateParseHandling = DateParseHandling.None,
            Converters = new List<JsonConverter>() {new CustomIntConverter(), new CustomStringConverter() }
        };
    }
}
