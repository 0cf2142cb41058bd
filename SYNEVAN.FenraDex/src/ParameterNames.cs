/*
 * Holds four flag parameter names, and each constant's value is its own name.
 */
namespace SYNEVAN.FenraDex
{
    public static class ParameterNames
    {
        public const string IS_ADJUSTED = "IS_ADJUSTED";
        public const string IS_ERASED = "IS_ERASED";
        public const string IS_INDEXED = "IS_INDEXED";
        public const string IS_PURGED = "IS_PURGED";
    }
}
