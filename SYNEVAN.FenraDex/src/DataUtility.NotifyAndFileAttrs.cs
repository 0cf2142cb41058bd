/*
 * Wraps remote service calls used around drawing files, plotting, review annotations and user
 * notifications, mostly by packing arguments into a dictionary or ParameterBuilder and returning
 * the service's int, bool, DataSet or DataTable reply. Drawing property DataSets flow through
 * GetProjectNamesFromPropertys, whose project name, specialty and code then feed the configured
 * SQL views queried by CheckAndGetSubProjectID and GetFileAttrXmlByDataID. Several calls read
 * shared static state on WebService (user id, project id), and CheckAndGetSubProjectID writes
 * WebService.s_sub_proj_id as a side effect. GetDSNotifyData post-processes each notification row,
 * using GetValue for optional columns.
 */
using System;
using System.Collections.Generic;
using System.Text;
using static SYNEVAN.FenraDex.Forms.BIMDesignPanel;
using System.Data;
using SYNEVAN.FenraDex.CADExt;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace SYNEVAN.FenraDex
{
    internal static partial class DataUtility
    {
        /// <summary>
        /// 打印套图时，判断当前账号是否可以修改本卷冊的打印设置表
        /// </summary>
        internal static bool CheckIsSpecAuthor(int specTaskid)
        {
            // Task ids below 1 return false with no server call; otherwise only a positive integer
            // reply grants the right to edit the print settings.
            if (specTaskid < 1)
                return false;

            Dictionary<string, object> ps = new Dictionary<string, object>();
            ps["userid"] = WebService.s_UserID;
            ps["specTaskid"] = specTaskid;
            return WebService.CallInt(DataService.DataServiceUrl, "PlotService.GetPlotSheetPrintAuthority", ps) > 0;
        }

        /// <summary>
        /// Same pattern as the author check: ids below 1 give false with no call, and the file
        /// service's integer reply is true only when positive.
        /// </summary>
        internal static bool CheckLatestIsUploading(int bimfileid)
        {
            if (bimfileid < 1)
                return false;

            Dictionary<string, object> ps = new Dictionary<string, object>();
            ps["bimfileid"] = bimfileid;
            return WebService.CallInt(FileService.FileServiceUrl, "CheckLatestIsUploading", ps) > 0;
        }

        /// <summary>
        /// 批量更新校审意见批注的坐标位置
        /// </summary>
        internal static int UpdateEChecksPosition(int workitemid, List<Dictionary<string, object>> updateChecks)
        {
            // Every update dictionary must hold an "echeckid" key, or the indexer throws; the
            // whole dictionary, including that id, is also stored as JSON in the "check" column,
            // and the table itself is serialized into a single "checks" parameter.
            DataTable table = new DataTable();
            table.Columns.Add("echeckid", typeof(string));
            table.Columns.Add("check", typeof(string));
            foreach (var echeck in updateChecks)
            {
                DataRow row = table.NewRow();
                row["echeckid"] = echeck["echeckid"];
                row["check"] = JsonUtil.SerializeObject(echeck);//JSON字符数据
                table.Rows.Add(row);
            }

            Dictionary<string, object> ps = new Dictionary<string, object>();
            ps["workitemid"] = workitemid;
            ps["checks"] = JsonUtil.SerializeObject(table);
            // Returns the service's integer reply unchanged; an empty list still makes the call,
            // with an empty table.
            return WebService.CallInt(CheckService.CheckServiceUrl, "BIM.CheckServcie.UpdateEChecksPosition", ps);
        }

        /// <summary>
        /// 从图纸属性值中获取公司、专业、工程名
        /// </summary>
        public static void GetProjectNamesFromPropertys(DataSet dsPropertys, out string prjName, out string proj_name, out string prjCode, out string specName)
        {
            // Outputs start as null so any property absent from the table stays null; for each
            // name only the first matching row of Tables[0] is used.
            prjName = null;
            proj_name = null;
            prjCode = null;
            specName = null;
            DataRow[] foundRows = dsPropertys.Tables[0].Select("属性名='工程名'");
            if (foundRows.Length > 0)
                prjName = foundRows[0]["属性值"].ToString();

            foundRows = dsPropertys.Tables[0].Select("属性名='专业'");
            if (foundRows.Length > 0)
                proj_name = foundRows[0]["属性值"].ToString();

            foundRows = dsPropertys.Tables[0].Select("属性名='出图人'");
            if (foundRows.Length > 0)
                specName = foundRows[0]["属性值"].ToString();

            foundRows = dsPropertys.Tables[0].Select("属性名='工程编号'");
            if (foundRows.Length > 0)
                prjCode = foundRows[0]["属性值"].ToString();

            //工作包在支持每个专业编号不同之后，工程编号要取专业编号对应的小编号
            if (string.IsNullOrEmpty(prjCode))
            {
                // Only reached when 工程编号 is missing or empty; the code is then parsed out of the
                // drawing-number values instead.
                foundRows = dsPropertys.Tables[0].Select("属性名='图号'");
                if (foundRows.Length > 0)
                {
                    // The specName read from 出图人 is placed between two copies of the same
                    // condition constant; a null specName simply concatenates as empty.
                    var dsPrjInfo = DataService.OpenDataView(BIMConfig.BIM_Project_View_CommonProjects,
                        BIMConfig.BIM_Project_View_CommonProjects_SpecOwner_Condition + specName + BIMConfig.BIM_Project_View_CommonProjects_SpecOwner_Condition);
                    foreach (DataRow row in foundRows)
                    {
                        string fileName = row["属性值"].ToString();
                        // Example: "ABC.P123_01.dwg" has its first dot at 3 and last at 11, so
                        // Substring(4, 7) yields "P123_01". A value with no dot gives -1 for both
                        // and is skipped like a single-dot value.
                        int pointIndex = fileName.IndexOf(".");
                        int lastPointIndex = fileName.LastIndexOf(".");
                        if (pointIndex == lastPointIndex) //只有一个点，不符合要求
                            continue;
                        // prjCode is overwritten on every parsable row, so when no row matches the
                        // prefix (or the view has no rows) the segment from the last parsable row
                        // is kept unstripped.
                        prjCode = fileName.Substring(pointIndex + 1, lastPointIndex - pointIndex - 1).Trim();
                        if (dsPrjInfo.Tables[0].Rows.Count > 0)
                        {
                            string prefix = dsPrjInfo.Tables[0].Rows[0]["prjprfxdigit"].ToString();
                            if (prjCode.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                            {
                                // The trims run in sequence, each once: with prefix "P", "P_-123"
                                // becomes "_-123", then "-123" after Trim('_'), then "123" after
                                // Trim('-').
                                prjCode = prjCode.Substring(prefix.Length).Trim().Trim('.').Trim('_').Trim('-');
                                break;//找到一个匹配的就停止循环
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 检查并获取结构等专业分包ID（从服务器当前ID）
        /// </summary>
        public static string CheckAndGetSubProjectID(DataSet dsPropertys)
        {
            if (dsPropertys == null)
                return null;

            // The query text comes from configuration; without it the method returns null before
            // reading any properties.
            string sql = BIMConfig.GetBIMValue("BIM.ExDrawingProperty.Select");
            if (string.IsNullOrEmpty(sql))
                return null;

            string prjName = null;
            string proj_name = null;
            string prjCode = null;
            string specName = null;
            GetProjectNamesFromPropertys(dsPropertys, out prjName, out proj_name, out prjCode, out specName);
            // Both project name and specialty are required; prjCode may still be null and is
            // passed as is.
            if (string.IsNullOrEmpty(prjName))
                return null;
            if (string.IsNullOrEmpty(proj_name))
                return null;

            string sub_proj_id = null;
            ParameterBuilder pb_globalparams = new ParameterBuilder();
            pb_globalparams.AddParameter("proj_name", proj_name);
            pb_globalparams.AddParameter("prjName", prjName);
            pb_globalparams.AddParameter("prjCode", prjCode);
            DataSet ds = DataService.OpenDataView(sql, pb_globalparams.GlobalParams);
            // Each guard protects the indexers below: no DataSet, no table, no "sub_proj_id"
            // column or no rows all leave the result null.
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Columns.Contains("sub_proj_id") && ds.Tables[0].Rows.Count > 0)
            {
                // A DBNull value converts to an empty string, so this can return "" rather than
                // null.
                sub_proj_id = ds.Tables[0].Rows[0]["sub_proj_id"].ToString();
                if (!string.IsNullOrEmpty(sub_proj_id))
                {
                    // The global sub-project id is updated only for a non-empty value; otherwise
                    // the earlier value is kept.
                    WebService.s_sub_proj_id = sub_proj_id;
                }
            }
            return sub_proj_id;
        }

        /// <summary>
        /// 从图纸属性值中获取映射到OA平台的属性信息
        /// </summary>
        public static DataSet GetFileAttrXmlByDataID(DataSet dsPropertys, string specName)
        {
            // The specName argument, not the 出图人 value read from the properties (kept in
            // brefSpecName and unused), is what goes to the query.
            string sql = BIMConfig.GetBIMValue("BIM.ExDrawingFileInfo.Select");
            if (string.IsNullOrEmpty(sql))
                return null;

            string prjName = null;
            string proj_name = null;
            string prjCode = null;
            string brefSpecName = null;
            GetProjectNamesFromPropertys(dsPropertys, out prjName, out proj_name, out prjCode, out brefSpecName);
            if (string.IsNullOrEmpty(prjName))
                return null;
            if (string.IsNullOrEmpty(proj_name))
                return null;

            ParameterBuilder pb_globalparams = new ParameterBuilder();
            pb_globalparams.AddParameter("proj_name", proj_name);
            pb_globalparams.AddParameter("prjName", prjName);
            pb_globalparams.AddParameter("specName", specName);
            // spec_id comes from the current navigation node rather than from the drawing
            // properties.
            pb_globalparams.AddParameter("spec_id", ProjectMenu.CurrentNavGuid);
            pb_globalparams.AddParameter("prjCode", prjCode);
            DataSet ds = DataService.OpenDataView(sql, pb_globalparams.GlobalParams);
            // A result whose first table has columns but no rows is still returned; only a missing
            // or column-less table becomes null.
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Columns.Count > 0)
            {
                return ds;
            }
            return null;
        }

        /// <summary>
        /// 通过OA系统附件编号直接获取OA附件的文件。
        /// </summary>
        public static DataSet GetSysFiles(string affixids)
        {
            // The affix id string is sent exactly as given, in whatever list format the caller
            // built.
            Dictionary<string, object> ps = new Dictionary<string, object>();
            ps["affixids"] = affixids;
            return WebService.CallDataSet(FileService.FileServiceUrl, "GetFilesByAffixIDs", ps);
        }

        public static DataSet GetDigitalPlotDrawingInfo(int specTaskID, string moduleGuid, string templateID)
        {
            ParameterBuilder pb = new ParameterBuilder();
            // Non-positive task ids are normalised to -1 before sending.
            pb.AddParameter("specTaskID", specTaskID > 0 ? specTaskID : -1);
            pb.AddParameter("moduleGuid", moduleGuid);
            pb.AddParameter("userid", WebService.s_UserID);
            pb.AddParameter("templateID", templateID);

            return WebService.CallDataSet(DataService.DataServiceUrl, "BIM.IDigitalPlot.GetDigitalPlotDrawingInfo", pb);
        }
        public static DataSet GetDigitalPlotTaskInfo(ParameterBuilder pb_globalparams)
        {
            Dictionary<string, object> ps = new Dictionary<string, object>();
            // Unlike the two sibling digital plot calls, the global parameters are serialized to
            // one JSON string parameter instead of passing the builder itself.
            ps["pb_globalparams"] = JsonUtil.SerializeObject(pb_globalparams.GlobalParams);

            return WebService.CallDataSet(DataService.DataServiceUrl, "BIM.IDigitalPlot.GetDigitalPlotTaskInfo", ps);
        }
        public static DataSet GetDigitalPlotFileAttrXml(int specTaskID, string moduleGuid)
        {
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("specTaskID", specTaskID > 0 ? specTaskID : -1);
            pb.AddParameter("moduleGuid", moduleGuid);
            pb.AddParameter("userid", WebService.s_UserID);
            return WebService.CallDataSet(DataService.DataServiceUrl, "BIM.IDigitalPlot.GetDigitalPlotFileAttrXml", pb);
        }
        public static void AddUpgradeLog(long currVersion, long newVersion, string logText)
        {
            // Host name, CAD name and both versions (as strings) go with the log text; any failure
            // is written to Log and swallowed, so callers never see an exception.
            try
            {
                Dictionary<string, object> ps = new Dictionary<string, object>();
                ps["hostname"] = System.Net.Dns.GetHostName();
                ps["cadname"] = CADExt.CadUtility.GetCadName();
                ps["currversion"] = currVersion.ToString();
                ps["newVersion"] = newVersion.ToString();
                ps["logtext"] = logText;
                WebService.CallBool(FileService.FileServiceUrl, "BIM.LogService.AddUpgradeLog", ps);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Copies every extra entry into ps, overwriting keys that already exist; if either
        /// dictionary is null nothing happens.
        /// </summary>
        public static void AppendExtParams(Dictionary<string, object> ps, Dictionary<string, object> ext_ps)
        {
            if (ext_ps != null && ps != null)
            {
                foreach (string key in ext_ps.Keys)
                {
                    ps[key] = ext_ps[key];
                }
            }
        }

        public static void AddShareDiskFileSaveLog(DesignNodeTag fileNodeTag, string dwgFilePath)
        {
            try
            {
                // A path to a file that does not exist logs nothing and returns silently.
                System.IO.FileInfo fi = new System.IO.FileInfo(dwgFilePath);
                if (!fi.Exists)
                {
                    return;
                }
                ParameterBuilder pb = new ParameterBuilder();
                pb.AddParameter("prjid", WebService.s_Proj_id);
                pb.AddParameter("filename", fi.Name);
                pb.AddParameter("filesize", fi.Length);
                // With a node tag the save is identified by its task id and file id; without one
                // the raw local path is sent instead.
                if (fileNodeTag != null)
                {
                    pb.AddParameter("ndtaskid", fileNodeTag.FileDataRow["NDTaskID"]);
                    pb.AddParameter("fileid", fileNodeTag.GetFileID());
                }
                else
                {
                    pb.AddParameter("filepath", dwgFilePath);
                }
                WebService.CallBool(DataService.DataServiceUrl, "BIM.UploadStatService.AddFileSaveLog3", pb);
            }
            catch (Exception ex)
            {
                // Errors from file access or the service call are logged and swallowed.
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Returns the first table of the reply, or null when the reply is empty or the call
        /// throws.
        /// </summary>
        public static DataTable GetDrawingCustomPropertyValues(int taskid, int catalogid, int fileid, int serialNum, string templateid)
        {
            try
            {
                Dictionary<string, object> ps = new Dictionary<string, object>();
                ps["proj_id"] = WebService.s_Proj_id;
                ps["catalogid"] = catalogid;
                ps["taskid"] = taskid;
                ps["fileid"] = fileid;
                ps["templateid"] = templateid;
                ps["serialNum"] = serialNum;
                DataSet ds = WebService.CallDataSet(DataService.DataServiceUrl, "BIM.IDrawingProperty.GetDrawingCustomPropertyValues", ps);
                if (ds != null && ds.Tables.Count > 0)
                {
                    return ds.Tables[0];
                }
                return null;
            }
            catch (Exception ex)
            {
                Log.Write(ex);

                return null;
            }
        }

        /// <summary>
        /// Defaults to the first page (index 0) with 100 rows.
        /// </summary>
        public static DataTable GetDSNotifyData(int notifyType, string searchText)
        {
            return GetDSNotifyData(notifyType, searchText, 0, 100);
        }

        public static DataTable GetDSNotifyData(int notifyType, string searchText, int pageInedx, int pageSize)
        {
            Dictionary<string, object> dd_setting_ps = new Dictionary<string, object>();
            dd_setting_ps["searchText"] = searchText;
            dd_setting_ps["userNotifyType"] = notifyType;
            dd_setting_ps["pageindex"] = pageInedx;
            dd_setting_ps["pageSize"] = pageSize;
            // The reply table is used without a null check, and two computed columns are added to
            // it for the display text and attachment ids.
            DataTable userNotifyTable = WebService.CallDataTable(DataService.UserAPIServiceUrl, "GetUserNotifies", dd_setting_ps);
            userNotifyTable.Columns.Add("FlatContent");//替换掉图片后的纯文本
            userNotifyTable.Columns.Add("ImageFileIDs");
            foreach (DataRow userNotifyDataRow in userNotifyTable.Rows)
            {
                string dateStr = GetValue(userNotifyDataRow, "NTCreateTime");
                if (!string.IsNullOrEmpty(dateStr))
                {
                    // The creation time is rewritten in place as a year/month/day hour/minute
                    // string; Convert.ToDateTime uses the current culture, and unparseable text
                    // throws.
                    userNotifyDataRow["NTCreateTime"] = Convert.ToDateTime(dateStr).ToString("yyyy年MM月dd日 HH点mm分");
                }

                // The NTContext column is read directly, so it must exist; affix markers are
                // stripped from this copy below.
                string context = userNotifyDataRow["NTContext"].ToString();
                DataTable noteAffixTable = userNotifyDataRow["NoteAffixDataTable"] as DataTable;
                if (noteAffixTable != null)
                {
                    List<string> images = new List<string>();//图片
                    List<string> audios = new List<string>();//音频
                    foreach (System.Data.DataRow affixRow in noteAffixTable.Rows)
                    {
                        string affixID = affixRow["affixID"].ToString();
                        // Attachments flagged isImage go to the image list; every other attachment
                        // is treated as audio.
                        if (Convert.ToBoolean(affixRow["isImage"]))
                        {
                            images.Add(affixID);
                        }
                        else
                        {
                            audios.Add(affixID);
                        }
                        // Each attachment's marker, the upload prefix plus its id, is removed from
                        // the text whether it is an image or audio.
                        context = context.Replace(DataService.UploadFile_RichText_ID_Prex + affixID, "");
                    }
                    // FlatContent and ImageFileIDs are filled only for rows that carry an
                    // attachment table; other rows keep DBNull in both.
                    userNotifyDataRow["FlatContent"] = context;
                    // Builds comma-separated object fragments, audio first and then rich-text
                    // images, each holding the Join result inside a single pair of quotes; the
                    // fragments are not wrapped in array brackets.
                    StringBuilder imgBuilder = new StringBuilder();
                    if (audios.Count > 0)
                    {
                        imgBuilder.Append("{");
                        imgBuilder.Append(string.Format("\"Type\":\"Audio\",\"FileIDs\":[\"{0}\"]", Join(audios)));
                        imgBuilder.Append("}");
                    }
                    if (images.Count > 0)
                    {
                        if (imgBuilder.Length > 0)
                        {
                            imgBuilder.Append(",");
                        }
                        imgBuilder.Append("{");
                        imgBuilder.Append(string.Format("\"Type\":\"RichText\",\"FileIDs\":[\"{0}\"]", Join(images)));
                        imgBuilder.Append("}");
                    }
                    userNotifyDataRow["ImageFileIDs"] = imgBuilder.ToString();
                }
            }
            return userNotifyTable;
        }

        /// <summary>
        /// Returns null for a null row or a missing column, and "" for a DBNull value.
        /// </summary>
        public static string GetValue(DataRow row, string columnName)
        {
            if (row == null)
            {
                return null;
            }
            return row.Table.Columns.Contains(columnName) ? row[columnName].ToString() : null;
        }

        public static DataSet GetDependsTaskSpaces(string taskid, string prjguid)
        {
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("taskid", taskid);
            pb.AddParameter("prjguid", prjguid);
            // The view and its condition are passed by configured name, with task id and project
            // guid as the query parameters.
            return DataService.OpenDataView("NBIM.View.SubDrawProjectsInfo", "NBIM.View.SubDrawProjectsInfo_Code_Condition", pb.GlobalParams);
        }

    }
}
