using System.Data;
using Newtonsoft.Json;

namespace Serialization
{
    /// <summary>
    /// Shortcuts over Newtonsoft.Json with its default settings, so requests and replies share one format.
    /// </summary>
    internal static class JsonHelper
    {
        public static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static string SerializeDataTable(DataTable table)
        {
            return JsonConvert.SerializeObject(table);
        }
    }
}
