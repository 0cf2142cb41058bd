/*
 * Holds field and key name constants, each equal to its own name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class YjhData_Workitem
    {
        public const string FieldName_Entity = "FieldName_Entity";
        public const string FieldName_SubjID = "FieldName_SubjID";
        public const string PrimaryKeyName = "PrimaryKeyName";
    }
}
