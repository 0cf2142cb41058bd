/*
 * Starts the installer by enabling visual styles and running the Setup form until it closes.
 */
using System;
using System.Windows.Forms;

namespace FenraDex.Install
{
    static class Program
    {
        /// <summary>
        /// 安装程序入口
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Setup());
        }
    }
}
