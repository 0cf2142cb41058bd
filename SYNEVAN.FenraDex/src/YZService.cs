/*
 * Posts form values to a web handler on a primary server and falls back to a secondary server when
 * the first request throws. Good answers are cached in BIMSetting so later lookups survive a
 * failed or unusable reply. Server addresses come from configuration keys with built-in fallbacks,
 * and a trailing slash is ensured before the handler path is appended. GetUserOrguids and
 * GetOrgInfo use CheckIsExpectedResult to decide between storing the reply and reading the cached
 * one. GetNetTypes(orguid) pairs the organisation's four values with four configured address lists
 * in a table.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System.Text;
using System.Collections.Specialized;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex;
using System.Data;

namespace SYNEVAN.FenraDex
{
    /// <summary>
    /// 用于调用中台通信的类
    /// </summary>
    class YZService
    {

        private const string TestOrgUid = "00000000-0000-0000-0000-000000000000";  //test 
        /// <summary>
        /// Built-in addresses, used only when the configuration keys are empty.
        /// </summary>
        private const string ServerWebYZ1 = "http://primary.example/webportal/"; //一体化审图系统web服务地址
        private const string ServerWebYZ2 = "http://secondary.example/webportal/"; //一体化审图系统web服务地址

        /// <summary>
        /// 获取一线web服务地址
        /// </summary>
        /// <returns></returns>
        internal static string GetYZServiceUrl1()
        {

            // The configured value wins; a missing or empty value falls back to the built-in
            // primary address.
            string yzserverUrl = CadApp.GetDLLConfigValue("YZUrl");
            if (string.IsNullOrEmpty(yzserverUrl))
            {
                yzserverUrl = ServerWebYZ1;
            }

            // Callers append a relative handler path, so a value without a trailing slash gets
            // one: 'abc' becomes 'abc/'.
            if (!yzserverUrl.EndsWith("/"))
            {
                yzserverUrl = yzserverUrl + "/";
            }

            return yzserverUrl;
        }

        /// <summary>
        /// 获取二线web服务地址
        /// </summary>
        /// <returns></returns>
        internal static string GetYZServiceUrl2()
        {

            // Fallback chain is YZUrl2, then YZUrl, then the built-in secondary address. If only
            // YZUrl is configured, both lines point at the same server.
            string yzserverUrl = CadApp.GetDLLConfigValue("YZUrl2");
            if (string.IsNullOrEmpty(yzserverUrl))
            {
                yzserverUrl = CadApp.GetDLLConfigValue("YZUrl");
            }

            if (string.IsNullOrEmpty(yzserverUrl))
            {
                yzserverUrl = ServerWebYZ2;
            }

            if (!yzserverUrl.EndsWith("/"))
            {
                yzserverUrl = yzserverUrl + "/";
            }

            return yzserverUrl;

        }

        /// <summary>
        /// 调用中台会慢
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        internal static string CallYZService(NameValueCollection param)
        {

            string result = null;

            NameValueCollection nv = new NameValueCollection();
            // The default serviceType is set first so that a serviceType in param overwrites it.
            // For example, GetUserOrguids sends 'GetUserOrg', not 'GetOrg'.
            nv["serviceType"] = "GetOrg";

            // param[key] returns all values of a key joined by commas, so a multi-valued key
            // reaches the server as one value.
            foreach (string key in param.Keys)
            {
                nv[key] = param[key];
            }

            try
            {

                using (EZWebClient ez = new EZWebClient())
                {

                    // Only an exception switches to the secondary server. A reply containing error
                    // text from the primary is returned as is, for the caller to check.
                    byte[] resultBuff = ez.UploadValues(GetYZServiceUrl1() + "C#/YZServiceHelper.ashx", nv);
                    result = UTF8Encoding.UTF8.GetString(resultBuff);
                }


            }
            catch (Exception ex1)
            {
                // The secondary request has no catch, so its exception propagates to the caller.
                Log.Write(ex1);
                //尝试连接二线服务器
                using (EZWebClient ez = new EZWebClient())
                {

                    byte[] resultBuff = ez.UploadValues(GetYZServiceUrl2() + "C#/YZServiceHelper.ashx", nv);
                    result = UTF8Encoding.UTF8.GetString(resultBuff);


                }

            }

            return result;
        }

        /// <summary>
        /// 检查返回是否正常
        /// </summary>
        /// <param name="result"></param>
        /// <returns></returns>
        public static bool CheckIsExpectedResult(string result)
        {

            // In debug mode every reply is treated as unexpected, which sends callers to their
            // cached values.
            if (Globals.Debug)
                return false;

            if (string.IsNullOrEmpty(result))
            {
                return false;
            }

            // These are case-insensitive substring checks: 'Request Timeout' fails on 'timeout'.
            // Any reply mentioning 'error' anywhere is rejected, even inside normal data.
            if (result.ToLower().Contains("error"))
            {
                return false;
            }

            if (result.ToLower().Contains("could not"))
            {
                return false;
            }

            if (result.ToLower().Contains("timeout"))
            {
                return false;
            }


            return true;

        }

        /// <summary>
        /// 获取用户分院公司
        /// </summary>
        /// <param name="phonenum"></param>
        /// <returns></returns>
        internal static string GetUserOrguids(string phonenum)
        {

            // The cache key is built per phone number, so each number has its own stored reply.
            string key = string.Format("GetUserOrguids_{0}", phonenum);

            try
            {
                //调用服务
                NameValueCollection nv = new NameValueCollection();
                nv["phonenum"] = phonenum;
                nv["serviceType"] = "GetUserOrg";
                string result = CallYZService(nv);

                // Good replies refresh the cache. Unexpected ones are replaced by the cached
                // value, which is null or empty if nothing was stored.
                if (CheckIsExpectedResult(result))
                {
                    //保存到本地注册表，避免服务器挂掉不能用
                    BIMSetting.SetSetting(key, result);
                }
                else
                {
                    result = BIMSetting.GetSetting(key);
                }

                return result;

            }
            catch (Exception ex)
            {

                // On an exception the cached value is used; only when none exists is the error
                // logged and rethrown.
                string result = BIMSetting.GetSetting(key);
                if (string.IsNullOrEmpty(result))
                {
                    Log.Write("获取设计作业归属公司连接服务器失败,你的网络可能有问题(" + ex.Message);
                    throw ex;
                }


                return result;

            }

        }

        /// <summary>
        /// 获取各种参数(服务器挂掉，用之前反射读取的配置)
        /// </summary>
        /// <param name="orguid"></param>
        /// <returns></returns>
        private static string[] GetOrgInfo(string orguid)
        {

            string result = null;

            string key = string.Format("GetOrgInfo_{0}", orguid);

            // Four slots in the order servicenet, publicnet, foreignnet, linenet, matching the
            // order of GetNetTypes(). All four stay null when no data is available.
            string[] retStrArr = new string[4];

            //调用服务
            NameValueCollection nv = new NameValueCollection();
            nv["deviceid"] = "deviceid";
            nv["orguid"] = orguid;
            nv["serviceType"] = "DesignSocketSF";
            try
            {
                result = CallYZService(nv);

                // An empty reply returns the null-filled array without consulting the cache. An
                // unexpected non-empty reply, by contrast, is replaced by the cached value.
                if (string.IsNullOrEmpty(result))
                {
                    return retStrArr;

                }

                if (CheckIsExpectedResult(result))
                {
                    //保存到本地注册表，避免服务器挂掉不能用
                    BIMSetting.SetSetting(key, result);
                }
                else
                {
                    result = BIMSetting.GetSetting(key);
                }




            }
            catch (Exception ex)
            {
                // A thrown call falls back to the cache and fails only when nothing was stored.
                Log.Write(ex);
                result = BIMSetting.GetSetting(key);
                if (string.IsNullOrEmpty(result))
                {
                    throw new Exception("调用中台获取该院的服务器信息失败,你的网络可能有问题");
                }

            }

            if (!string.IsNullOrEmpty(result))
            {

                // The reply must be a JSON object holding all four keys. A missing key makes the
                // Dictionary indexer throw KeyNotFoundException, which this method does not catch.
                var objGetOrgInfo = JsonUtil.DeserializeObject<Dictionary<string, string>>(result);

                retStrArr[0] = objGetOrgInfo["servicenet"];
                retStrArr[1] = objGetOrgInfo["publicnet"];
                retStrArr[2] = objGetOrgInfo["foreignnet"];
                retStrArr[3] = objGetOrgInfo["linenet"];

            }


            return retStrArr;

        }


        /// <summary>
        /// 获取连接方式-从服务器挂掉，用之前反射读取的配置
        /// </summary>
        /// <returns></returns>
        internal static string[] GetNetTypes()
        {
            //三种网络
            //#互联网服务#
            //back1(公司外网)
            string orgonline = CadApp.GetDLLConfigValue("servicenet");

            //#接入网服务#
            //back1(公司外网)
            string linenetservice = CadApp.GetDLLConfigValue("publicnet");

            //#公司外网#
            //back1(公司外网)
            string linenetcoladdress = CadApp.GetDLLConfigValue("foreignnet");

            //#专线网#
            //back1(公司外网)
            string orgcoladdress = CadApp.GetDLLConfigValue("linenet"); ;

            // Each default is a comma-separated address list, used only when the matching
            // configuration value is empty.
            if (string.IsNullOrEmpty(orgonline))
            {
                orgonline = "http://bj-col-t-online.example:7878,http://sh-col-t-online.example:7878";
            }

            if (string.IsNullOrEmpty(linenetservice))
            {
                linenetservice = "http://bj-col-t-online.example:7878,http://sh-col-t-online.example:7878";
            }

            if (string.IsNullOrEmpty(linenetcoladdress))
            {
                linenetcoladdress = "http://203.0.113.10:73/ColStamp/File,http://203.0.113.10:73/ColStamp/File,http://203.0.113.10:73/ColStamp/File";
            }

            if (string.IsNullOrEmpty(orgcoladdress))
            {
                orgcoladdress = "http://172.18.123.219:73/ColStamp/File,http://172.18.123.219:73/ColStamp/File,http://172.18.123.219:73/ColStamp/File";
            }


            // Index order 0 to 3 matches GetOrgInfo's array, so the two are paired by index.
            return new string[] { orgonline, linenetservice, linenetcoladdress, orgcoladdress };

        }

        /// <summary>
        /// 获取网络设置表格
        /// </summary>
        /// <param name="orguid"></param>
        /// <returns></returns>
        internal static System.Data.DataTable GetNetTypes(string orguid)
        {

            string[] netTypes = GetNetTypes();
            string[] orgInfos = GetOrgInfo(orguid);

            //创建Ip表
            DataTable dt = new DataTable();
            dt.Columns.Add("城市", typeof(int));
            dt.Columns.Add("简称");
            dt.Columns.Add("服务器个数");

            for (int i = 0; i < 4; i++)
            {

                // A row is added only when both the organisation value and the address list for
                // that index are non-empty. For example, a null linenet from the server leaves out
                // index 3.
                if (!string.IsNullOrEmpty(orgInfos[i]) && !string.IsNullOrEmpty(netTypes[i]))
                {
                    DataRow newRow = dt.NewRow();
                    // The 城市 column holds the index 0 to 3, 简称 holds the address list, and 服务器个数
                    // holds the organisation's value.
                    newRow["城市"] = i;
                    newRow["简称"] = netTypes[i];
                    newRow["服务器个数"] = orgInfos[i];
                    dt.Rows.Add(newRow);

                }

            }

            return dt;

        }

    }
}
