namespace SYNEVAN.FenraDex
{
    public static class Globals
    {
        /// <summary>
        /// 插件运行在 FenraDex 宿主（CAD）中
        /// </summary>
        public static bool IsInBIMR_FenraDex = true;
        /// <summary>
        /// 调试模式
        /// </summary>
        public static bool Debug = false;
        public const string FILEEXT_ABK = ".abk";

        /// <summary>
        /// 界面文字的译文；界面为中文，原文即译文
        /// </summary>
        public static string GetTransText(string text)
        {
            return text;
        }
    }
}
