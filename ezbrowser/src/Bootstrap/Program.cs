/*
 * Starts the embedded Chromium browser by rewriting the command-line arguments into a fixed order
 * and loading the CEF runtime. It then lets CEF handle any child process, initialises CEF with
 * cache, user-data and locale folders under the startup directory, and shows a FrmBrowser window
 * for the first argument. Each failure before the window opens gives its own exit code: 1 to 4 for
 * CEF load or initialise errors, 0 when there is no URL.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Runtime.ExceptionServices;
using Xilium.CefGlue;
using Xilium.CefGlue.YZ;
using SYNEVAN.FenraDex;
using ezbrowser;

namespace Bootstrap
{
    static class Program
    {
        static EventHandler appIdle;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            if (args == null) return 0;
            if (args.Length == 0) return 0;
            // 插件(BIMHelper.ShowEZBrowser)以 url="…" chrome.title="…" parent.hwnd=<进程ID> 启动，其 CADService 的IPC端口为 DC_Proxy<进程ID>
            if (args[0].StartsWith("url="))
            {
                args = Array.ConvertAll(args, a => a.StartsWith("parent.hwnd=") ? "DC_Proxy" + a.Substring("parent.hwnd=".Length) : a.Substring(a.IndexOf('=') + 1));
            }
            var url = args[0];
            if (string.IsNullOrEmpty(url)) return 0; 
            #region CefRuntime
            try
            {
                CefRuntime.Load();
            }
            catch (DllNotFoundException ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 1;
            }
            catch (CefRuntimeException ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 2;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return 3;
            }
            #endregion CefRuntime
            int responseCode;
            CefMainArgs mainArgs = new CefMainArgs(args);
            YZApp app = new YZApp();
            // For a CEF child process this call runs that process and returns its exit code. Only
            // the browser process gets -1 and continues.
            responseCode = CefRuntime.ExecuteProcess(mainArgs, app, IntPtr.Zero);
            if (responseCode != -1) return responseCode;
            CefSettings settings = new CefSettings
            {
                SingleProcess = true,
                MultiThreadedMessageLoop = true,
                LogSeverity = CefLogSeverity.Disable,
                LogFile = "Data/Logs/cefprocess.log"
            };
            try
            {
                settings.CachePath = Path.Combine(Application.StartupPath, @"Data/AppData/Cache");
                settings.UserDataPath = Path.Combine(Application.StartupPath, @"Data/AppData/User Data");
                settings.LocalesDirPath = Path.Combine(Application.StartupPath, @"Data/CEF/Locales");
                settings.Locale = "zh-CN";
                CefRuntime.Initialize(mainArgs, settings, app, IntPtr.Zero);
            }
            catch (Exception)
            {
                return 4;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // MultiThreadedMessageLoop is set to true above, so this idle-time pump runs only if
            // that setting is changed.
            if (!settings.MultiThreadedMessageLoop)
            {
                if (appIdle == null) appIdle = new EventHandler((s, e) => CefRuntime.DoMessageLoopWork());
                Application.Idle += appIdle;
            }
            // Positions are fixed by the rewrite above: the second argument is the website and the
            // third is the CADService IPC name.
            string strWebSite = args.Length > 1 ? args[1] : null;
            CADService.ServiceId = (args.Length > 2 ? args[2] : null);
            FrmBrowser mainwindow = new FrmBrowser(url, strWebSite);
            Application.Run(mainwindow);
            return 0;
        }
    }
}
