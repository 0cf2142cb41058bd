/*
 * Asks the check service to move check records onto a new file in one call. The parameters are
 * collected in a ParameterBuilder, lists are joined by DataUtility.Join, and the service's integer
 * result sets pass.
 */
using System.Collections.Generic;
using System.Data;

namespace SYNEVAN.FenraDex.Forms
{
    public static class WFEUtility
    {
        /// <summary>
        /// 以新文件重新发起校审记录：服务器把 submitIds 的校审记录改挂到 fileId，
        /// checks 为要带过去的校审点（可为 null）。pass 为服务器是否完成。
        /// </summary>
        public static void RecreateCheckRecord(int fileId, List<string> submitIds, int workflowItemId, List<DataRow> checks, out bool pass)
        {
            ParameterBuilder pb = new ParameterBuilder();
            pb.AddParameter("FileID", fileId);
            // submitIds must not be null, since ToArray is called on it directly.
            pb.AddParameter("SubmitIds", DataUtility.Join(submitIds.ToArray()));
            pb.AddParameter("WorkflowItemID", workflowItemId);
            // With no checks, the CheckRecordIds parameter is left out entirely rather than sent
            // empty.
            if (checks != null && checks.Count > 0)
            {
                List<string> checkIds = new List<string>();
                foreach (DataRow dr in checks)
                {
                    // Each row must have a record_id column; its text is the value sent.
                    checkIds.Add(dr[TblDesignCheckRecord.record_id].ToString());
                }
                pb.AddParameter("CheckRecordIds", DataUtility.Join(checkIds.ToArray()));
            }
            // Any positive return counts as done; zero or a negative value sets pass to false.
            pass = WebService.CallInt(CheckService.CheckServiceUrl, "RecreateCheckRecord", pb) > 0;
        }
    }
}
