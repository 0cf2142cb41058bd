/*
 * Holds seven string constants, each valued as its own name, so an identifier and its text always
 * match.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class RET_STR
    {
        public const string IS_ADD_SHEET_INIT_SUFFIX = "IS_ADD_SHEET_INIT_SUFFIX";
        public const string IS_CHECKED = "IS_CHECKED";
        public const string LOC_SHEET_NAMES = "LOC_SHEET_NAMES";
        public const string LOC_SHEET_ORDER = "LOC_SHEET_ORDER";
        public const string LOC_SHEET_TABS = "LOC_SHEET_TABS";
        public const string SHEET_COUNT = "SHEET_COUNT";
        public const string SHEET_NO = "SHEET_NO";
    }
}
