/*
 * Holds field-name constants, each equal to its own name; the two HisBaseFieldName constants
 * differ only in their trailing digit.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class YjhData_Workfile
    {
        public const string FieldName_BindFile = "FieldName_BindFile";
        public const string FieldName_BindFileVer = "FieldName_BindFileVer";
        public const string HisBaseFieldName1 = "HisBaseFieldName1";
        public const string HisBaseFieldName2 = "HisBaseFieldName2";
    }
}
