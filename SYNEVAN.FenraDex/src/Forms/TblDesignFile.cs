/*
 * Holds column-name constants, each equal to its own name, spelled partly in upper case and partly
 * in lower case.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class TblDesignFile
    {
        public const string CATALOG_ID = "CATALOG_ID";
        public const string USER_ID = "USER_ID";
        public const string doc_file_name = "doc_file_name";
        public const string file_name = "file_name";
        public const string file_path = "file_path";
        public const string record_id = "record_id";
    }
}
