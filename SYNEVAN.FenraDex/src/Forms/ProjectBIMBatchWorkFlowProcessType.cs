/*
 * Holds one constant whose Chinese identifier and value are identical.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class ProjectBIMBatchWorkFlowProcessType
    {
        public const string 手动构建 = "手动构建";
    }
}
