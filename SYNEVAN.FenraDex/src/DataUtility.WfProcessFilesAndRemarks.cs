/*
 * Wraps remote service calls for workflow process files, print settings, catalog trees, workflow
 * items, file metadata, replacement remarks and seal dictionaries. Each wrapper packs its
 * arguments into a ParameterBuilder or a dictionary of named values, calls a data, file or check
 * service endpoint through WebService, and turns the reply into a DataSet, a first DataRow, a
 * bool, an int or a string. The block print settings DataSet is cached in a static field after the
 * first non-null reply and reused by later lookups. Replacement remarks are meant to flow through
 * CreateReplaceDwgRemark, then AddReplaceDwgRemark, then SaveReplaceDwgRemark.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using SYNEVAN.FenraDex.Forms;
using System.Windows.Forms;


namespace SYNEVAN.FenraDex
{
    static partial class DataUtility
    {
        /// <summary>
        /// 通用的将图档文件增加到工作库的处理函数
        /// 这些信息通用属性字段包括：
        /// prjguid
        /// fileguid
        /// filename
        /// fileabstract
        /// noupload
        /// fileversionno
        /// editdate
        /// editor
        /// isnewest
        /// newesttime
        /// isone
        /// enablereleasetime
        /// destcatalogid_old
        /// dataentity
        /// linkfileid
        /// linkfileversionno
        /// linkfileabstract
        /// specname/FileClassName
        /// origname
        /// dgn_filename
        /// isrefed
        /// ref_filename
        /// createtime
        /// modifytime
        /// logtime
        /// fileattrxml
        /// attrxml
        /// disabledfileids
        /// destcatalogid
        /// updateversion
        /// zipfileguid
        /// zipordwg
        /// sourcedwg
        /// sourcedwg_dir
        /// catalogid
        /// runonce
        /// attrxml2
        /// patharc
        /// zipperm
        /// zipfileversionno
        /// pltaffixid
        /// viewpic
        /// ext
        /// </summary>
        /// <param name="dataEntity"></param>
        /// <param name="destFullPath"></param>
        /// <param name="destCatalogID"></param>
        /// <param name="linkFileID"></param>
        /// <param name="linkFileVersionNo"></param>
        /// <param name="linkFileAbstract"></param>
        /// <param name="zipAffixID"></param>
        /// <param name="specName"></param>
        /// <param name="pltaffixid"></param>
        /// <param name="viewpic"></param>
        /// <param name="blockname"></param>
        /// <param name="filename"></param>
        /// <param name="catalogid"></param>
        /// <param name="disabledFileIds"></param>
        /// <param name="disabledVersions"></param>
        /// <param name="extFieldValues">用于扩展属性字段</param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        internal static int AddWfProcessFiles(string dataEntity,
            string destFullPath,
            int destCatalogID,
            int linkFileID,
            int linkFileVersionNo,
            string linkFileAbstract,
            string zipAffixID,
            string specName,
            string pltaffixid,
            string viewpic,
            string blockname,
            string filename,
            int catalogid,
            List<string> disabledFileIds,
            List<string> disabledVersions,
            Dictionary<string, object> extFieldValues,
            ref string errorMessage)
        {
            // The project guid comes from the open project panel; when no panel instance exists,
            // null is sent and the service gets no project context.
            string prjguid = BIMProjectPanel.Instance == null ? null : BIMProjectPanel.Instance.PrjInitInfo.PrjGuid;

            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("userid", WebService.s_UserID);
            pb.AddParameter("prjguid", prjguid);
            pb.AddParameter("dataEntity", dataEntity);
            pb.AddParameter("destpath", destFullPath);
            pb.AddParameter("destcatalogid", destCatalogID);
            pb.AddParameter("linkfileid", linkFileID);
            pb.AddParameter("linkfileversionno", linkFileVersionNo);
            pb.AddParameter("linkfileabstract", linkFileAbstract);
            pb.AddParameter("specname", specName);
            // An empty attachment id is sent as null rather than an empty string, so the service
            // sees "no attachment" in both cases; the plot attachment id on the next line is
            // treated the same way.
            pb.AddParameter("zipaffixid", string.IsNullOrEmpty(zipAffixID) ? null : zipAffixID);
            pb.AddParameter("pltaffixid", string.IsNullOrEmpty(pltaffixid) ? null : pltaffixid);
            pb.AddParameter("viewpic", viewpic);
            pb.AddParameter("blockname", blockname);
            pb.AddParameter("filename", filename);
            pb.AddParameter("catalogid", catalogid);
            // The extension is taken from the file name itself, e.g. "plan.dwg" gives ".dwg", and
            // a name without a dot gives an empty string; a null or empty name sends null.
            pb.AddParameter("ext", string.IsNullOrEmpty(filename) ? null : System.IO.Path.GetExtension(filename));
            // The disabled id and version lists are only added when they hold at least one entry,
            // so an empty list and a null list both leave the parameter out.
            if (disabledFileIds != null && disabledFileIds.Count > 0)
            {
                pb.AddParameter("disabledfileids", Join(disabledFileIds.ToArray()));
            }
            if (disabledVersions != null && disabledVersions.Count > 0)
            {
                pb.AddParameter("disabledversionnos", DataUtility.Join(disabledVersions.ToArray()));
            }
            // Extra fields are added after all the fixed parameters under their own keys, which
            // lets callers pass service columns this signature does not name.
            if (extFieldValues != null && extFieldValues.Count > 0)
            {
                foreach (var kv in extFieldValues)
                {
                    pb.AddParameter(kv.Key, kv.Value);
                }
            }
            var result = WebService.CallObject(DataService.DataServiceUrl, "AddWfProcessFiles", pb);
            // The service reply is converted to an int, so a null reply yields 0 and a non-numeric
            // reply throws.
            return Convert.ToInt32(result);
        }

        /// <summary>
        /// Asks the data service to remove the workflow file record matched by data entity and PDF
        /// file name, and returns the service's bool answer unchanged.
        /// </summary>
        internal static bool DeleteWfProcessFile(string dataEntity, string pdfFileName)
        {
            var dic = new Dictionary<string, object>();
            dic["dataEntity"] = dataEntity;
            dic["pdffilename"] = pdfFileName;
            return WebService.CallBool(DataService.DataServiceUrl, "DeleteWfProcessFile", dic);
        }

        /// <summary>
        /// 存在WfProcessFile的记录
        /// </summary>
        /// <param name="dataEntity"></param>
        /// <param name="pdfFileName"></param>
        /// <returns></returns>
        internal static bool ExistsWfProcessFile(string dataEntity, string pdfFileName)
        {
            var dic = new Dictionary<string, object>();
            dic["dataEntity"] = dataEntity;
            dic["pdffilename"] = pdfFileName;
            var ro = WebService.CallInt(DataService.DataServiceUrl, "ExistsWfProcessFile", dic);
            // The count-style reply is treated as a flag: any value above zero means the record
            // exists, and zero or a negative value means it does not.
            return Convert.ToInt32(ro) > 0;
        }

        /// <summary>
        /// 取打印机配置表
        /// </summary>
        /// <returns></returns>
        internal static DataSet GetBlockPrintSettings(ref string errorMessage)
        {
            // The settings are fetched only once and kept in a static field. If the service
            // returns null, nothing is cached and the next call asks again.
            if (s_BlockPrintSettings == null)
            {
                ParameterBuilder pb = new ParameterBuilder();
                s_BlockPrintSettings = WebService.CallDataSet(DataService.DataServiceUrl, "GetBlockPrintSettings", pb);
            }
            return s_BlockPrintSettings;
        }
        /// <summary>
        /// 取图幅页面设置供打印时使用
        /// </summary>
        /// <param name="dr_dwg"></param>
        /// <param name="printerName"></param>
        /// <returns></returns>
        internal static DataRow GetBlockPrintSetting(DataRow dr_dwg, string printerName)
        {
            string errmsg = null;
            string blockName = dr_dwg["BlockName"].ToString();
            // When the drawing row has no PageSize column, the lookup falls back to "A3"; a column
            // that exists but holds DBNull gives an empty page size instead.
            string pageSize = dr_dwg.Table.Columns.Contains("PageSize") ? dr_dwg["PageSize"].ToString() : "A3";

            DataSet ds = GetBlockPrintSettings(ref errmsg);
            if (ds == null) return null;

            // Single quotes are doubled because the values are placed inside DataTable filter
            // string literals, e.g. block name "A'1" becomes 'A''1'. Rows with an empty BlockName
            // act as page-size defaults that match any block.
            string filter = string.Format("PrinterPrepared=1 AND PageSize='{0}' AND (BlockName = '{1}' OR BlockName='')", pageSize.Replace("'", "''"), blockName.Replace("'", "''"));
            if (!string.IsNullOrEmpty(printerName))//如果指定了打印机名称
            {
                // Without a printer name, rows for every printer pass the filter, and the first
                // one after sorting is used.
                filter += string.Format(" AND PrinterName='{0}'", printerName.Replace("'", "''"));
            }

            // Sorting BlockName descending puts a row naming this exact block ahead of the
            // empty-name default rows, because any non-empty name sorts after ''. The first row is
            // therefore the most specific match.
            DataRow[] rows = ds.Tables[0].Select(filter, "BlockName DESC");
            return (rows != null && rows.Length > 0) ? rows[0] : null;
        }

        /// <summary>
        /// 多标签图面打开时取构件树根目录节点   
        /// </summary>
        /// <param name="prjGuid"></param>
        /// <param name="catalogType"></param>
        /// <param name="userID"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        internal static DataSet GetMultiTabRootCatalogNodes(string prjGuid, int catalogType, string userID, string bizGuid, ref string errorMessage)
        {
            // All arguments are forwarded unchanged; errorMessage is not written here.
            ParameterBuilder pm = new ParameterBuilder();
            pm.AddParameter("prjguid", prjGuid);
            pm.AddParameter("userid", userID);
            pm.AddParameter("business_guid", bizGuid);
            pm.AddParameter("catalogtype", catalogType);
            return WebService.CallDataSet(DataService.DataServiceUrl, "GetMultiTabRootCatalogNodes", pm);
        }
        /// <summary>
        /// 多标签图面上下切换时取子节点的树型列表
        /// </summary>
        /// <param name="prjGuid"></param>
        /// <param name="userID"></param>
        /// <param name="catalogID"></param>
        /// <param name="pageID"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        internal static DataSet GetMultiTabChildrenCatalogNodes(string prjGuid, string userID, string bizGuid, int catalogID, int pageID, ref string errorMessage)
        {
            // Passes the catalog and page ids with the user and business context so the service
            // returns the child nodes for that tab page.
            ParameterBuilder pm = new ParameterBuilder();
            pm.AddParameter("prjguid", prjGuid);
            pm.AddParameter("catalogid", catalogID);
            pm.AddParameter("userid", userID);
            pm.AddParameter("pageid", pageID);
            pm.AddParameter("business_guid", bizGuid);
            return WebService.CallDataSet(DataService.DataServiceUrl, "GetMultiTabChildrenCatalogNodes", pm);
        }

        internal static DataSet GetModuleInfo(string moduleid)
        {
            ParameterBuilder pm = new ParameterBuilder();
            pm.AddParameter("moduleid", moduleid);
            return WebService.CallDataSet(DataService.DataServiceUrl, "GetModuleInfo", pm);
        }

        internal static DataRow GetArchBorrowModule(string pmoduleid)
        {
            ParameterBuilder pm = new ParameterBuilder();
            pm.AddParameter("pmoduleid", pmoduleid);
            var ds= WebService.CallDataSet(DataService.DataServiceUrl, "GetArchBorrowModule", pm);
            // Only the first row of the first table is returned. An empty table yields null, and a
            // null DataSet is not checked here.
            return ds.Tables[0].Rows.Count>0? ds.Tables[0].Rows[0] : null;
        }

        /// <summary>
        /// 取bim扩展要素及其列表
        /// </summary>
        /// <param name="orguid"></param>
        /// <returns></returns>
        internal static Dictionary<string, DataRow> GetEpsBimElements(string orguid)
        {
            // Each BIM element row is indexed by its "code" column. A code that appears twice
            // keeps the later row, and keys are compared case-sensitively.
            var dwg_bimelement_cls = new Dictionary<string, DataRow>();
            var pm = new ParameterBuilder();
            pm.AddParameter("orguid", orguid);
            var ds = WebService.CallDataSet(DataService.DataServiceUrl, "GetEpsBimElements", pm);
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                var code = dr["code"].ToString();
                dwg_bimelement_cls[code] = dr;
            }
            return dwg_bimelement_cls;
        }

        /// <summary>
        /// 取BIM要素编码Prefix列表
        /// </summary>
        /// <param name="orguid"></param>
        /// <returns></returns>
        internal static DataSet GetEpsBimElementPrefixs(string orguid)
        {
            var pm = new ParameterBuilder();
            pm.AddParameter("orguid", orguid);
            return WebService.CallDataSet(DataService.DataServiceUrl, "GetEpsBimElementPrefixs", pm);
        }
        
        internal static DataSet GetWfInstance(int workitemid)
        {
            var pm = new ParameterBuilder();
            pm.AddParameter("workitemid", workitemid);
            return WebService.CallDataSet(DataService.DataServiceUrl, "GetWfInstance", pm);
        }

        internal static DataSet GetWorkItems(int WfInstanceID)
        {
            var pm = new ParameterBuilder();
            pm.AddParameter("wfinstanceid", WfInstanceID);
            return WebService.CallDataSet(DataService.DataServiceUrl, "GetWorkItems", pm);
        }

        internal static DataSet GetWorkItem(int workitemid)
        {
            var pm = new ParameterBuilder();
            pm.AddParameter("workitemid", workitemid);
            // This call goes to the check service, not the data service used by most wrappers in
            // this class.
            return WebService.CallDataSet(CheckService.CheckServiceUrl, "GetWorkItem", pm);
        }
        internal static DataRow GetWorkItem2(int workitemid)
        {
            var ds = GetWorkItem(workitemid);
            // Returns the work item's first row, or null when the check service returns an empty
            // first table.
            return ds.Tables[0].Rows.Count > 0 ? ds.Tables[0].Rows[0] : null;
        }
        internal static int GetWfInstanceID(int workitemid)
        {
            // The instance id is read through FlowService rather than the check-service
            // GetWorkItem above. A null DataSet or an empty first table gives -1.
            var ds = FlowService.GetWorkItem(workitemid);
            if (ds == null || ds.Tables[0].Rows.Count == 0) return -1;
            return Convert.ToInt32(ds.Tables[0].Rows[0]["WfInstanceID"]);
        }

        /// <summary>
        /// 取当前所在流程模块
        /// </summary>
        /// <returns></returns>
        internal static DataSet GetModule(string moduleid)
        {
            // Delegates to GetModuleInfo with the same module id, so both return the same DataSet.
            return GetModuleInfo(moduleid);
        }

        /// <summary>
        /// 创建公共的图档替换记录表
        /// </summary>
        /// <returns></returns>
        internal static DataTable CreateReplaceDwgRemark()
        {
            // Columns added by name only are typed as string, so fileid is stored and compared as
            // text.
            var dt = new DataTable();
            dt.Columns.Add("fileid");
            dt.Columns.Add("filename");
            dt.Columns.Add("remark");
            return dt;
        }

        internal static bool ExistReplaceDwgRemark(DataTable dt, int fileid)
        {
            // Because fileid is a string column, the id is quoted in the filter, e.g. 42 becomes
            // fileid='42'.
            var res = dt.Select("fileid='" + fileid.ToString() + "' ");
            return res.Length != 0;
        }

        /// <summary>
        /// 增加图档替换记录
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="fileid"></param>
        /// <param name="remark"></param>
        internal static DataTable AddReplaceDwgRemark(DataTable dt, int fileid, string filename, string remark)
        {
            DataRow dr;
            var oldRow = dt.Select("fileid='" + fileid.ToString() + "' ");
            // A file id that is already present leaves the table untouched, so the first remark
            // recorded for a file wins and later ones are dropped.
            if (oldRow.Length > 0) return dt;
            dr = dt.NewRow();
            // The int id is stored as its text form in the string column, which matches the quoted
            // filter used on lookup.
            dr["fileid"] = fileid;
            dr["filename"] = filename;
            dr["remark"] = remark;
            dt.Rows.Add(dr);
            return dt;
        }

        /// <summary>
        /// 保存图档替换记录
        /// </summary>
        /// <param name="dr_dwg"></param>
        /// <param name="replaceDwgRemarks"></param>
        internal static void SaveReplaceDwgRemark(string to_row_guid, DataTable replaceDwgRemarks)
        {
            // Clone copies only the columns, giving an empty table with the same schema to collect
            // the rows worth sending.
            var dt = replaceDwgRemarks.Clone();
            foreach (DataRow row in replaceDwgRemarks.Rows)
            {
                var dwgFileName = row["filename"].ToString();
                // A DBNull remark turns into an empty string here, so rows without a remark are
                // skipped along with empty ones.
                if (row["remark"].ToString().Length > 0)
                {
                    dt.ImportRow(row);//有替换记录的图档才保存到服务器端
                }
            }
            // Nothing is sent when no row carries a remark. Otherwise the filtered table is
            // serialized with JsonUtil and posted under the "xml" key for the target project guid.
            if (dt.Rows.Count > 0)
            {
                var dic = new Dictionary<string, object>();
                dic["dest_prj_guid"] = to_row_guid;
                dic["xml"] = JsonUtil.SerializeObject(dt);
                WebService.CallBool(DataService.DataServiceUrl, "SaveReplaceDwgReamrk", dic);
            }
        }

        internal static DataSet GetSpecNames()
        {
            ParameterBuilder pm = new ParameterBuilder();
            return WebService.CallDataSet(DataService.DataServiceUrl, "GetSpecNames", pm);
        }

        /// <summary>
        /// 根据编目ID和图档ID获取详细信息
        /// </summary>
        /// <param name="catalogid"></param>
        /// <param name="fileid"></param>
        /// <param name="userID"></param>
        /// <param name="proj_id"></param>
        /// <returns></returns>
        internal static DataSet GetBatchUpdateDwgInfo(int catalogid, int fileid, string userID, string moduleGuid, string proj_id)
        {
            // Passes the catalog, file, module, project and user ids unchanged to the data service
            // and returns its DataSet.
            ParameterBuilder pm = new ParameterBuilder();
            pm.AddParameter("catalogid", catalogid);
            pm.AddParameter("fileid", fileid);
            pm.AddParameter("moduleguid", moduleGuid);
            pm.AddParameter("proj_id", proj_id);
            pm.AddParameter("userid", userID);
            return WebService.CallDataSet(DataService.DataServiceUrl, "GetBatchUpdateDwgInfo", pm);
          
        }

        #region 拆图

        /// <summary>
        /// 增加拆图对应关系
        /// </summary>
        /// <param name="blockRow"></param>
        /// <param name="dr_dwg"></param>
        /// <param name="errmsg"></param>
        /// <returns></returns>
        internal static bool AddSplitDrawinginfo(string affixid, int bimfileid, string filename, DataRow blockRow, string dataEntity)
        {
            // The box values are read before the try block, so a missing column or a value that is
            // not a double[] fails here and is not caught below.
            var bbox = blockRow["Blockbox"] as double[];
            var bboxsize = blockRow["BBoxSize"] as double[];
            // Width and height are absolute differences between the BBoxSize point and the
            // Blockbox origin. For example, origin (100, 50) and BBoxSize (520, 347) give width
            // 420 and height 297.
            var width = Math.Abs(bboxsize[0] - bbox[0]);
            var height = Math.Abs(bboxsize[1] - bbox[1]);

            ParameterBuilder pm = new ParameterBuilder();
            pm.AddParameter("affixid", affixid);
            pm.AddParameter("bimfileid", bimfileid);
            pm.AddParameter("filename", filename);
            pm.AddParameter("blockname", blockRow["BlockName"]);
            pm.AddParameter("width", width);
            pm.AddParameter("height", height);
            // The Blockbox point is also sent as the drawing origin.
            pm.AddParameter("originx", bbox[0]);
            pm.AddParameter("originy", bbox[1]);
            pm.AddParameter("held_dataentity", dataEntity);

            StringBuilder sErrorDescription = new StringBuilder();
            // Only the service call is guarded: any exception it throws is logged and reported as
            // false.
            try
            {
                return WebService.CallBool(DataService.DataServiceUrl, "AddSplitDrawinginfo", pm);
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                return false;
            }
        }

        #endregion

        internal static string GetFileType(string affixid)
        {
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("affixid", affixid);
            // The file type comes from the file service; a null reply is passed back as null.
            var obj = WebService.CallObject(FileService.FileServiceUrl, "GetFileType", pb);
            return obj == null ? null : obj.ToString();
        }

        internal static string GetFileTime(string affixid, string format)
        {
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("affixid", affixid);
            // A null reply returns null before any formatting is tried.
            var ro = WebService.CallObject(FileService.FileServiceUrl, "GetFileTime", pb);

            if (ro == null) return null;

            if (string.IsNullOrEmpty(format))
            {
                return ro.ToString();
            }
            else
            {
                // The reply is parsed with the current culture and reformatted, e.g. format
                // "yyyy-MM-dd" gives only the date part. A reply that does not parse throws a
                // FormatException.
                return DateTime.Parse(ro.ToString()).ToString(format);
            }
        }

        /// <summary>
        /// 下载指定文件的历史版本
        /// </summary>
        /// <param name="fileid"></param>
        /// <returns></returns>
        internal static DataSet GetFileHistoryVersion(int fileid)
        {
            ParameterBuilder pm = new ParameterBuilder();
            pm.AddParameter("fileid", fileid);
            // Sends only the file id to the file service and returns its history version DataSet.
            return WebService.CallDataSet(FileService.FileServiceUrl, "GetFileHistoryVersion", pm);
        }

        internal static DataSet GetFileHistoryVersion2(int fileid)
        {
            var pm = new ParameterBuilder();
            pm.AddParameter("fileid", fileid);
            // Same request as GetFileHistoryVersion, but sent to the GetFileHistoryVersion2
            // endpoint of the file service.
            return WebService.CallDataSet(FileService.FileServiceUrl, "GetFileHistoryVersion2", pm);
        }

        /// <summary>
        /// 获取服务器的当前时间
        /// </summary>
        /// <returns></returns>
        internal static string GetServerTimeStr()
        {
            var dic = new Dictionary<string, object>();
            object obj = WebService.CallObject(DataService.DataServiceUrl, "GetServerTime", dic);
            // When the service gives no value, the local clock is used, so callers still get a
            // time string that may differ from the server.
            return obj==null? DateTime.Now.ToString() : obj.ToString();
        }

        internal static DateTime GetServerTime()
        {
            // Parses the string from GetServerTimeStr with the current culture, so it relies on
            // that text being readable as a date under the local settings.
            return DateTime.Parse(GetServerTimeStr());
        }

        /// <summary>
        /// 取自动下载的文件清单
        /// </summary>
        /// <param name="logtime"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        internal static DataSet GetLatestFileLogs(string logtime, string action, int catalogtype)
        {
            // Sends the action, last log time and catalog type so the service lists the file logs
            // to download automatically.
            ParameterBuilder pm = new ParameterBuilder();
            pm.AddParameter("action", action);
            pm.AddParameter("logtime", logtime);
            pm.AddParameter("catalogtype", catalogtype);
            return WebService.CallDataSet(DataService.DataServiceUrl, "GetLatestFileLogs", pm);
        }

        /// <summary>
        /// 取图幅其它信息比例关系参考表和取指定节点的其它信息比例关系参考表
        /// </summary>
        /// <param name="getCondition"></param>
        /// <returns></returns>
        internal static DataSet GetOrtherSpecs(bool getCondition, int catalogID, int fileid, int schedulePlanSubID, string sopvalue)
        {
            // The flag only picks which endpoint is called. Both endpoints receive the same
            // catalog, file, schedule and SOP parameters.
            var d = getCondition ? "GetOrtherSpecs2" : "GetOrtherSpecs";
            var pm = new ParameterBuilder();
            pm.AddParameter("catalogid", catalogID);
            pm.AddParameter("fileid", fileid);
            pm.AddParameter("scheduleplansubid", schedulePlanSubID);
            // An empty SOP value is sent as null, as with the optional ids in AddWfProcessFiles.
            pm.AddParameter("SOPvalue", string.IsNullOrEmpty(sopvalue) ? null : sopvalue);
            return WebService.CallDataSet(DataService.DataServiceUrl, d, pm);
        }

        /// <summary>
        /// 取本地印章字典数据集
        /// </summary>
        /// <returns></returns>
        internal static DataSet GetSealsDic()
        {
            // Any failure in the call is swallowed, and callers get null, the same result as a
            // null DataSet.
            try
            {
                ParameterBuilder pm = new ParameterBuilder();
                return WebService.CallDataSet(DataService.DataServiceUrl, "GetSealsDic", pm);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 系统印章字典中是否存在指定印章
        /// </summary>
        /// <param name="sealid"></param>
        /// <returns></returns>
        internal static bool ExistSealDic(string sealid)
        {
            ParameterBuilder pm = new ParameterBuilder();
            pm.AddParameter("sealid", sealid);
            var ro = WebService.CallObject(DataService.DataServiceUrl, "ExistSealDic", pm);
            // Convert.ToInt32 turns a null reply into 0, so a missing answer reads as "seal not
            // present".
            return Convert.ToInt32(ro) > 0;
        }
        /// <summary>
        /// 属性属典中是否存在指定印章
        /// </summary>
        /// <param name="sealid"></param>
        /// <returns></returns>
        internal static bool ExistSealInPropertyDic(string sealid)
        {
            ParameterBuilder pm = new ParameterBuilder();
            pm.AddParameter("sealid", sealid);
            var ro = WebService.CallObject(DataService.DataServiceUrl, "ExistSealInPropertyDic", pm);
            // A reply above zero means the seal exists in the property dictionary; a null reply
            // converts to 0 and reads as absent.
            return Convert.ToInt32(ro) > 0;
        }

        internal static void DeleteSealDic(string sealid)
        {
            ParameterBuilder pm = new ParameterBuilder();
            pm.AddParameter("sealid", sealid);
            // The bool result of the delete is discarded, so callers cannot tell whether a row was
            // removed.
            WebService.CallBool(DataService.DataServiceUrl, "DeleteSealDic", pm);
        }
        
        internal static void SaveSealInPropertyDic(string sealid, string sealname)
        {
            try
            {
                // The same parameter set, seal id plus name, is used for whichever of the two
                // calls is chosen below.
                ParameterBuilder pm = new ParameterBuilder();
                pm.AddParameter("sealid", sealid);
                pm.AddParameter("sealname", sealname);
                // Checking first makes the save an upsert: an existing seal has its name updated,
                // otherwise a new entry is inserted. This takes two service calls, and the entry
                // could change between them.
                if (ExistSealInPropertyDic(sealid))
                {
                    WebService.CallBool(DataService.DataServiceUrl, "UpdateSealInPropertyDic", pm);
                }
                else
                {
                    WebService.CallBool(DataService.DataServiceUrl, "InsertSealInPropertyDic", pm);
                }
            }
            catch (Exception ex)
            {
                // Errors from the existence check or the write are logged and not rethrown, so
                // callers cannot tell whether the save succeeded.
                Log.Write(ex);//保存图元属性字典时错
            }
        }
    }
}
