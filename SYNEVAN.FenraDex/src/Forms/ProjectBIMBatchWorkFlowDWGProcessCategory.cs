/*
 * Holds one constant whose Chinese identifier and value are identical.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class ProjectBIMBatchWorkFlowDWGProcessCategory
    {
        public const string 二维 = "二维";
    }
}
