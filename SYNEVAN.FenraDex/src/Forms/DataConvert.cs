/*
 * Converts loosely typed values to int, with empty input giving 0.
 */
using System;

namespace SYNEVAN.FenraDex.Forms
{
    public static class DataConvert
    {
        /// <summary>
        /// 空值（null、DBNull、空串）为 0
        /// </summary>
        public static int ToInt32(object value)
        {
            // Whitespace-only text such as "  " also gives 0. Other values go to Convert.ToInt32,
            // so "12" gives 12 and "abc" throws FormatException.
            if (value == null || value == DBNull.Value || value.ToString().Trim().Length == 0) return 0;
            return Convert.ToInt32(value);
        }
    }
}
