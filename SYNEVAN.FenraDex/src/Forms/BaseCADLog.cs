/*
 * Holds return-value keys for catalog ID, page index, sheet name and sheet number, each equal to
 * its name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class BaseCADLog
    {
        public const string RET_CATALOG_ID = "RET_CATALOG_ID";
        public const string RET_PAGE_INIT_INDEX = "RET_PAGE_INIT_INDEX";
        public const string RET_SHEET_NAME = "RET_SHEET_NAME";
        public const string RET_SHEET_NO = "RET_SHEET_NO";
    }
}
