/*
 * Deserializes FieldValue JSON polymorphically. ReadJson loads the whole object and reads its
 * "type" property case-insensitively to choose FieldValueObject, FieldValueList or plain
 * FieldValue. It then has the serializer fill that instance's members. Writing is switched off, so
 * serialization goes through the default path.
 */
using PRIVITIA.Welfare.Common.Contracts.Feature.V1;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WE.Deploy.Parsers;

public class FieldValueApiJsonConverter : JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        return typeof(FieldValue).IsAssignableFrom(objectType);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        var jsonObject = JObject.Load(reader);
        if (jsonObject == null)
        {
            throw new ArgumentNullException(nameof(reader));
        }

        FieldValue res;
        // Any type text other than object or list, such as "text", falls back to a plain
        // FieldValue.
        switch (jsonObject["type"].ToString().ToLower())
        {
            case "object":
                res = new FieldValueObject();
                break;
            case "list":
                res = new FieldValueList();
                break;
            default:
                res = new FieldValue();
                break;
        }

        serializer.Populate(jsonObject.CreateReader(), res);

        return res;
    }

    public override bool CanWrite => false;

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        throw new NotSupportedException();
    }
}
