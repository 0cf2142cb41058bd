/*
 * Gives dialogs the CAD main window as their owner, read fresh on each access.
 */
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    public static class Window
    {
        /// <summary>
        /// 对话框的所有者：CAD 主窗口
        /// </summary>
        public static IWin32Window ActiveWindow
        {
            get { return SYNEVAN.FenraDex.CADExt.CadApp.AcadMainWindow; }
        }
    }
}
