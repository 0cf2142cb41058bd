/*
 * Holds one text key constant whose value is the same as its name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class BIMText
    {
        public const string CREATE_UPLOAD_DWG_INFO = "CREATE_UPLOAD_DWG_INFO";
    }
}
