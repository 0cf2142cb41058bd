/*
 * Talks to the cloud signing service for PDF signing. GetServerSysFonts caches the server's font
 * table for the life of the process. AddSignPdfFile fetches a file's signing field values, packs
 * them with the barcode, template ID and seal IDs into a string-typed table row, and posts that
 * table through AddSignPdfFiles together with the data GUID.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace SYNEVAN.FenraDex
{
    class SignService
    {
        #region 云签名对接
        internal static string SignServiceUrl { get { return WebService.Url + DataService.SignServiceTitle; } }
        /// <summary>
        /// Cached font table shared across calls; it is fetched again while it is null or has no
        /// rows.
        /// </summary>
        static DataTable m_SeverSysFonts;
        public static DataTable GetServerSysFonts()
        {
            Dictionary<string, object> parms = null;
            if (m_SeverSysFonts == null || m_SeverSysFonts.Rows.Count == 0)
            {
                m_SeverSysFonts = WebService.CallDataTable(SignService.SignServiceUrl, "GetServerSysFonts", parms);
            }
            // A copy is returned so callers cannot alter the cached table.
            return m_SeverSysFonts.Copy();
        }

        public static void AddSignPdfFile(string dataGuid, int processFilesID, int templateid, string barCode, string[] sealids, int fileid)
        {
            DataTable pdfSignFiles = null;
            DataTable fieldValues = GetPdfSignInfo(fileid, processFilesID);

            // Passes a null table, so the overload creates one and returns it by ref holding
            // exactly one row.
            AddSignPdfFile(processFilesID, templateid, fieldValues, barCode, sealids, ref pdfSignFiles);
            AddSignPdfFiles(dataGuid, pdfSignFiles);
        }
        /// <summary>
        /// Appends one row per processFilesID to a caller-owned table, creating the table and its
        /// five string columns if needed. A second call with the same processFilesID is ignored, so
        /// the first row's values are kept.
        /// </summary>
        public static void AddSignPdfFile(int processFilesID, int templateid, DataTable fieldValues, string barCode, string[] sealids, ref DataTable to_pdfSignFiles)
        {
            if (to_pdfSignFiles == null)
            {
                to_pdfSignFiles = new DataTable();
            }
            if (to_pdfSignFiles.Columns.Count == 0)
            {
                to_pdfSignFiles.Columns.Add("barCode", typeof(string));
                to_pdfSignFiles.Columns.Add("processFilesID", typeof(string));
                to_pdfSignFiles.Columns.Add("templateid", typeof(string));
                to_pdfSignFiles.Columns.Add("sealids", typeof(string));
                to_pdfSignFiles.Columns.Add("fieldValues", typeof(string));
            }

            // The filter expression quotes the ID as text because the column is string-typed.
            DataRow[] drs = to_pdfSignFiles.Select("processFilesID='" + processFilesID.ToString() + "'");
            if (drs.Length == 0)
            {
                DataRow newRow = to_pdfSignFiles.NewRow();
                newRow["barCode"] = barCode;
                newRow["processFilesID"] = processFilesID;
                // Template IDs of zero or below are stored as null.
                newRow["templateid"] = templateid > 0 ? templateid.ToString() : null;
                newRow["sealids"] = sealids == null ? null : DataUtility.Join(sealids);
                // Field values travel as a JSON string inside the row, so the table itself
                // serializes with flat string columns.
                newRow["fieldValues"] = (fieldValues == null ? null : JsonUtil.SerializeObject(fieldValues));
                to_pdfSignFiles.Rows.Add(newRow);
            }
        }

        public static void AddSignPdfFiles(string dataid, DataTable pdfSignFiles)
        {
            var data = new Dictionary<string, object>();
            data["dataguid"] = dataid;
            // The whole table is serialized to JSON in one piece and sent with the data GUID.
            data["pdfSignFiles"] = JsonUtil.SerializeObject(pdfSignFiles);
            WebService.CallObject(SignService.SignServiceUrl, "AddSignPdfFiles", data);
        }
        /// <summary>
        /// 网络签名数据获取
        /// </summary>
        public static DataTable GetPdfSignInfo(int fileid, int processFilesID)
        {
            var data = new Dictionary<string, object>();
            data["fileid"] = fileid;
            data["processFilesID"] = processFilesID;
            // Scopes the lookup to the project currently selected in the navigation.
            data["projGuid"] = ProjectMenu.CurrentNavGuid;
            return WebService.CallDataTable(SignService.SignServiceUrl, "GetPdfSignInfo", data);
        }
        #endregion
    }
}
