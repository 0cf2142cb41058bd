/*
 * A thin static facade over Newtonsoft's JsonConvert with default settings. Every method passes
 * its argument unchanged and returns JsonConvert's result, so exceptions and output format are
 * JsonConvert's.
 */
using Newtonsoft.Json;

namespace SYNEVAN.FenraDex
{
    public static class JsonUtil
    {
        public static T DeserializeObject<T>(string jsonStr)
        {
            return JsonConvert.DeserializeObject<T>(jsonStr);
        }

        /// <summary>
        /// With no target type, JSON objects and arrays come back as Newtonsoft JObject and JArray
        /// instances.
        /// </summary>
        public static object DeserializeObject(string jsonStr)
        {
            return JsonConvert.DeserializeObject(jsonStr);
        }

        public static string SerializeObject(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static string SerializeObject(System.Data.DataSet dataSet)
        {
            return JsonConvert.SerializeObject(dataSet);
        }

        public static string SerializeObject(System.Data.DataTable dataTable)
        {
            return JsonConvert.SerializeObject(dataTable);
        }

        public static string SerializeObject(System.Collections.Generic.Dictionary<string, object> item)
        {
            return JsonConvert.SerializeObject((object)item);
        }

        public static string SerializeObject(System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, object>> list)
        {
            return JsonConvert.SerializeObject((object)list);
        }
    }
}
