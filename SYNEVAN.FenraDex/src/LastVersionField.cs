/*
 * Holds field-name constants, each equal to its own name.
 */
namespace SYNEVAN.FenraDex
{
    public static class LastVersionField
    {
        public const string CREATE_PLT_CHECKED = "CREATE_PLT_CHECKED";
        public const string CREATE_VIEW_CHECKED = "CREATE_VIEW_CHECKED";
        public const string DATAID = "DATAID";
        public const string FLOW_ID = "FLOW_ID";
        public const string WF_NAME = "WF_NAME";
        public const string WORK_FLOW_ID = "WORK_FLOW_ID";
    }
}
