/*
 * Holds the DATAID and FLOW_ID field names, each equal to its text.
 */
namespace SYNEVAN.FenraDex
{
    public static class OtherSetWorkFlowField
    {
        public const string DATAID = "DATAID";
        public const string FLOW_ID = "FLOW_ID";
    }
}
