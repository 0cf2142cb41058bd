/*
 * Holds the DATAID and FLOW_ID names, the same texts as in OtherSetWorkFlowField.
 */
namespace SYNEVAN.FenraDex
{
    public static class SketchPrintField
    {
        public const string DATAID = "DATAID";
        public const string FLOW_ID = "FLOW_ID";
    }
}
