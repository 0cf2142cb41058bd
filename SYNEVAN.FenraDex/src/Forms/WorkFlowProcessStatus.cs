/*
 * Holds process status names, each equal to its own name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class WorkFlowProcessStatus
    {
        public const string Completed = "Completed";
        public const string InProcess = "InProcess";
    }
}
