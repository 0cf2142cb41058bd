/*
 * Thin static pass-throughs to Newtonsoft.Json's JsonConvert, using its default settings.
 */
using System.Web;

namespace ezbrowser
{
    public class JsonUtil
    {
        public static T DeserializeObject<T>(string jsonStr)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(jsonStr);
        }

        public static object DeserializeObject(string jsonStr)
        {
            // Without a target type the result is a JToken such as a JObject or JArray, or a plain
            // value for scalar JSON.
            return Newtonsoft.Json.JsonConvert.DeserializeObject(jsonStr);
        }

        public static string SerializeObject(object obj)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(obj);
        }
    }
}
