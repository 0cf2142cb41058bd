/*
 * Reads and writes DataRow cells by column name without throwing when the column is missing.
 */
using System;
using System.Data;

namespace SYNEVAN.FenraDex.Forms
{
    public static class DataTableUtility
    {
        /// <summary>
        /// 列不存在或为空值时返回空串
        /// </summary>
        public static string GetColumnStringValue(DataRow row, string columnName)
        {
            // A null row, a missing column and DBNull.Value all give string.Empty, so a caller
            // cannot tell them apart.
            if (row == null || !row.Table.Columns.Contains(columnName) || row[columnName] == DBNull.Value) return string.Empty;
            return row[columnName].ToString();
        }

        /// <summary>
        /// 列存在时才赋值
        /// </summary>
        public static void SetColumnValue(DataRow row, string columnName, string value)
        {
            // A null row or missing column makes this call a silent no-op.
            if (row != null && row.Table.Columns.Contains(columnName))
            {
                row[columnName] = value;
            }
        }
    }
}
