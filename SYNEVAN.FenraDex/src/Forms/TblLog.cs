/*
 * Builds insert-statement text from a DataRow for logging. GetInsertSql walks the row's table
 * columns in order, skips excluded columns and, optionally, null ones, and turns each remaining
 * value into literal text through ToSqlText. The table name comes from DataTable.TableName.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 把数据行写成 insert 语句的文字，供日志记录
    /// </summary>
    public static class TblLog
    {
        public const string record_id = "record_id";

        /// <summary>
        /// 生成 insert into 表名(列...) values(值...)；excludeColumns 中的列不写，
        /// includeNullValues 为假时空值列不写
        /// </summary>
        public static string GetInsertSql(DataRow dr, List<string> excludeColumns, bool includeNullValues)
        {
            StringBuilder columns = new StringBuilder();
            StringBuilder values = new StringBuilder();
            foreach (DataColumn column in dr.Table.Columns)
            {
                // Exclusion ignores case, so "Record_ID" excludes record_id; a null list excludes
                // nothing.
                if (excludeColumns != null && excludeColumns.Exists(c => string.Equals(c, column.ColumnName, StringComparison.OrdinalIgnoreCase))) continue;
                object value = dr[column];
                if (value == DBNull.Value && !includeNullValues) continue;
                // Both builders get a comma at the same time, and only before the second and later
                // kept columns, so the column and value lists stay aligned.
                if (columns.Length > 0)
                {
                    columns.Append(",");
                    values.Append(",");
                }
                columns.Append(column.ColumnName);
                values.Append(ToSqlText(value));
            }
            // If every column is skipped, the result is insert into T() values().
            return string.Format("insert into {0}({1}) values({2})", dr.Table.TableName, columns, values);
        }

        private static string ToSqlText(object value)
        {
            if (value == null || value == DBNull.Value) return "null";
            if (value is DateTime) return "'" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss") + "'";
            // Strings and Guids are quoted with single quotes doubled, e.g. O'Brien gives
            // 'O''Brien'.
            if (value is string || value is Guid) return "'" + value.ToString().Replace("'", "''") + "'";
            // Booleans are written as 1 and 0, not true and false.
            if (value is bool) return (bool)value ? "1" : "0";
            // Invariant culture keeps a dot as the decimal separator, e.g. 2.5 stays 2.5 under any
            // locale.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
