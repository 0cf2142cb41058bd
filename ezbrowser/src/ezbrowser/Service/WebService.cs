/*
 * Keeps one shared, case-insensitive key/value store for the web service settings. Setters merge
 * new keys into it and readers get a copy or a single entry. Every access locks the same
 * dictionary, so calls from different threads don't interleave.
 */
using System;
using System.Collections.Generic;

namespace ezbrowser.Service
{
    /// <summary>
    /// 网页通过 ezbrowser_init 设置的Web服务参数：
    /// "url" 为网站地址，其余参数在调用文件服务时作为请求头发送(如 BIMUserID、BIMToken、BIMOrguid)
    /// </summary>
    public static class WebService
    {
        /// <summary>
        /// Keys ignore case, so "URL" and "url" are the same entry and the later value replaces the
        /// earlier one.
        /// </summary>
        private static readonly Dictionary<string, string> s_Actions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// 设置Web服务参数，同名参数以新值为准
        /// </summary>
        public static void SetWebServiceAction(Dictionary<string, string> actions)
        {
            lock (s_Actions)
            {
                foreach (KeyValuePair<string, string> kv in actions)
                {
                    s_Actions[kv.Key] = kv.Value;
                }
            }
        }

        /// <summary>
        /// 当前的Web服务参数(副本)
        /// </summary>
        public static Dictionary<string, string> GetWebServiceActions()
        {
            lock (s_Actions)
            {
                // A new dictionary is returned so callers can read or change it outside the lock
                // without touching the shared store.
                return new Dictionary<string, string>(s_Actions, StringComparer.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// 网站地址，未设置时为 null
        /// </summary>
        public static string GetWebSiteAddress()
        {
            lock (s_Actions)
            {
                string url;
                return s_Actions.TryGetValue("url", out url) ? url : null;
            }
        }
    }
}
