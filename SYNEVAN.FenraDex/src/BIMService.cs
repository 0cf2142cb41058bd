/*
 * Compile-time service settings: a flag for local settings files and a relative handler address.
 */
namespace SYNEVAN.FenraDex
{
    public static class BIMService
    {
        /// <summary>
        /// 为真时不从本地设置文件加载设置（BIMSetting）
        /// </summary>
        public const bool CanUseFile = false;
        /// <summary>
        /// 协同基础版本服务的地址（相对服务器地址）
        /// </summary>
        public const string url_colbase = "/bimsystem/ColBaseHandler.ashx";
    }
}
