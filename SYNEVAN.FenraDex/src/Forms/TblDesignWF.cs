/*
 * Holds column-name constants, each equal to its own name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class TblDesignWF
    {
        public const string BUILD_WORKFLOW_ITEMID = "BUILD_WORKFLOW_ITEMID";
        public const string CATALOG_ID = "CATALOG_ID";
        public const string CHECK_FLAG = "CHECK_FLAG";
        public const string FILE_IMPORT_RECORD_ID = "FILE_IMPORT_RECORD_ID";
        public const string FILE_NAME = "FILE_NAME";
        /// <summary>
        /// Differs from BUILD_WORKFLOW_ITEMID only in letter case, so the two are distinct strings
        /// and a case-sensitive lookup must use the right one.
        /// </summary>
        public const string build_workflow_itemid = "build_workflow_itemid";
        public const string record_id = "record_id";
        public const string wfFile_record_id = "wfFile_record_id";
    }
}
