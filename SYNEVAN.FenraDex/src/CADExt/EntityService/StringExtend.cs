/*
 * Case-insensitive comparison of two strings.
 */
using System;

namespace SYNEVAN.FenraDex.CADExt.EntityService
{
    public static class StringExtend
    {
        public enum StringCompareMethod
        {
            ByIgnoreCase
        }

        public static bool Equals(string a, string b, StringCompareMethod method)
        {
            // This is an ordinal, case-insensitive comparison: two nulls count as equal, and null
            // against text is false.
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
