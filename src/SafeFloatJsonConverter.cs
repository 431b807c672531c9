#define NEWTONSOFT

#if NEWTONSOFT


using UnityEngine;

using Newtonsoft.Json;

using BELNEZA.Keystone;

public class SafeFloatJsonConverter : JsonConverter{
    public SafeFloatJsonConverter(){

    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer){
        writer.WriteValue(((SafeFloat)value).GetValue());
    }

    public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer){
        if(reader.Value == null){
            return null;
        }else{
            float floatValue = float.Parse(reader.Value.ToString());
            return new SafeFloat( floatValue );
        }
    }

    public override bool CanConvert(System.Type objectType){
        return objectType.Equals(typeof(SafeFloat));
    }
}

#endif
