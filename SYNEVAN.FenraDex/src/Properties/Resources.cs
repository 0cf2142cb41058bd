/*
 * Supplies plugin text and an image through static properties: two return their own names, one
 * returns a fixed Chinese progress message, and search_icon returns a new blank 16×16 bitmap on
 * each get, which the caller then owns and should dispose.
 */
using System.Drawing;

namespace SYNEVAN.FenraDex.Properties
{
    /// <summary>
    /// 插件的资源：文字与图片。
    /// </summary>
    internal class Resources
    {
        internal static string ZBJCWZZJWJN
        {
            get { return "ZBJCWZZJWJN"; }
        }

        internal static string DGZCJSCWCWYY
        {
            get { return "DGZCJSCWCWYY"; }
        }

        internal static string OpeningProgressText
        {
            get { return "正在打开图纸，请稍候..."; }
        }

        /// <summary>
        /// 搜索按钮图标（空白占位图）
        /// </summary>
        internal static Bitmap search_icon
        {
            get { return new Bitmap(16, 16); }
        }
    }
}
