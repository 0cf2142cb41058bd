/*
 * Handles CEF download events for one CefWebBrowser. Before a download starts, it URL-decodes the
 * suggested name when that name contains a marker string. Once an update shows the item is
 * canceled or complete, it raises OnAfterDownload on the control's thread.
 */
using System;
using System.Linq;
using Xilium.CefGlue;
using Xilium.CefGlue.WindowsForms;
using System.Windows.Forms;
using System.Web;

namespace DownloadHandling
{
    internal class DownloadHandler : CefDownloadHandler
    {
        private readonly CefWebBrowser browser;

        internal DownloadHandler(CefWebBrowser e)
        {
            browser = e;
        }

        private void RaiseAfterDownload(epplus.CefGlue.YZ.DownloadEventArgs e)
        {
            // Control.Invoke blocks this CEF callback until the control's own thread has run the
            // handler.
            browser.Invoke((MethodInvoker)delegate
            {
                browser.OnAfterDownload(e);
            });
        }

        protected override void OnBeforeDownload(CefBrowser e, CefDownloadItem m, string n, CefBeforeDownloadCallback x)
        {
            if (!string.IsNullOrEmpty(n) && n.Contains(ProcessMemory.ProcessMemoryPatcher.DecodeResourceString(5348)))
            {
                n = HttpUtility.UrlDecode(n);
            }

            // Passing true asks CEF to show the save dialog, pre-filled with n.
            x.Continue(n, true);
        }

        protected override void OnDownloadUpdated(CefBrowser e, CefDownloadItem m, CefDownloadItemCallback n)
        {
            epplus.CefGlue.YZ.DownloadEventArgs x = new epplus.CefGlue.YZ.DownloadEventArgs(e, m.IsCanceled, m.IsComplete, m.Url);
            base.OnDownloadUpdated(e, m, n);
            if (m.IsCanceled)
            {
                RaiseAfterDownload(x);
            }
            else if (m.IsComplete)
            {
                RaiseAfterDownload(x);
            }
        }
    }
}
