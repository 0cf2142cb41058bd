/*
 * Starts the desktop client. It shows a login dialog and stops unless the dialog returns OK and an
 * auth token exists, then runs a loading form whose Shown handler refreshes the token on a pool
 * thread; on success it shows a notice and closes the form, which ends the application.
 */
using System;
using System.Windows.Forms;
using EZBlobService;
using RemoteDataClient;
using BackgroundTasks;
using Diagnostics;

namespace Startup
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[]args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            using (var frmLoginForm = new FrmLogin())
            {
                if (frmLoginForm.ShowDialog() != DialogResult.OK)
                    return;
            }

            // A dialog result of OK is not enough on its own; an empty token also exits before any
            // form runs.
            if (string.IsNullOrEmpty(DataServiceClient.GetAuthToken())) 
                return;
            var frmMain = new FrmLoading();
            frmMain.Shown += (s, e) =>
            {
                try
                {
                    System.Threading.ThreadPool.QueueUserWorkItem((obj) =>
                    {
                        try
                        {
                        var currUser = new AppPaths();
                        currUser.RefreshTokenId();
                        // BeginInvoke moves the message box and Close onto the UI thread that owns
                        // frmMain.
                        frmMain.BeginInvoke(new MethodInvoker(() =>
                        {
                            MessageBox.Show(frmMain, @"您正在使用示例云EZStorage商业版（正式版）带宽共享服务，
更多商业版服务请移步http://vendor.example/zh-cn/ezstorage/plans。");
                            frmMain.Close();
                        }));
                        }
                        catch (Exception ex)
                        {
                            // On failure only a log entry is written and frmMain stays open, so
                            // Application.Run keeps going until the user closes the form.
                            Logger.DebugInfo("用户身份验证失败：" + ex.Message);
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Catches only failures to queue the work item; errors inside the work item
                    // are handled by the inner catch.
                    Logger.DebugInfo("用户身份验证失败：" + ex.Message);
                }
                
            };
            Application.Run(frmMain);
        }  
    }
}
