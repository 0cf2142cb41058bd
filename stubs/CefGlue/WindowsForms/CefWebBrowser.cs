// Stand-in for Xilium.CefGlue.WindowsForms (the CEF browser control, in the customised form with AfterDownload that
// EzBrowser was built with, so it is compiled into EzBrowser): a plain control that renders no page. It shows the
// address and the page title, creates the CefBrowser when its window is created (with EzBrowser's DownloadHandler as
// the download handler) and raises the control's events from the browser's callbacks on the control's thread
// (BeforePopup waits for the control, as CEF's life-span handler does).
using System;
using System.Drawing;
using System.Windows.Forms;
using epplus.CefGlue.YZ;

namespace Xilium.CefGlue.WindowsForms
{
    public class CefWebBrowser : Control
    {
        private readonly TextBox addressBox;
        private readonly Label titleLabel;

        public CefWebBrowser()
        {
            addressBox = new TextBox();
            addressBox.Dock = DockStyle.Top;
            addressBox.ReadOnly = true;
            titleLabel = new Label();
            titleLabel.Dock = DockStyle.Fill;
            titleLabel.TextAlign = ContentAlignment.MiddleCenter;
            titleLabel.UseMnemonic = false;
            titleLabel.BackColor = Color.White;
            Controls.Add(titleLabel);
            Controls.Add(addressBox);
        }

        public string StartUrl { get; set; }

        public CefBrowser Browser { get; private set; }

        public event EventHandler<TitleChangedEventArgs> TitleChanged;
        public event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;
        public event EventHandler<BeforePopupEventArgs> BeforePopup;
        public event EventHandler<DownloadEventArgs> AfterDownload;

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (Browser == null)
            {
                Browser = new CefBrowser(StartUrl, new DownloadHandling.DownloadHandler(this), this,
                    frame => Post(delegate { OnLoadStart(new LoadStartEventArgs(frame)); }),
                    title => Post(delegate { OnTitleChanged(new TitleChangedEventArgs(title)); }),
                    (message, source, line) => Post(delegate { OnConsoleMessage(new ConsoleMessageEventArgs(message, source, line)); }),
                    (url, name) => Invoke((MethodInvoker)delegate { OnBeforePopup(new BeforePopupEventArgs(url, name)); }));
                Browser.Load();
            }
        }

        /// <summary>
        /// Runs a browser callback on the control's thread; callbacks that arrive after the window is gone are dropped.
        /// </summary>
        private void Post(MethodInvoker callback)
        {
            try
            {
                if (!IsDisposed)
                {
                    BeginInvoke(callback);
                }
            }
            catch (InvalidOperationException)
            {
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Browser != null)
            {
                Browser.Close();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// A load starts in the main frame: the address box shows the frame's address.
        /// </summary>
        protected internal virtual void OnLoadStart(LoadStartEventArgs e)
        {
            addressBox.Text = StartUrl;
            titleLabel.Text = StartUrl;
        }

        protected virtual void OnTitleChanged(TitleChangedEventArgs e)
        {
            titleLabel.Text = e.Title;
            if (TitleChanged != null)
            {
                TitleChanged(this, e);
            }
        }

        protected virtual void OnConsoleMessage(ConsoleMessageEventArgs e)
        {
            if (ConsoleMessage != null)
            {
                ConsoleMessage(this, e);
            }
        }

        protected virtual void OnBeforePopup(BeforePopupEventArgs e)
        {
            if (BeforePopup != null)
            {
                BeforePopup(this, e);
            }
        }

        protected internal virtual void OnAfterDownload(DownloadEventArgs e)
        {
            if (AfterDownload != null)
            {
                AfterDownload(this, e);
            }
        }
    }

    public class LoadStartEventArgs : EventArgs
    {
        public LoadStartEventArgs(CefFrame frame)
        {
            Frame = frame;
        }

        public CefFrame Frame { get; private set; }
    }

    public class TitleChangedEventArgs : EventArgs
    {
        public TitleChangedEventArgs(string title)
        {
            Title = title;
        }

        public string Title { get; private set; }
    }

    public class ConsoleMessageEventArgs : EventArgs
    {
        public ConsoleMessageEventArgs(string message, string source, int line)
        {
            Message = message;
            Source = source;
            Line = line;
        }

        public string Message { get; private set; }
        public string Source { get; private set; }
        public int Line { get; private set; }
    }

    public class BeforePopupEventArgs : EventArgs
    {
        public BeforePopupEventArgs(string targetUrl, string targetFrameName)
        {
            TargetUrl = targetUrl;
            TargetFrameName = targetFrameName;
        }

        public string TargetUrl { get; private set; }
        public string TargetFrameName { get; private set; }
        public bool Handled { get; set; }
    }
}
