/*
 * Sends named service calls to a remote application server as form posts and turns the JSON
 * replies into plain values, DataSets, DataTables or booleans. Every typed Query method funnels
 * into InvokeService, which merges dictionary parameters with an optional ParameterCollection and
 * passes them through ExecuteRequestSimple to ExecuteRequest, which posts the form with the stored
 * auth token and parses the reply. The reply's success, message and value fields decide the
 * outcome, and an optional columns list reorders and trims tabular results. The auth token and
 * session id are static, so one value is shared by every call in the process, and SetAuthToken has
 * to run before a request for its token to be sent.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Collections.Specialized;
using Serialization;
using Diagnostics;
using WebTransfer;
using ParameterData;

namespace RemoteDataClient
{
    /// <summary>
    /// Stateless apart from the two static fields; all members are static helpers, so callers never
    /// create an instance.
    /// </summary>
    internal class DataServiceClient
    {
        //此类只限于调用应用服务器，将结果序化后返回给客户端的远程调用
        //如业务处理需要，需要调用相关临时表、用户登录等信息，可调整s序化方法
        //将临时表信息、用户登录等信息以独立参数方法提交
        //该做法只是出于目前直接在类中访问属性需要客户端执行，应用服务器没有执行环境导致失败问题解决的权宜之计，并非必要方案
        #region "属性"
        private static string authToken = null;
        /// <summary>
        /// ExecuteRequest does not send this value; it is only held here and handed back through
        /// GetSessionId.
        /// </summary>
        private static string sessionId = null;
        #endregion

        #region "公开方法"
        public static string GetAuthToken()
        {
            return authToken;
        }

        /// <summary>
        /// Overwrites the token for every later request in the process; passing null makes later
        /// requests carry no eSignature value.
        /// </summary>
        public static void SetAuthToken(string value)
        {
            authToken = value;
        }

        public static string GetSessionId()
        {
            return sessionId;
        }

        public static void SetSessionId(string value)
        {
            sessionId = value;
        }

        /// <summary>
        /// Outputs are always assigned first, so callers get defined values even when the reply is
        /// empty; for tabular resultTypes the JSON value is converted, and for any other type it is
        /// returned as deserialized.
        /// </summary>
        internal static void ExecuteRequest(string url, string service, Dictionary<string, object> parameters, Type resultType, out bool success, out string message, out object value, out Dictionary<string, object> response)
        {
            success = false;
            message = null;
            // With an empty reply the method returns with value still holding this boxed false,
            // which InvokeService later reads as a false boolean.
            value = false;
            response = null;
            string responseText = null;
            byte[] responseData = null;

            //dict传参
            NameValueCollection Params = new NameValueCollection();
            //兼容.net及其他客户端，传参名称暂为eService及eMethod
            Params["eService"] = service;
            Params["eMethod"] = service;
            // The token is read at call time, so a SetAuthToken call between two requests changes
            // only the second one.
            Params["eSignature"] = GetAuthToken();

            if (parameters != null)
            {
                // Parameters are added after the three fixed fields, so a parameter with the same
                // key, such as eSignature, replaces the fixed value.
                foreach (var p in parameters)
                {
                    // Null values are skipped entirely rather than sent as empty strings; every
                    // other value is sent as its ToString text.
                    if (p.Value != null)
                        Params[p.Key] = p.Value.ToString();
                }
            }

            // The client is disposed as soon as the post returns, before any of the reply is
            // parsed.
            using (ResilientWebClient webClient = new ResilientWebClient())
            {
                responseData = webClient.PostValues(url, Params);
            }

            // A null or zero-length reply skips all parsing, leaving success false and response
            // null.
            if (responseData != null && responseData.Length > 0)
            {
                responseText = Encoding.UTF8.GetString(responseData);
                try
                {
                    // A reply that is not a JSON object is written to the log as raw text and the
                    // exception is rethrown to the caller.
                    response = JsonHelper.Deserialize<Dictionary<string, object>>(responseText);
                }
                catch (Exception ex)
                {
                    Logger.Write(responseText);
                    throw ex;
                }

                string valueKey = "value";
                string messageKey = "message";
                // A reply without a success key throws from the indexer; a null success value
                // converts to false.
                success = Convert.ToBoolean(response["success"]);
                if (response.ContainsKey(messageKey))
                {
                    // The message is copied whether or not the call succeeded, so callers can show
                    // server text on success too.
                    message = response[messageKey] == null ? null : response[messageKey].ToString();
                }

                // Any reply that failed or lacks a value key falls to the else branch and hands
                // back the whole reply dictionary as value.
                if (success && response.ContainsKey(valueKey))
                {
                    value = response.ContainsKey(valueKey) ? response[valueKey] : null;
                    if (value != null)
                    {
                        string columnsKey = "columns";
                        string valueText = value.ToString();
                        // The DataSet path only reshapes columns when the set holds exactly one
                        // table and the reply carries a non-empty columns list.
                        if (resultType == typeof(DataSet))
                        {
                            DataSet dataSet = JsonHelper.Deserialize<DataSet>(valueText);
                            value = dataSet;
                            // set grid columns
                            if (dataSet != null && dataSet.Tables.Count == 1)
                            {
                                // Committing first marks the deserialized rows Unchanged, so
                                // ImportRow copies them in that state.
                                dataSet.AcceptChanges();
                                var hed = response.ContainsKey(columnsKey) ? response[columnsKey].ToString() : null;
                                if (!string.IsNullOrEmpty(hed))
                                {
                                    var tb = dataSet.Tables[0];
                                    string[] columnNames = JsonHelper.Deserialize<string[]>(hed);
                                    var newDataSet = new DataSet();
                                    var newTable = new DataTable();
                                    newDataSet.Tables.Add(newTable);
                                    // The new table's columns follow the order of the columns
                                    // list; a name missing from the deserialized table is added as
                                    // a string column.
                                    foreach (string columnName in columnNames)
                                    {
                                        var colName = columnName;
                                        Type columnType = tb.Columns.Contains(colName) ? tb.Columns[colName].DataType : typeof(string);
                                        newTable.Columns.Add(colName, columnType);
                                    }

                                    //先 AcceptChanges 去掉mdb tableMode增加的辅助字段，如：DropBoxState的记录状态
                                    foreach (DataRow r in dataSet.Tables[0].Rows)
                                    {
                                        // ImportRow matches columns by name, so fields absent from
                                        // the columns list are dropped and added columns stay
                                        // empty.
                                        newTable.ImportRow(r);
                                    }
                                    newDataSet.AcceptChanges();
                                    value = newDataSet;
                                    // The original set is disposed once its rows are copied,
                                    // leaving value as the only reference to the result.
                                    dataSet.Dispose();
                                    dataSet = null;
                                }
                            }
                        }
                        else if (resultType == typeof(DataTable))
                        {
                            // The DataTable path converts the value text directly, with one
                            // wrapped form stripped first.
                            var sTable = value.ToString();
                            //转化函数将NextPage字段转成 "NextPage":"{ ... }" 格式，该格式转成DataTable时反而出错，在此处剥过去
                            if (sTable.StartsWith("{\"Reader\":\"") && sTable.EndsWith("}\""))
                            {
                                // Worked example: {"Reader":"{"a":1}" becomes {"a":1}" after
                                // skipping past the quote-colon-quote before the first brace, and
                                // then {"a":1} once the trailing quote is removed.
                                sTable = sTable.Substring(sTable.IndexOf("\":\"{") + 3);
                                sTable = sTable.Substring(0, sTable.Length - 1);
                            }
                            value = JsonHelper.Deserialize<DataTable>(sTable);
                            var hed = response.ContainsKey(columnsKey) ? response[columnsKey].ToString() : null;
                            // Without a columns list the deserialized table is returned as is,
                            // with no AcceptChanges call.
                            if (value != null && !string.IsNullOrEmpty(hed))
                            {
                                string[] columnNames = JsonHelper.Deserialize<string[]>(hed);
                                var tb = value as DataTable;
                                var newTable = new DataTable();
                                tb.AcceptChanges();
                                // Same rebuild as the DataSet path: columns in list order, types
                                // copied when present, string otherwise.
                                foreach (string columnName in columnNames)
                                {
                                    var colName = columnName;
                                    Type columnType = tb.Columns.Contains(colName) ? tb.Columns[colName].DataType : typeof(string);
                                    newTable.Columns.Add(colName, columnType);
                                }
                                //先 AcceptChanges 去掉mdb tableMode增加的辅助字段，如：DropBoxState的记录状态
                                foreach (DataRow r in tb.Rows)
                                {
                                    newTable.ImportRow(r);
                                }
                                newTable.AcceptChanges();
                                value = newTable;
                                tb.Dispose();
                                tb = null;
                            }
                        }
                    }
                }
                else
                {
                    // Here value is the full reply dictionary, so callers asking for a DataSet or
                    // DataTable get null after their as-casts.
                    value = response;
                }
            }
        }

        internal static void ExecuteRequestSimple(string url, string service, Dictionary<string, object> parameters, Type resultType, out bool success, out string message, out object value)
        {
            Dictionary<string, object> dictionary = null;
            // The parsed reply dictionary is discarded; only success, message and value reach the
            // caller.
            ExecuteRequest(url, service, parameters, resultType, out success, out message, out value, out dictionary);
        }

        internal static object InvokeService(string url, string service, Dictionary<string, object> parameters, ParameterCollection options, Type resultType)
        {
            bool success = false;
            object result = null;
            string message = null;
            // Parameters are copied into a new dictionary so that adding eParams never changes the
            // caller's dictionary.
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            if ((parameters != null) && (parameters.Count > 0))
            {
                foreach (KeyValuePair<string, object> pair in parameters)
                {
                    dictionary[pair.Key] = pair.Value;
                }
            }
            if ((options != null) && (options.GetParameters().Count > 0))
            {
                // The options travel as one serialized DataTable under eParams, and only when the
                // collection holds at least one parameter.
                dictionary["eParams"] = JsonHelper.SerializeDataTable(options.GetDataTable());
            }
            ExecuteRequestSimple(url, service, dictionary, resultType, out success, out message, out result);
            // For boolean requests, "1" or "true" gives true and "0" or "false" gives false,
            // ignoring case; any other text, or a null result, falls back to the success flag.
            if (resultType == typeof(bool))
            {
                if (result != null)
                {
                    string resultText = result.ToString();
                    if ((resultText == "1") || string.Equals(resultText, "true", StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                    if ((resultText == "0") || string.Equals(resultText, "false", StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                    // Example: a result of "yes" is neither form, so the server's success flag
                    // becomes the answer.
                    return success;
                }
                return success;
            }
            // The message is not returned, so failures reach callers only as a null or dictionary
            // result.
            return result;
        }

        internal static object QueryObjectByDict(string url, string service, Dictionary<string, object> parameters)
        {
            // A null resultType skips all table conversion, so the raw JSON-deserialized value
            // comes back.
            return InvokeService(url, service, parameters, null, null);
        }

        internal static object QueryObjectByOptions(string url, string service, ParameterCollection options)
        {
            return InvokeService(url, service, null, options, null);
        }

        internal static object QueryObjectByDictAndOptions(string url, string service, Dictionary<string, object> parameters, ParameterCollection options)
        {
            return InvokeService(url, service, parameters, options, null);
        }

        internal static bool QueryBoolByDictAndOptions(string url, string service, Dictionary<string, object> parameters, ParameterCollection options)
        {
            // The cast cannot fail, because every return path of InvokeService for typeof(bool)
            // yields a bool.
            return (bool)InvokeService(url, service, parameters, options, typeof(bool));
        }

        internal static bool QueryBoolByOptions(string url, string service, ParameterCollection options)
        {
            return QueryBoolByDictAndOptions(url, service, null, options);
        }

        internal static bool QueryBoolByDict(string url, string service, Dictionary<string, object> parameters)
        {
            return QueryBoolByDictAndOptions(url, service, parameters, null);
        }

        internal static DataSet QueryDataSetByOptions(string url, string service, ParameterCollection options)
        {
            return QueryDataSetByDictAndOptions(url, service, null, options);
        }

        internal static DataSet QueryDataSetByDict(string url, string service, Dictionary<string, object> parameters)
        {
            return QueryDataSetByDictAndOptions(url, service, parameters, null);
        }

        internal static DataSet QueryDataSetByDictAndOptions(string url, string service, Dictionary<string, object> parameters, ParameterCollection options)
        {
            // When the call fails, result is the reply dictionary, which the as-cast below turns
            // into null.
            object result = InvokeService(url, service, parameters, options, typeof(DataSet));
            DataSet dataSet = result as DataSet;
            // 返回表集按先进先出的顺序，可能出现第二个表为主表的情况，调整顺序
            if (dataSet != null && dataSet.Tables.Count > 1)
            {
                var tables = new List<DataTable>();
                foreach (DataTable dt in dataSet.Tables)
                {
                    tables.Add(dt);
                }
                dataSet.Tables.Clear();
                // Reverses the table order: tables A, B, C come back as C, B, A, so the last table
                // received becomes Tables[0].
                for (int i = tables.Count - 1; i > -1; i--)
                {
                    dataSet.Tables.Add(tables[i]);
                }
            }
            return dataSet;
        }


        internal static DataTable QueryDataTableByDict(string url, string service, Dictionary<string, object> parameters)
        {
            return QueryDataTableByDictAndOptions(url, service, parameters, null);
        }

        internal static DataTable QueryDataTableByOptions(string url, string service, ParameterCollection options)
        {
            return QueryDataTableByDictAndOptions(url, service, null, options);
        }

        internal static DataTable QueryDataTableByDictAndOptions(string url, string service, Dictionary<string, object> parameters, ParameterCollection options)
        {
            object result = InvokeService(url, service, parameters, options, typeof(DataTable));
            // Null when the call failed or the reply had no value, because result is then not a
            // DataTable.
            return result as DataTable;
        }

        internal static int QueryIntByOptions(string url, string service, ParameterCollection options)
        {
            object result = QueryObjectByOptions(url, service, options);
            // A null result maps to -1; a non-numeric result makes Convert.ToInt32 throw, and the
            // boxed false from an empty reply converts to 0.
            return (result == null ? -1 : Convert.ToInt32(result));
        }

        internal static long QueryLongByOptions(string url, string service, ParameterCollection options)
        {
            object result = QueryObjectByOptions(url, service, options);
            // Same rules as the int version, with -1L as the null result.
            return (result == null ? -1L : Convert.ToInt64(result));
        }

        internal static string QueryStringByOptions(string url, string service, ParameterCollection options)
        {
            object result = QueryObjectByOptions(url, service, options);
            // Returns null rather than an empty string when there is no result.
            return (result == null ? null : result.ToString());
        }

        internal static double QueryDoubleByOptions(string url, string service, ParameterCollection options)
        {
            object result = QueryObjectByOptions(url, service, options);
            return (result == null ? -1d : Convert.ToDouble(result));
        }

        internal static DateTime QueryDateTimeByOptions(string url, string service, ParameterCollection options)
        {
            object result = QueryObjectByOptions(url, service, options);
            // DateTime.MinValue stands for no result; the text form is parsed with the current
            // culture, so the server's date format must match it.
            return (result == null ? DateTime.MinValue : Convert.ToDateTime(result.ToString()));
        }

        internal static int QueryIntByDictAndOptions(string url, string service, Dictionary<string, object> parameters, ParameterCollection options)
        {
            object result = QueryObjectByDictAndOptions(url, service, parameters, options);
            // Same conversion as QueryIntByOptions, with dictionary parameters and options both
            // sent.
            return (result == null ? -1 : Convert.ToInt32(result));
        }

        internal static int QueryIntByDict(string url, string service, Dictionary<string, object> parameters)
        {
            object result = QueryObjectByDict(url, service, parameters);
            // Dictionary-only form; -1 again means a null result.
            return (result == null ? -1 : Convert.ToInt32(result));
        }

        internal static long QueryLongByDict(string url, string service, Dictionary<string, object> parameters)
        {
            object result = QueryObjectByDict(url, service, parameters);
            // Dictionary-only long query; -1L means a null result.
            return (result == null ? -1L : Convert.ToInt64(result));
        }

        internal static string QueryStringByDict(string url, string service, Dictionary<string, object> parameters)
        {
            object result = QueryObjectByDict(url, service, parameters);
            // Dictionary-only string query; null means no result.
            return (result == null ? null : result.ToString());
        }

        internal static double QueryDoubleByDict(string url, string service, Dictionary<string, object> parameters)
        {
            object result = QueryObjectByDict(url, service, parameters);
            // Dictionary-only double query; -1d means a null result.
            return (result == null ? -1d : Convert.ToDouble(result));
        }

        internal static DateTime QueryDateTimeByDict(string url, string service, Dictionary<string, object> parameters)
        {
            object result = QueryObjectByDict(url, service, parameters);
            // Dictionary-only date query; DateTime.MinValue means no result, with parsing under
            // the current culture.
            return (result == null ? DateTime.MinValue : Convert.ToDateTime(result.ToString()));
        }
        #endregion  
    }
}
