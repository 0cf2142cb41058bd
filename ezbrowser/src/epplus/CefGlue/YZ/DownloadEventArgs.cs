/*
 * Read-only record of a download's browser, canceled and complete flags and URL, built by
 * DownloadHandler for OnAfterDownload. ShowSucceed shows a message box only when IsComplete is
 * true and the browser returns a main frame.
 */
using System;
using System.Windows.Forms;
using Xilium.CefGlue;

namespace epplus.CefGlue.YZ
{
    public class DownloadEventArgs : EventArgs
    {
        private CefBrowser browser;
        private bool isCanceled;
        private bool isComplete;
        private string downloadUrl;

        public DownloadEventArgs(CefBrowser browser, bool isCanceled, bool isComplete, string downloadUrl)
        {
            // The setters are private, so these values are fixed once the constructor has run.
            Browser = browser;
            IsCanceled = isCanceled;
            IsComplete = isComplete;
            DownloadUrl = downloadUrl;
        }

        public CefBrowser Browser
        {
            get { return browser; }
            private set { browser = value; }
        }

        public bool IsCanceled
        {
            get { return isCanceled; }
            private set { isCanceled = value; }
        }

        public bool IsComplete
        {
            get { return isComplete; }
            private set { isComplete = value; }
        }

        public string DownloadUrl
        {
            get { return downloadUrl; }
            private set { downloadUrl = value; }
        }

        public void ShowSucceed()
        {
            if (IsComplete)
            {
                CefFrame frame = Browser.GetMainFrame();
                if (frame != null)
                {
                    // MessageBox.Show blocks the calling thread until the user closes the box.
                    MessageBox.Show(ProcessMemory.ProcessMemoryPatcher.DecodeResourceString(5354));
                }
            }
        }
    }
}
