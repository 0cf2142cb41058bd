/*
 * Holds the signed-in session (user, token, organization, project) in static fields and sends
 * remote method calls to the server as form posts whose JSON replies carry "ok", "message" and
 * "results" fields. CheckAccount clears and then fills the session from the login reply, so it has
 * to succeed before later calls carry a usable token. The core Call overload posts the session
 * fields plus the caller's values, turns the reply into a DataSet, DataTable or raw value, and on
 * a failed reply may throw. CallObject and the typed CallX wrappers sit on top of it, and the
 * token helpers and CheckIsRepeatLogin use them to find and end other sessions of the same
 * account.
 */
using System;
using System.Net;
using System.Text;
using System.Data;
using System.Web;
using System.Collections.Generic;
using SYNEVAN.FenraDex.Forms;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex
{
    /// <summary>
    /// WebService调用。
    /// </summary>
    static class WebService
    {
        /// <summary>
        /// NetType 操作系统类型
        /// </summary>
        internal static int s_NetType = 0;
        /// <summary>
        /// CheckAccount clears user id, name and token before each login and refills them, together
        /// with the app id, from the first row of the login reply; SetDefaultValues then copies
        /// them into every form post.
        /// </summary>
        internal static string s_UserID = null;
        internal static string s_UserName = null;
        internal static string s_Token = null;
        internal static string s_Orguid = null;
        internal static string s_Plugin_id = null;
        internal static string s_Proj_author = null;
        internal static string s_AppID = null;

        internal const string c_sid = "00000000-0000-0000-0000-000000000000";

        /// <summary>
        /// Raw server address; read it through Url, which trims it, and while it is null or empty
        /// Call returns without sending anything.
        /// </summary>
        internal static string s_Url = null;
        /// <summary>
        /// Call looks for the same words as a literal when it checks a failed reply for an ended
        /// session, so both texts have to change together.
        /// </summary>
        internal const string c_SessionOut = "会话连接超时";//连接超时
        /// <summary>
        /// Set by the first failed reply that reports an ended session, so only one logout prompt
        /// is queued; only CheckAccount sets it back to false.
        /// </summary>
        private static bool isShowRelogin = false;
        internal static bool s_hideDiskArch = false;
        internal static bool s_isBaseVersion = false;
        /// <summary>
        /// 为真时在定时器下次触发前不刷新
        /// </summary>
        internal static bool s_NotFreshUtilTimerTicked = false;
        /// <summary>
        /// 最近使用的图框模板
        /// </summary>
        internal static object s_Latest_TemplateID = null;

        internal static string s_sub_proj_id = null;
        /// <summary>
        /// When set, the value is sent as an extra header by SetWebClientHeader and as an extra
        /// form field by SetDefaultValues.
        /// </summary>
        static string ez_corpid = null;
        /// <summary>
        /// Raw JSON text of the login reply's "ez_teams" column, kept unparsed until getEZCorpList
        /// is called.
        /// </summary>
        static string eZCorpList = null;
        static string projID = null;
        /// <summary>
        /// Per-thread project overrides keyed by the Thread object; s_Proj_id reads an entry here
        /// before it falls back to projID.
        /// </summary>
        static Dictionary<System.Threading.Thread, string> threadProjID = new Dictionary<System.Threading.Thread, string>();
        static object threadProjIDLock = new object();
        /// <summary>
        /// 线程中的网络获取也以独立的工程号，用于实现宏中多工程操作的数据访问
        /// </summary>
        internal static string s_Proj_id
        {
            get
            {
                // The dictionary is shared by all threads and is not thread-safe by itself, so
                // every read and write goes through this lock.
                lock (threadProjIDLock)
                {
                    if (threadProjID.ContainsKey(System.Threading.Thread.CurrentThread))
                    {
                        return threadProjID[System.Threading.Thread.CurrentThread];
                    }
                    else
                    {
                        return projID;
                    }
                }
            }
            // Only the shared value changes here; a thread that has its own entry keeps seeing
            // that entry until SetThreadProjectID clears it.
            set
            {
                projID = value;
            }
        }

        /// <summary>
        /// Gives the calling thread its own project id for s_Proj_id; a null or empty id removes
        /// the entry, so the thread falls back to the shared project id.
        /// </summary>
        public static void SetThreadProjectID(string proj_id)
        {
            lock (threadProjIDLock)
            {
                if (string.IsNullOrEmpty(proj_id))
                {
                    threadProjID.Remove(System.Threading.Thread.CurrentThread);
                }
                else
                {
                    threadProjID[System.Threading.Thread.CurrentThread] = proj_id;
                }
            }
        }

        internal static string Url
        {
            get
            {
                if (!string.IsNullOrEmpty(s_Url))
                {
                    s_Url = s_Url.Trim('/');
                }
                return s_Url;
            }
        }

        /// <summary>
        /// 服务地址
        /// </summary>
        internal static string s_APIUrl
        {
            get { return Url; }
        }

        internal static void clearEZCorpList()
        {
            eZCorpList = null;
        }

        internal static void setEZCorpid(string ez_corpid)
        {
            WebService.ez_corpid = ez_corpid;
        }

        internal static string getEZCorpid()
        {
            return ez_corpid;
        }

        internal static DataTable getEZCorpList()
        {
            // A two-character text such as "[]" counts as no list, so both it and a null or empty
            // text give null instead of a table.
            if (!string.IsNullOrEmpty(eZCorpList) && eZCorpList.Length != 2)
            {
                return JsonUtil.DeserializeObject<DataTable>(eZCorpList);
            }

            return null;
        }

        /// <summary>
        /// Sends the session as HTTP headers rather than form fields; Add appends to an existing
        /// header instead of replacing it, so the client should be fresh for each call.
        /// </summary>
        internal static void SetWebClientHeader(WebClient webClient, string method, Dictionary<string, object> ps, bool urlEncode)
        {
            webClient.Headers.Add("m", method);
            webClient.Headers.Add("ver", "1.0.0.0");
            webClient.Headers.Add("BIMUserID", s_UserID);
            webClient.Headers.Add("BIMToken", s_Token);
            webClient.Headers.Add("BIMOrguid", s_Orguid);
            webClient.Headers.Add("BIMProjid", s_Proj_id);
            webClient.Headers.Add("BIMPluginid", s_Plugin_id);
            webClient.Headers.Add("ntp", s_NetType.ToString());
            if (!string.IsNullOrEmpty(ez_corpid))
            {
                webClient.Headers.Add("BIMEZCorpid", ez_corpid);
            }
            if (ps != null)
            {
                foreach (KeyValuePair<string, object> kv in ps)
                {
                    // Null values are skipped; urlEncode turns the other values into URL-encoded
                    // text before they go into a header.
                    if (kv.Value == null)
                    {
                        continue;
                    }

                    string v = urlEncode ? HttpUtility.UrlEncode(kv.Value.ToString()) : kv.Value.ToString();
                    
                    webClient.Headers.Add(kv.Key, v);
                }
            }
        }

        /// <summary>
        /// Clears the session first, so a failed login leaves no token from an earlier one;
        /// s_hideDiskArch and s_isBaseVersion are not cleared and keep their old values unless the
        /// reply sets them.
        /// </summary>
        internal static bool CheckAccount(string account, string pwd, string orguid, out string errorMessage)
        {
            s_UserID = null;
            s_UserName = null;
            s_Token = null;
            isShowRelogin = false;
            ez_corpid = null;
            eZCorpList = null;

            bool ok = false;
            object data = null;
            DataSet dataSet = null;

            string Pc_Netname = System.Net.Dns.GetHostName();
            int Pc_Process_Id = System.Diagnostics.Process.GetCurrentProcess().Id;
            Dictionary<string, object> ps = new Dictionary<string, object>();
            ps["pwd"] = pwd;
            ps["account"] = account;
            ps["Pc_Netname"] = Pc_Netname;
            ps["Pc_Process_Id"] = Pc_Process_Id;
            ps["Server_URL"] = s_Url;
            ps["UserName"] = System.Environment.UserName;
            ps["ver"] = UpgradeService.LocalVersion;
            ps["CadName"] = CADExt.CadUtility.GetCadName();
            ps["CADVersion"] = CADExt.CadUtility.GetCadVersion();
            // The organization id is sent trimmed but stored trimmed and lowercased once the reply
            // arrives, so " AbC " is sent as "AbC" and kept as "abc".
            ps["orguid"] = orguid == null ? null : orguid.Trim();
            // The session fields are null at this point, so the login post carries empty user and
            // token fields; a failed reply may throw from Call instead of returning false here.
            Call(DataService.DataServiceUrl, "account.login", ps, typeof(DataSet), out ok, out errorMessage, out data);
            
            dataSet = data as DataSet;
            // Only a successful reply with results yields a DataSet; the first row of the first
            // table holds the session, and an empty table makes Rows[0] throw.
            if (dataSet != null)
            {
                DataRow dr = dataSet.Tables[0].Rows[0];
                s_Orguid = orguid == null ? null : orguid.Trim().ToLower();
                s_Token = dr["token"].ToString().Trim();
                s_AppID = dr["AppID"].ToString().Trim();
                s_UserID = dr["UserID"].ToString().Trim();
                s_UserName = dr["UserName"].ToString().Trim();
                // The token and user fields are already set above, yet a reply without a provider
                // column still makes the login return false.
                if (!dr.Table.Columns.Contains("provider"))
                {
                    errorMessage = "BIM配置表异常，缺少数据库提供者配置，请联系管理员！";
                    return false;
                }
                DataService.SysProvider = dr["provider"].ToString();//发送数据给BIMService的数据库类型
                // These columns are optional; when one is missing, the matching setting keeps
                // whatever value it had before this login.
                if (dr.Table.Columns.Contains("hidediskarch"))
                {
                    s_hideDiskArch = dr["hidediskarch"].ToString() == "yes";
                }

                if (dr.Table.Columns.Contains("ez_teams"))
                {
                    eZCorpList = dr["ez_teams"].ToString();
                }

                if (dr.Table.Columns.Contains("isBaseVersion"))
                {
                    s_isBaseVersion = (dr["isBaseVersion"].ToString() == "1");
                }
            }
            return ok;
        }

        /// <summary>
        /// These three overloads pass setprjvalue as true where they do not take it and throw away
        /// the whole reply dictionary.
        /// </summary>
        internal static void Call(string url, string method, Dictionary<string, object> ps, Type dataType, out bool ok, out string message, out object data)
        {
            Dictionary<string, object> allResult = null;
            Call(url, method, true, ps, dataType, out ok, out message, out data, out allResult);
        }
        internal static void Call(string url, string method, bool setprjvalue, Dictionary<string, object> ps, Type dataType, out bool ok, out string message, out object data)
        {
            Dictionary<string, object> allResult = null;
            Call(url, method, setprjvalue, ps, dataType, out ok, out message, out data , out allResult);
        }
        internal static void Call(string url, string method, Dictionary<string, object> ps, Type dataType, out bool ok, out string message, out object data, out Dictionary<string, object> allResult)
        {
            Call(url, method, true, ps, dataType, out ok, out message, out data, out allResult);
        }

        /// <summary>
        /// The indexer replaces earlier values, and the token is sent twice, as BIMToken and as
        /// BIMngoauth.
        /// </summary>
        internal static void SetDefaultValues(System.Collections.Specialized.NameValueCollection ps2)
        {
            ps2["d"] = "gzip";
            ps2["BIMUserID"] = WebService.s_UserID;
            ps2["BIMToken"] = WebService.s_Token;
            ps2["BIMAppID"] = WebService.s_AppID;
            ps2["BIMOrguid"] = WebService.s_Orguid;
            ps2["BIMngoauth"] = WebService.s_Token;
            if (!string.IsNullOrEmpty(ez_corpid))
            {
                ps2["BIMEZCorpid"] = ez_corpid;
            }
        }

        /// <summary>
        /// Posts the fields, parses the JSON reply and sets ok, message and the converted data; it
        /// throws when a failed reply carries a message and the project panel is open.
        /// </summary>
        internal static void Call(string url, string method, bool setprjvalue, Dictionary<string, object> ps, Type dataType, out bool ok, out string message, out object data, out Dictionary<string, object> allResult)
        {
            ok = false;
            message = null;
            // After an early return or an empty reply, data stays a boxed false rather than null,
            // so CallInt, for example, turns it into 0 rather than -1.
            data = false;
            allResult = null;
            string e = null;
            byte[] rs = null;
            // Without a running CAD application or a server address, the call returns with ok
            // false, no message and no exception.
            if (CADExt.CadApp.s_CadApp == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(Url))
            {
                return;
            }

            System.Collections.Specialized.NameValueCollection ps2 = new System.Collections.Specialized.NameValueCollection();
            SetDefaultValues(ps2);
            ps2["m"] = method;

            // A caller-supplied project id switches off all three session project fields,
            // including plugin id and author, and not just the project field.
            if (ps != null && ps.ContainsKey("BIMProjid"))
            {
                setprjvalue = false;
            }

            if (setprjvalue)
            {
                ps2["BIMProjid"] = WebService.s_Proj_id;
                ps2["BIMPluginid"] = WebService.s_Plugin_id;
                ps2["BIMAuthor"] = WebService.s_Proj_author;
            }

            // Caller values are written after the defaults, so a key such as BIMToken in ps
            // replaces the session value; null values are skipped and cannot clear a default.
            if (ps != null)
            {
                foreach (KeyValuePair<string, object> kv in ps)
                {
                    if (kv.Value != null)
                    {
                        ps2[kv.Key] = kv.Value.ToString();
                    }
                }
            }
            // Network errors from the upload are not caught and reach the caller.
            using (EZWebClient webClient = new EZWebClient())
            {
                rs = webClient.UploadValues(url, ps2);
            }

            if (rs != null && rs.Length > 0)
            {
                e = Encoding.UTF8.GetString(rs);
                
                // Text that is not a JSON object is written to the log and the exception is thrown
                // again.
                try
                {
                    allResult = JsonUtil.DeserializeObject<Dictionary<string, object>>(e);
                }
                catch (Exception ex) 
                {
                    Log.Write2(e);
                    throw ex;
                }

                string fieldname = "results";
                string hasFieldListFieldName = "hasFieldListFieldName";
                // A reply without an "ok" key makes the indexer throw a KeyNotFoundException.
                ok = Convert.ToBoolean(allResult["ok"]);
                if (allResult.ContainsKey("message"))
                {
                    message = allResult["message"] == null ? null : allResult["message"].ToString();
                }
                // Only a successful reply with "results" is converted; any other reply returns the
                // whole reply dictionary as data.
                if (ok && allResult.ContainsKey(fieldname))
                {
                    data = allResult.ContainsKey(fieldname) ? allResult[fieldname] : null;

                    if ( data != null)
                    {
                        // The results value is turned back into JSON text through ToString and
                        // parsed a second time into the type the caller asked for.
                        string hasFieldListFieldNameValue = data.ToString();
                        if (dataType == typeof(DataSet))
                        {
                            DataSet d1 = JsonUtil.DeserializeObject<DataSet>(hasFieldListFieldNameValue);
                            data = d1;
                            // The field-list step runs only for a single table; a DataSet with
                            // several tables is returned as parsed.
                            if (d1 != null && d1.Tables.Count == 1)
                            {
                                // Accepting changes first makes the rows Unchanged, and ImportRow
                                // keeps that state, so the rebuilt table has no pending edits.
                                d1.AcceptChanges();
                                // The optional hasFieldListFieldName entry is a JSON array of
                                // column names that sets the order of the columns. For example,
                                // with columns b, a, c and the list ["a","b","d"], the new table
                                // has a, b, d: d is a string column left empty and c is dropped.
                                string fieldListFieldName = allResult.ContainsKey(hasFieldListFieldName) ? allResult[hasFieldListFieldName].ToString() : null;
                                if (!string.IsNullOrEmpty(fieldListFieldName))
                                {
                                    DataTable oldTable = d1.Tables[0];
                                    string[] fieldList = JsonUtil.DeserializeObject<string[]>(fieldListFieldName);

                                    DataSet d2 = new DataSet();
                                    DataTable t2 = new DataTable();
                                    d2.Tables.Add(t2);

                                    foreach (string fname in fieldList)
                                    {
                                        Type ftype = oldTable.Columns.Contains(fname) ? oldTable.Columns[fname].DataType : typeof(string);
                                        t2.Columns.Add(fname, ftype);
                                    }

                                    foreach (DataRow dr in d1.Tables[0].Rows)
                                    {
                                        t2.ImportRow(dr);
                                    }
                                    d2.AcceptChanges();
                                    data = d2;
                                    d1.Dispose();
                                    d1 = null;
                                }
                            }
                        }
                        else if (dataType == typeof(DataTable))
                        {
                            string dt_str = data.ToString();
                            // Some replies wrap the rows as a one-table DataSet. Example:
                            // {"Table":[{"a":1}]} is cut after the colon, giving [{"a":1}]}, and
                            // the last character is then removed, giving [{"a":1}].
                            if (dt_str.StartsWith("{\"Table\":[") && dt_str.EndsWith("]}"))
                            {
                                dt_str = dt_str.Substring(dt_str.IndexOf(":") + 1);
                                dt_str = dt_str.Substring(0, dt_str.Length - 1);
                            }
                            // The same column reordering as in the DataSet branch, applied
                            // directly to the parsed table.
                            data = JsonUtil.DeserializeObject<DataTable>(dt_str);
                            string fieldListFieldName = allResult.ContainsKey(hasFieldListFieldName) ? allResult[hasFieldListFieldName].ToString() : null;
                            if (data != null && !string.IsNullOrEmpty(fieldListFieldName))
                            {
                                string[] fieldList = JsonUtil.DeserializeObject<string[]>(fieldListFieldName);
                                DataTable oldTable = data as DataTable;
                                DataTable newTable = new DataTable();
                                oldTable.AcceptChanges();
                                foreach (string fname in fieldList)
                                {
                                    Type ftype = oldTable.Columns.Contains(fname) ? oldTable.Columns[fname].DataType : typeof(string);
                                    newTable.Columns.Add(fname, ftype);
                                }
                                foreach (DataRow dr in oldTable.Rows)
                                {
                                    newTable.ImportRow(dr);
                                }
                                newTable.AcceptChanges();
                                data = newTable;
                                oldTable.Dispose();
                                oldTable = null;
                            }
                        }
                    }
                }
                else
                {
                    data = allResult;
                }
            }

            // Failures are only raised while the project panel exists; without it, a failed call
            // returns quietly with ok false and the message.
            if (!ok && !string.IsNullOrEmpty(message)
                && BIMProjectPanel.Instance != null && !BIMProjectPanel.Instance.IsDisposed)
            {
                // An ended session queues one warning and a logout on the panel's UI thread, and
                // errors from queuing it are ignored; the exception below is thrown either way.
                if (message.IndexOf("会话连接超时") > -1)
                {
                    try
                    {
                        if (!isShowRelogin)
                        {
                            isShowRelogin = true;
                            BIMProjectPanel.Instance.BeginInvoke(new MethodInvoker(() =>
                            {
                                BIMHelper.ShowMessage("账户已在另一台设备登录！");
                                CADExt.CadApp.Instance.DoLogout(2);
                            }));
                            
                        }
                    }
                    catch
                    {
                    }
                }

                throw new Exception(message);
            }
        }

        internal static object CallObject(string url, string method, Dictionary<string, object> ps)
        {
            return CallObject(url, method, ps, null, null);
        }

        internal static object CallObject(string url, string method, Dictionary<string, object> ps, ParameterBuilder pb)
        {
            return CallObject(url, method, ps, pb, null);
        }


        /// <summary>
        /// Copies ps so the caller's dictionary is not changed, and adds the builder's table as a
        /// JSON "datatable" field when the builder has parameters.
        /// </summary>
        internal static object CallObject(string url, string method, Dictionary<string, object> ps, ParameterBuilder pb, Type dataType)
        {
            bool ok = false;
            object data = null;
            string msg = null;
            
            Dictionary<string, object> newPs = new Dictionary<string, object>();
            if (ps != null && ps.Count > 0)
            {
                foreach (KeyValuePair<string, object> kv in ps)
                {
                    newPs[kv.Key] = kv.Value;
                }
            }

            if (pb != null && pb.Parameters.Count>0)
            {
                newPs["datatable"] = JsonUtil.SerializeObject(pb.DataTable);
            }
            
            Call(url, method, newPs, dataType, out ok, out msg, out data);

            // When bool is asked for, the result is the reply's ok flag and not the data; a null
            // dataType returns the raw results value.
            return dataType == typeof(bool) ? ok : data;
        }

        internal static object CallObject(string url, string method, ParameterBuilder pb)
        {
            return CallObject(url, method, null, pb, null);
        }

        internal static DataSet CallDataSet(string url, string method, ParameterBuilder pb)
        {
            return CallDataSet(url, method, null, pb);
        }

        internal static DataSet CallDataSet(string url, string method, Dictionary<string, object> ps)
        {
            return CallDataSet(url, method, ps, null);
        }

        /// <summary>
        /// With more than one table, the tables are put back in reverse order, so A, B, C come back
        /// as C, B, A; one table or none is left as is.
        /// </summary>
        internal static DataSet CallDataSet(string url, string method, Dictionary<string, object> ps, ParameterBuilder pb)
        {
            object v = CallObject(url, method, ps, pb, typeof(DataSet));
            DataSet t = v as DataSet;
            if (t != null && t.Tables.Count > 1)
            {
                List<DataTable> tables = new List<DataTable>();
                foreach (DataTable dt in t.Tables)
                {
                    tables.Add(dt);
                }
                t.Tables.Clear();
                for (int i = tables.Count - 1; i > -1; i--)
                {
                    t.Tables.Add(tables[i]);
                }
            }
            return t;
        }

        /// <summary>
        /// A null result gives -1, and a value that cannot be converted makes Convert throw.
        /// </summary>
        internal static int CallInt(string url, string method, ParameterBuilder pb)
        {
            object v = CallObject(url, method, pb);
            return v == null ? -1 : Convert.ToInt32(v);
        }

        internal static long CallLong(string url, string method, ParameterBuilder pb)
        {
            object v = CallObject(url, method, pb);
            return v == null ? -1 : Convert.ToInt64(v);
        }

        internal static string CallString(string url, string method, ParameterBuilder pb)
        {
            object v = CallObject(url, method, pb);
            return v == null ? null : v.ToString();
        }

        internal static double CallDouble(string url, string method, ParameterBuilder pb)
        {
            object v = CallObject(url, method, pb);
            return v == null ? -1 : Convert.ToDouble(v);
        }

        /// <summary>
        /// A null result gives DateTime.MinValue, and the value is parsed from its text form.
        /// </summary>
        internal static DateTime CallDateTime(string url, string method, ParameterBuilder pb)
        {
            object v = CallObject(url, method, pb);
            return v == null ? DateTime.MinValue : Convert.ToDateTime(v.ToString());
        }

        internal static int CallInt(string url, string method, Dictionary<string, object> ps, ParameterBuilder pb)
        {
            object v = CallObject(url, method, ps, pb);
            return v == null ? -1 : Convert.ToInt32(v);
        }


        internal static int CallInt(string url, string method, Dictionary<string, object> ps)
        {
            object v = CallObject(url, method, ps);
            return v == null ? -1 : Convert.ToInt32(v);
        }

        internal static long CallLong(string url, string method, Dictionary<string, object> ps)
        {
            object v = CallObject(url, method, ps);
            return v == null ? -1 : Convert.ToInt64(v);
        }

        internal static string CallString(string url, string method, Dictionary<string, object> ps)
        {
            object v = CallObject(url, method, ps);
            return v == null ? null : v.ToString();
        }

        internal static double CallDouble(string url, string method, Dictionary<string, object> ps)
        {
            object v = CallObject(url, method, ps);
            return v == null ? -1 : Convert.ToDouble(v);
        }

        internal static DateTime CallDateTime(string url, string method, Dictionary<string, object> ps)
        {
            object v = CallObject(url, method, ps);
            return v == null ? DateTime.MinValue : Convert.ToDateTime(v.ToString());
        }

        /// <summary>
        /// 设置web响应头
        /// </summary>
        /// <param name="toWebHeaders"></param>
        /// <param name="fromWebHeaders"></param>
        internal static void SetWebHeaders(WebHeaderCollection toWebHeaders, WebHeaderCollection fromWebHeaders)
        {
            // The indexer replaces any value already stored under the same key instead of adding a
            // second one.
            foreach (string key in fromWebHeaders.Keys)
            {
                toWebHeaders[key] = fromWebHeaders[key];
            }
        }


        internal static DataTable CallDataTable(string url, string method, Dictionary<string, object> ps)
        {
            return CallDataTable(url, method, ps, null);
        }

        internal static DataTable CallDataTable(string url, string method, ParameterBuilder pb)
        {
            return CallDataTable(url, method, null, pb);
        }

        internal static DataTable CallDataTable(string url, string method, Dictionary<string, object> ps, ParameterBuilder pb)
        {
            // Gives null when the reply did not turn into a DataTable, for example when it
            // returned the whole reply dictionary.
            return CallObject(url, method, ps, pb, typeof(DataTable)) as DataTable;
        }



        internal static bool CallBool(string url, string method, Dictionary<string, object> ps, ParameterBuilder pb)
        {
            // Returns the reply's ok flag; the cast is safe only because CallObject returns ok for
            // this dataType.
            return (bool)CallObject(url, method, ps, pb, typeof(bool));
        }

        internal static bool CallBool(string url, string method, ParameterBuilder pb)
        {
            return CallBool(url, method, null, pb);
        }

        internal static bool CallBool(string url, string method, Dictionary<string, object> ps)
        {
            return CallBool(url, method, ps, null);
        }

        public static string AppendTokenAndOrguid(string url)
        {
            // Adds "?" or "&" depending on whether the address already has a query, so "a/b"
            // becomes "a/b?BIMToken=…&BIMOrguid=…"; the values are added as they are, without
            // encoding.
            return url + (url.Contains("?") ? "&" : "?") + "BIMToken=" + s_Token + "&BIMOrguid=" + s_Orguid;
        }

        public static bool IsCheckIsRepeatLogin
        {
            get
            {
                // Only the exact text "yes" turns on the repeat-login check.
                string repeatLogin = BIMConfig.GetBIMValue("repeatLogin");
                return repeatLogin == "yes";
            }
        }

        public static void RemoveToken(string token)
        {
            Dictionary<string, object> ps = new Dictionary<string, object>();
            ps["token"] = token;
            CallBool(DataService.DataServiceUrl, "account.removetoken", ps);
        }

        /// <summary>
        /// No extra fields are sent, so the server gets only the session fields that
        /// SetDefaultValues adds to every post.
        /// </summary>
        public static void RemoveOtherTokens()
        {
            Dictionary<string, object> ps = new Dictionary<string, object>();
            CallBool(DataService.DataServiceUrl, "account.removeothertokens", ps);
        }

        public static DataSet GetActiveTokens()
        {
            Dictionary<string, object> ps = new Dictionary<string, object>();
            DataSet ds = CallDataSet(DataService.DataServiceUrl, "account.get_activetokens", ps);
            return ds;
        }

        /// <summary>
        /// Errors are logged and not thrown, so logout goes on even when the server cannot be
        /// reached.
        /// </summary>
        public static void Logout()
        {
            try
            {
                if (!string.IsNullOrEmpty(s_Token))
                {
                    RemoveToken(s_Token);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Looks at the account's active tokens and asks the user whether to end the other sessions
        /// when another one looks live; whatever the answer, the method returns normally.
        /// </summary>
        public static void CheckIsRepeatLogin()
        {
            if (!IsCheckIsRepeatLogin)
            {
                return;
            }
            string msg = null;
            string Pc_Netname = System.Net.Dns.GetHostName();
            int Pc_Process_Id = System.Diagnostics.Process.GetCurrentProcess().Id;
            DataSet ds = GetActiveTokens();
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                // Any token row from this host name counts as another login, with no check on
                // whether its process is still running.
                DataRow[] drs = ds.Tables[0].Select("Pc_Netname='" + Pc_Netname + "'");
                if (drs.Length>0)
                {
                    msg = "此账户已任其他图纸中登录！\r\n是否强行登录将终止原有CAD进程！";
                }
                else
                {
                    // Otherwise, rows whose process id differs from this one are checked against
                    // the processes running on this machine.
                    drs = ds.Tables[0].Select("Pc_Process_Id<>'" + Pc_Process_Id.ToString() + "'");

                    if (drs.Length > 0)
                    {
                        int processCount = 0;
                        foreach (DataRow dr in drs )
                        {
                            System.Diagnostics.Process vProcess = null;
                            try
                            {
                                // GetProcessById throws ArgumentException when no process has that
                                // id; that is caught, so only running processes are counted.
                                vProcess = System.Diagnostics.Process.GetProcessById(Convert.ToInt32(dr["Pc_Process_Id"]));
                            }
                            catch (ArgumentException)
                            {
                            }
                            if (vProcess != null)
                            {
                                processCount++;
                            }
                        }
                        if (processCount>0)
                        {
                            msg = "此账户已在另一个CAD应用程序中打开，如继续登录，另一个CAD软件进程将被强制关闭！";
                        }
                    }  
                }
            }

            if (!string.IsNullOrEmpty(msg))
            {
                DialogResult dr = BIMHelper.ShowQuestion(msg);
                // Only Yes removes the other tokens; any other answer leaves them in place.
                if (dr == DialogResult.Yes)
                {
                    RemoveOtherTokens();
                }
            }
        }
    }
}
