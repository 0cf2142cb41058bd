/*
 * Base for JavaScript extension commands: subclasses override Execute, which receives the V8
 * arguments and returns a V8 value, and can use helpers for a temp folder and for placing a form
 * on screen.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xilium.CefGlue;
using Newtonsoft.Json;

namespace ezbrowser.JsExt
{
    /// <summary>
    /// 所有javascript扩展的基类
    /// </summary>
    public class BaseCommand
    {
        /// <summary>
        /// 基类的方法，用户在此方法上实现自定义业务
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="arguments"></param>
        /// <returns>返回执行后的结果</returns> 
        public virtual CefV8Value Execute(CefV8Value obj, CefV8Value[] arguments)
        {
            // The default result is JavaScript true; the subclasses here return this after their
            // own work.
            return CefV8Value.CreateBool(true);
        }

        /// <summary>
        /// 获取临时文件夹路径
        /// </summary>
        /// <returns></returns>
        protected string GetTempPath()
        {
            // The folder sits under the application's startup directory and is created on demand,
            // so callers can write to it at once.
            string temppath = Path.Combine(Application.StartupPath, "Temp");
            if (!Directory.Exists(temppath))
            {
                Directory.CreateDirectory(temppath);
            }
            return temppath;
        }

        /// <summary>
        /// 设置窗体位置
        /// </summary>
        /// <param name="frm"></param>
        public static void SetFormLocation(Form frm)
        {
            int x, y;
            Rectangle ra = Screen.PrimaryScreen.WorkingArea;
            // Example: a 1920x1040 working area and an 800x600 form give x = 560 and y = 220.
            x = (ra.Width - frm.Width) / 2;
            y = (Screen.PrimaryScreen.WorkingArea.Height - frm.Height) / 2;
            frm.Location = new System.Drawing.Point(x, y);
        }
    }
}
