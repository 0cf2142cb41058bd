/*
 * Two read-only lookups over check-service result sets. Each turns a missing or empty result into
 * a default value instead of throwing.
 */
using System.Collections.Generic;
using System.Data;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 流程校审意见（提交）的查询
    /// </summary>
    public static class ExecuteWFE
    {
        /// <summary>
        /// 流程条目上已提交的校审意见数
        /// </summary>
        public static int GetEsubmitCountByWorkflowitemid(int workflowItemId)
        {
            // Only the second argument carries a value; a null result or one with no tables counts
            // as 0.
            using (DataSet ds = CheckService.GetECheckSubmits(-1, workflowItemId, -1, -1))
            {
                return (ds == null || ds.Tables.Count == 0) ? 0 : ds.Tables[0].Rows.Count;
            }
        }

        /// <summary>
        /// 校审提交的名称，找不到时为空串
        /// </summary>
        public static string GetSubmitNameById(int submitId)
        {
            using (DataSet ds = CheckService.GetECheckSubmits2("SubmitName", new List<int> { submitId }))
            {
                // Returns an empty string when there is no result, table, row or SubmitName
                // column; if several rows come back, the first wins.
                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0 || !ds.Tables[0].Columns.Contains("SubmitName"))
                    return string.Empty;
                return ds.Tables[0].Rows[0]["SubmitName"].ToString();
            }
        }
    }
}
