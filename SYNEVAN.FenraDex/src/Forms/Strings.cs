/*
 * Holds menu caption text.
 */
namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 菜单文字
    /// </summary>
    public static class Strings
    {
        public const string Refresh = "刷新";
    }
}
