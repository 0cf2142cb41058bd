/*
 * Holds field names for a sign sheet's workflow, form, catalog, menu and user data; each value is
 * its own name with the case kept, including the mixed case of ISWorkFLOW and the leading
 * underscore of _USERID.
 */
namespace SYNEVAN.FenraDex
{
    public static class SignSheetField
    {
        public const string BIZTYPE = "BIZTYPE";
        public const string CAN_EDIT_FLOW_OPTION = "CAN_EDIT_FLOW_OPTION";
        public const string CATALOG_ID = "CATALOG_ID";
        public const string CREATE_FLOW_CHECKED = "CREATE_FLOW_CHECKED";
        public const string DATAID = "DATAID";
        public const string EZ_FORMID = "EZ_FORMID";
        public const string EZ_MODULEID = "EZ_MODULEID";
        public const string FLOWID = "FLOWID";
        public const string ISWorkFLOW = "ISWorkFLOW";
        public const string MENU_ID = "MENU_ID";
        public const string MY_NODE_TYPE = "MY_NODE_TYPE";
        public const string SOP_CHECKED = "SOP_CHECKED";
        public const string _USERID = "_USERID";
    }
}
