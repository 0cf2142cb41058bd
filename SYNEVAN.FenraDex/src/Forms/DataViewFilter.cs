/*
 * Builds a DataView RowFilter expression that tests an integer for equality.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class DataViewFilter
    {
        /// <summary>
        /// RowFilter 表达式：[列] = 值
        /// </summary>
        public static string WhereEqual(string columnName, int value)
        {
            // For example, ("NodeType", 5) gives "[NodeType] = 5"; the brackets let names
            // containing spaces work.
            return string.Format("[{0}] = {1}", columnName, value);
        }
    }
}
