// Replacement for the SimpleJson library that ships with the pomelo client: JsonObject is a
// string-keyed dictionary whose ToString() is JSON text; parsing hands the work on to
// Newtonsoft.Json. Nested objects read back as JsonObject, arrays as JsonArray.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SimpleJson
{
    public class JsonObject : Dictionary<string, object>
    {
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class JsonArray : List<object>
    {
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public static class SimpleJson
    {
        public static object DeserializeObject(string json)
        {
            using (JsonTextReader reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                return Convert(JToken.ReadFrom(reader));
            }
        }

        static object Convert(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    JsonObject obj = new JsonObject();
                    foreach (JProperty p in ((JObject)token).Properties())
                    {
                        obj[p.Name] = Convert(p.Value);
                    }
                    return obj;
                case JTokenType.Array:
                    JsonArray array = new JsonArray();
                    foreach (JToken item in (JArray)token)
                    {
                        array.Add(Convert(item));
                    }
                    return array;
                case JTokenType.Integer:
                    return token.Value<long>();
                case JTokenType.Float:
                    return token.Value<double>();
                case JTokenType.Boolean:
                    return token.Value<bool>();
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return token.Value<string>();
            }
        }
    }
}
