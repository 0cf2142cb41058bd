/*
 * Holds one workflow key constant whose value is the same as its name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class BimWorkflowHub
    {
        public const string FLOW_FDOCBORROW = "FLOW_FDOCBORROW";
    }
}
