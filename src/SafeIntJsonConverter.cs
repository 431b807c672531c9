#define NEWTONSOFT

#if       NEWTONSOFT


using UnityEngine;

using Newtonsoft.Json;

using BELNEZA.Keystone;

public class SafeIntJsonConverter : JsonConverter{
    public SafeIntJsonConverter(){

    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer){
        writer.WriteValue(((SafeInt)value).GetValue());
    }

    public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer){
        if(reader.Value == null){
            return null;
        }else{
            int intValue = int.Parse(reader.Value.ToString());
            return new SafeInt( intValue );
        }
    }

    public override bool CanConvert(System.Type objectType){
        return objectType.Equals(typeof(SafeInt));
    }
}

#endif
