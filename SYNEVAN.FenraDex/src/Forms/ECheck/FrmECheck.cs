/*
 * Static helpers that collect check points in two steps: they first query a file's submits from
 * CheckService, then load each submit's points by its SubmitId. One helper flattens every point
 * into a single list, and the other groups them per submit in a dictionary that the caller
 * supplies.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms.ECheck
{
    /// <summary>
    /// 校审记录
    /// </summary>
    public class FrmECheck : BaseForm
    {
        /// <summary>
        /// 文件的校审点（按修改状态过滤），用于重新发起校审
        /// </summary>
        public static List<DataRow> GetECheckForReCreate(int fileId, int modifyStatus)
        {
            // An empty list, not null, is returned when the query gives no submits.
            List<DataRow> rows = new List<DataRow>();
            DataSet submits = CheckService.GetECheckSubmits(fileId, -1, modifyStatus, -1);
            if (submits == null || submits.Tables.Count == 0)
                return rows;
            foreach (DataRow submit in submits.Tables[0].Rows)
            {
                // Rows are added in submit order and stay attached to their own result tables.
                DataSet points = CheckService.GetAllECheckPoints(Convert.ToInt32(submit["SubmitId"]), null);
                if (points != null && points.Tables.Count > 0)
                {
                    foreach (DataRow row in points.Tables[0].Rows)
                        rows.Add(row);
                }
            }
            return rows;
        }

        /// <summary>
        /// 任务项下文件已有的校审提交及其校审点
        /// </summary>
        public static bool ExistECheckSubmit(int workitemId, int fileId, ref Dictionary<int, List<DataRow>> submitAndChecks)
        {
            DataSet submits = CheckService.GetECheckSubmits(fileId, workitemId, -1, -1);
            if (submits == null || submits.Tables.Count == 0)
                return false;
            foreach (DataRow submit in submits.Tables[0].Rows)
            {
                int submitId = Convert.ToInt32(submit["SubmitId"]);
                List<DataRow> checks = new List<DataRow>();
                DataSet points = CheckService.GetAllECheckPoints(submitId, null);
                if (points != null && points.Tables.Count > 0)
                {
                    foreach (DataRow row in points.Tables[0].Rows)
                        checks.Add(row);
                }
                // A submit with no points still gets an entry holding an empty list, and an
                // existing key is overwritten.
                submitAndChecks[submitId] = checks;
            }
            // Entries already in the dictionary are counted too, so a prefilled dictionary gives
            // true even when the query returns no rows. A null or tableless result still returns
            // false earlier.
            return submitAndChecks.Count > 0;
        }
    }
}
