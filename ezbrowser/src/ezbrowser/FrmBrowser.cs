/*
 * Hosts a CefGlue YZWebBrowser in a window that opens a given URL, with the most recently
 * constructed window reachable through the static Instance. Popups without a target frame name
 * open in another FrmBrowser that records the opener main frame's identifier as its
 * OpenerIdentifier. Other code can make the window run script by writing it to temp\exe_<n>.temp
 * under the startup folder and posting WM_ExecuteJavaScript with n as lParam; the handler runs the
 * file's text in the main frame and deletes the file. A completed download of the window's own
 * start URL closes the window.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Xilium.CefGlue;
using Xilium.CefGlue.WindowsForms;
using Xilium.CefGlue.YZ;
using epplus.CefGlue.YZ;
using Application = System.Windows.Forms.Application;

namespace ezbrowser
{
    public partial class FrmBrowser : System.Windows.Forms.Form
    {
        private const int WM_USER = 0x400;
        public const int WM_ExecuteJavaScript = 0x400 + 10;// WM_USER + 10
        #region 单例模式相关
        /// <summary>
        /// Reassigned in every constructor, so it points to the newest window, popups included.
        /// </summary>
        private static FrmBrowser _instance;

        /// <summary>
        /// frmBrowser窗体实例
        /// </summary>
        public static FrmBrowser Instance
        {
            get { return _instance; }
        }
        #endregion
        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        public extern static int PostMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        #region 构造函数
        public FrmBrowser(string url, string title)
        {
            InitializeComponent();
            _instance = this;
            _url = url;
            this.Text = title;
        }
        #endregion

        #region 属性
        private string _url;    //窗口URL
        private YZWebBrowser _browser;

        private string _openerIdentifier;

        /// <summary>
        /// 触发弹出窗口的父frameIdentifier(用于关闭回打)
        /// </summary>
        public string OpenerIdentifier
        {
            get { return _openerIdentifier; }
            set { _openerIdentifier = value; }
        }
        #endregion

        protected override void OnLoad(EventArgs e)
        {
            
            base.OnLoad(e);
            System.Windows.Forms.Form frm = this;
            // The browser is built on load rather than in the constructor, so an OpenerIdentifier
            // set after construction, as OnBeforePopup does, is still passed on.
            _browser = new YZWebBrowser();
            _browser.Dock = System.Windows.Forms.DockStyle.Fill;
            _browser.StartUrl = _url;
            //设置父Browser的FrameIdentifier作为新窗口的OpenerIdentifier(用于窗口回传参数)
            _browser.OpenerIdentifier = OpenerIdentifier;
            _browser.TitleChanged += delegate(object s1, TitleChangedEventArgs e1)
                                         {
                                             // A title passed to the constructor wins; the page
                                             // title is used only when that title was empty, as it
                                             // is for popups opened from OnBeforePopup.
                                             if (string.IsNullOrEmpty(frm.Text))
                                             {
                                                 frm.Text = e1.Title;
                                             }
                                         };
            _browser.ConsoleMessage += OnBrowserConsoleMessage;
            _browser.BeforePopup += OnBeforePopup;
            _browser.AfterDownload += OnAfterDownload;

            this.Controls.Add(_browser);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            this.Activate();
        }

        protected override void DefWndProc(ref System.Windows.Forms.Message m)
        {
            try
            {
                if (m.Msg == WM_ExecuteJavaScript)
                {
                    var basedir = Application.StartupPath;                 
                    // Example: an lParam of 7 gives <startup folder>\temp\exe_7.temp.
                    var filepath = Path.Combine(basedir, string.Concat("temp\\exe_", m.LParam.ToInt32(), ".temp"));
                    if (File.Exists(filepath))
                    {
                        try
                        {                            
                            string js = File.ReadAllText(filepath);
                            if (!string.IsNullOrEmpty(js))
                            {
                                _browser.Browser.GetMainFrame().ExecuteJavaScript(js, null, 0);
                            }
                        }
                        finally
                        {
                            // The file is deleted even when running the script throws, so each
                            // file is run at most once.
                            File.Delete(filepath);
                        }

                    }
                }
            }
            catch (Exception err)
            {
                // Errors are logged rather than thrown, and base.DefWndProc still runs in the
                // finally block for every message.
                Log.Write(err);
            }
            finally
            {
                base.DefWndProc(ref m);
            }            
        }

        private static void OnBrowserConsoleMessage(object sender, ConsoleMessageEventArgs e)
        {

        }

        private void OnBeforePopup(object sender, BeforePopupEventArgs e)
        {
            // Only popups with no target frame name are taken over here; a named target leaves
            // e.Handled unchanged.
            if(string.IsNullOrEmpty(e.TargetFrameName))
            {
                //弹出窗口，使用默认的browser
                e.Handled = true;

                var frmBrowser = new FrmBrowser(e.TargetUrl, e.TargetFrameName);
                //设置父Browser的FrameIdentifier作为新窗口的OpenerIdentifier(用于窗口回传参数)
                frmBrowser.OpenerIdentifier = _browser.Browser.GetMainFrame().Identifier.ToString();
                frmBrowser.Show();
            }
        }

        private void OnAfterDownload(object s1, DownloadEventArgs e1)
        {
            if (e1.IsComplete)
            {
                // When the downloaded URL is the window's own start URL, the window closes without
                // showing the success notice.
                if (_url == e1.DownloadUrl)
                {
                    this.Close();
                    return;
                }
                e1.ShowSucceed();
            }   
        }

    }
}
