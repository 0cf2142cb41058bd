/*
 * Adds a nested helper to BIMDesignPanel that reads a function's stop flag from BIM configuration.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public partial class BIMDesignPanel
    {
        /// <summary>
        /// 停用模式：按功能键查询该功能是否已停用（系统配置中该键的值为 1）
        /// </summary>
        public static class StopUsingMode
        {
            public static bool StartCheck(string functionKey)
            {
                // The comparison is an exact string match, so null, "0" and " 1" all return false.
                return BIMConfig.GetBIMValue(functionKey) == "1";
            }
        }
    }
}
