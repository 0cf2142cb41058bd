/*
 * Fetches configuration dictionaries from the plugin web service. Each method posts an empty
 * parameter set to the service URL and, on success, reads one named field whose value is a JSON
 * object string and deserializes it. A failed call, a missing result or a missing field yields
 * null, which callers such as MonitorService's configuration cache must handle.
 */
using System.Collections.Generic;

namespace SYNEVAN.FenraDex
{
    public class PluginService
    {
        /// <summary>
        /// Recomputed on each access from the current base URL and service title.
        /// </summary>
        internal static string PluginServiceUrl { get { return WebService.Url + DataService.ServiceTitle; } }
        public static Dictionary<string, object> GetSignCertConfig()
        {
            bool result = false;
            object rv = null;
            string content = null;
            Dictionary<string, object> rvData = null, serviceconfig = null, parms = null;

            parms = new Dictionary<string, object>();
            WebService.Call(PluginServiceUrl, "GetSignCertConfig", parms, null, out result, out content, out rv, out rvData);
            if (result && rvData != null)
            {
                if (rvData.ContainsKey("ResultCertContent"))
                {
                    // The field holds JSON text, so ToString returns that text for deserialization
                    // into a name-to-value map.
                    serviceconfig = JsonUtil.DeserializeObject<Dictionary<string, object>>(rvData["ResultCertContent"].ToString());
                }
            }
            return serviceconfig;
        }
        public static Dictionary<string, object> GetBIMServiceConfig()
        {
            bool result = false;
            object rv = null;
            string content = null;
            Dictionary<string, object> DataResult = null, serviceconfig = null;

            var data = new Dictionary<string, object>();
            WebService.Call(PluginServiceUrl, "GetBIMServiceConfig", data, null, out result, out content, out rv, out DataResult);
            if (result && DataResult != null)
            {
                if (DataResult.ContainsKey("DataResult"))
                {
                    serviceconfig = JsonUtil.DeserializeObject<Dictionary<string, object>>(DataResult["DataResult"].ToString());
                }
            }
            return serviceconfig;
        }
    }
}
