// Stand-in for Xilium.CefGlue's browser, frame, render-process handler and download types: a plain stand-in for the
// Chromium Embedded Framework. Nothing is rendered. Loading an address gives the main frame a V8 context (the app's
// render-process handler hears of it on the renderer thread, as in CEF's single-process mode), then fetches the
// address: a page gives its <title>, a response sent as an attachment or as application/octet-stream (which CEF
// does not render) becomes a download through the download handler.
// The context's window.open(url, name) asks the browser's BeforePopup, as CEF's life-span handler does.
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace Xilium.CefGlue
{
    public abstract class CefRenderProcessHandler
    {
        protected virtual void OnContextCreated(CefBrowser browser, CefFrame frame, CefV8Context context)
        {
        }

        protected virtual void OnContextReleased(CefBrowser browser, CefFrame frame, CefV8Context context)
        {
        }

        protected virtual bool OnProcessMessageReceived(CefBrowser browser, CefProcessId sourceProcess, CefProcessMessage message)
        {
            return false;
        }

        internal void ContextCreated(CefBrowser browser, CefFrame frame, CefV8Context context)
        {
            OnContextCreated(browser, frame, context);
        }

        internal void ContextReleased(CefBrowser browser, CefFrame frame, CefV8Context context)
        {
            OnContextReleased(browser, frame, context);
        }
    }

    public sealed class CefBrowser
    {
        private static long s_lastFrameId;
        private readonly CefFrame mainFrame;
        private readonly CefDownloadHandler downloadHandler;
        private readonly ISynchronizeInvoke ui;
        private readonly Action<CefFrame> loadStart;
        private readonly Action<string> titleChange;
        private readonly Action<string, string, int> consoleMessage;
        private readonly Action<string, string> beforePopup;

        internal CefBrowser(string url, CefDownloadHandler downloadHandler, ISynchronizeInvoke ui,
            Action<CefFrame> loadStart, Action<string> titleChange, Action<string, string, int> consoleMessage,
            Action<string, string> beforePopup)
        {
            mainFrame = new CefFrame(this, Interlocked.Increment(ref s_lastFrameId), url);
            this.downloadHandler = downloadHandler;
            this.ui = ui;
            this.loadStart = loadStart;
            this.titleChange = titleChange;
            this.consoleMessage = consoleMessage;
            this.beforePopup = beforePopup;
        }

        public CefFrame GetMainFrame()
        {
            return mainFrame;
        }

        internal void Load()
        {
            CefV8Context context = new CefV8Context(mainFrame);
            CefV8Value global = context.GetGlobal();
            global.SetValue("window", global, CefV8PropertyAttribute.None);
            global.SetValue("open", CefV8Value.CreateFunction("open", new WindowOpenHandler(this)), CefV8PropertyAttribute.None);
            CefRuntime.Post(CefThreadId.Renderer, delegate
            {
                mainFrame.Context = context;
                CefRenderProcessHandler handler = CefRuntime.App == null ? null : CefRuntime.App.RenderProcessHandler;
                if (handler != null)
                {
                    handler.ContextCreated(this, mainFrame, context);
                }
            });
            loadStart(mainFrame);
            ThreadPool.QueueUserWorkItem(delegate { Fetch(); });
        }

        internal void Close()
        {
            CefRuntime.Post(CefThreadId.Renderer, delegate
            {
                CefV8Context context = mainFrame.Context;
                mainFrame.Context = null;
                CefRenderProcessHandler handler = CefRuntime.App == null ? null : CefRuntime.App.RenderProcessHandler;
                if (context != null && handler != null)
                {
                    handler.ContextReleased(this, mainFrame, context);
                }
            });
        }

        internal void ReportConsoleMessage(string message, string source, int line)
        {
            consoleMessage(message, source, line);
        }

        private void Fetch()
        {
            string url = mainFrame.Url;
            string title = url;
            try
            {
                Uri uri;
                if (Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.IsFile))
                {
                    using (WebResponse response = WebRequest.Create(uri).GetResponse())
                    using (Stream stream = response.GetResponseStream())
                    using (MemoryStream body = new MemoryStream())
                    {
                        // The whole response is read into memory before the headers decide between
                        // page and download, while CEF streams a download to disk as it arrives.
                        stream.CopyTo(body);
                        string disposition = response.Headers["Content-Disposition"];
                        if ((disposition != null && disposition.IndexOf("attachment", StringComparison.OrdinalIgnoreCase) >= 0)
                            || (response.ContentType ?? "").StartsWith("application/octet-stream", StringComparison.OrdinalIgnoreCase))
                        {
                            Match name = Regex.Match(disposition ?? "", "filename\\s*=\\s*\"?([^\";]+)\"?", RegexOptions.IgnoreCase);
                            Download(url, name.Success ? name.Groups[1].Value.Trim() : Path.GetFileName(uri.LocalPath), body.ToArray());
                            return;
                        }
                        Match m = Regex.Match(Encoding.UTF8.GetString(body.ToArray()), "<title[^>]*>(.*?)</title>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                        if (m.Success && m.Groups[1].Value.Trim().Length > 0)
                        {
                            title = WebUtility.HtmlDecode(m.Groups[1].Value.Trim());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                consoleMessage(ex.Message, url, 0);
            }
            titleChange(title);
        }

        private void Download(string url, string suggestedName, byte[] content)
        {
            if (downloadHandler == null)
            {
                return;
            }
            CefDownloadItem item = new CefDownloadItem(url);
            downloadHandler.BeforeDownload(this, item, suggestedName, new CefBeforeDownloadCallback(this, item, content));
        }

        /// <summary>
        /// window.open: the browser's BeforePopup decides; a popup it does not handle is not opened (no window is returned).
        /// </summary>
        private sealed class WindowOpenHandler : CefV8Handler
        {
            private readonly CefBrowser browser;

            internal WindowOpenHandler(CefBrowser browser)
            {
                this.browser = browser;
            }

            protected override bool Execute(string name, CefV8Value obj, CefV8Value[] arguments, out CefV8Value returnValue, out string exception)
            {
                browser.beforePopup(arguments.Length > 0 ? arguments[0].GetStringValue() : "", arguments.Length > 1 ? arguments[1].GetStringValue() : "");
                returnValue = CefV8Value.CreateNull();
                exception = null;
                return true;
            }
        }

        internal string ChooseDownloadPath(string suggestedPath)
        {
            // The stub shows a WinForms SaveFileDialog on the thread behind the ui object, while
            // CEF shows its own save dialog.
            return (string)ui.Invoke(new Func<string>(delegate
            {
                using (SaveFileDialog dialog = new SaveFileDialog())
                {
                    dialog.FileName = Path.GetFileName(suggestedPath);
                    return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
                }
            }), null);
        }

        internal void DownloadUpdated(CefDownloadItem item)
        {
            downloadHandler.DownloadUpdated(this, item, new CefDownloadItemCallback());
        }
    }

    public sealed class CefFrame
    {
        private readonly CefBrowser browser;
        private volatile CefV8Context context;

        internal CefFrame(CefBrowser browser, long identifier, string url)
        {
            this.browser = browser;
            Identifier = identifier;
            Url = url;
        }

        public long Identifier { get; private set; }

        internal string Url { get; private set; }

        internal CefV8Context Context
        {
            get { return context; }
            set { context = value; }
        }

        /// <summary>
        /// The frame's V8 context, or null before the document has one.
        /// </summary>
        public CefV8Context GetV8Context()
        {
            return context;
        }

        /// <summary>
        /// Runs the code in the frame's context on the renderer thread; an error goes to the console, as in CEF.
        /// </summary>
        public void ExecuteJavaScript(string code, string url, int line)
        {
            CefRuntime.Post(CefThreadId.Renderer, delegate
            {
                CefV8Context current = context;
                CefV8Value result;
                CefV8Exception exception;
                if (current != null && !current.TryEval(code, url, line, out result, out exception))
                {
                    browser.ReportConsoleMessage("Uncaught " + exception.Message, url, line);
                }
            });
        }
    }

    public abstract class CefDownloadHandler
    {
        protected virtual void OnBeforeDownload(CefBrowser browser, CefDownloadItem downloadItem, string suggestedName, CefBeforeDownloadCallback callback)
        {
        }

        protected virtual void OnDownloadUpdated(CefBrowser browser, CefDownloadItem downloadItem, CefDownloadItemCallback callback)
        {
        }

        internal void BeforeDownload(CefBrowser browser, CefDownloadItem downloadItem, string suggestedName, CefBeforeDownloadCallback callback)
        {
            OnBeforeDownload(browser, downloadItem, suggestedName, callback);
        }

        internal void DownloadUpdated(CefBrowser browser, CefDownloadItem downloadItem, CefDownloadItemCallback callback)
        {
            OnDownloadUpdated(browser, downloadItem, callback);
        }
    }

    public sealed class CefDownloadItem
    {
        internal CefDownloadItem(string url)
        {
            Url = url;
        }

        /// <summary>
        /// Only Url, IsCanceled and IsComplete are kept, while CefGlue's item also gives sizes,
        /// progress and the full path.
        /// </summary>
        public string Url { get; private set; }
        public bool IsCanceled { get; internal set; }
        public bool IsComplete { get; internal set; }
    }

    public sealed class CefDownloadItemCallback
    {
        /// <summary>
        /// This callback has no methods, so OnDownloadUpdated cannot cancel, pause or resume a
        /// download, unlike CefGlue's callback, which has Cancel, Pause and Resume.
        /// </summary>
        internal CefDownloadItemCallback()
        {
        }
    }

    public sealed class CefBeforeDownloadCallback
    {
        private readonly CefBrowser browser;
        private readonly CefDownloadItem item;
        private readonly byte[] content;

        internal CefBeforeDownloadCallback(CefBrowser browser, CefDownloadItem item, byte[] content)
        {
            this.browser = browser;
            this.item = item;
            this.content = content;
        }

        /// <summary>
        /// Saves the download at downloadPath, or where the user picks in a save dialog when showDialog is set.
        /// </summary>
        public void Continue(string downloadPath, bool showDialog)
        {
            // The whole file is written at once on the calling thread, and OnDownloadUpdated is
            // called once, either canceled or complete. CEF writes in the background and reports
            // progress through several updates.
            string path = showDialog ? browser.ChooseDownloadPath(downloadPath) : Path.GetFullPath(downloadPath);
            if (path == null)
            {
                item.IsCanceled = true;
            }
            else
            {
                File.WriteAllBytes(path, content);
                item.IsComplete = true;
            }
            browser.DownloadUpdated(item);
        }
    }
}
