/*
 * Calls the ezbrowser JavaScript command classes directly, passing V8 string arguments the way
 * JsCommandHandler does. The upload tests configure the client through ezbrowser_init and then
 * check FileServiceHelper.SubmitFile against the server fixture. The CEF test starts the runtime
 * once per process and shows a FrmBrowser. It pumps messages until the page has a V8 context, then
 * runs the command on the renderer thread through a posted CefTask. The IPC test publishes a
 * CADService subclass on an in-process channel and points the browser's CADService at it, so that
 * the command reaches it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using System.Windows.Forms;
using ezbrowser;
using ezbrowser.JsExt;
using FileTransfer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SYNEVAN.FenraDex;
using Xilium.CefGlue;
using Xilium.CefGlue.WindowsForms;
using Xunit;

namespace FenraDex.Tests
{
    /// <summary>
    /// The browser program (ezbrowser): its JavaScript functions called as JsCommandHandler calls them (the handler itself
    /// registers none, as it finds the command classes through hidden strings), against the server replacement.
    /// </summary>
    public class BrowserTests : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// CEF may be initialized only once per process. This lock and flag are static, so every
        /// test class that calls StartCef shares them.
        /// </summary>
        private static readonly object s_CefLock = new object();
        private static bool s_CefStarted;
        private readonly ServerFixture server;

        public BrowserTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void UploadStoresTheFileThatTheServerReturnsOnDownload()
        {
            string token = server.Login();
            // ezbrowser_init takes a JSON object holding the server URL and BIMToken. SubmitFile
            // later uses both.
            Call(new ezbrowser_init(), JsonConvert.SerializeObject(new Dictionary<string, string> { { "url", server.BaseUrl }, { "BIMToken", token } }));
            byte[] content = new byte[70000];
            // A fixed seed makes the content the same on every run.
            new Random(9).NextBytes(content);
            // The folder is new for each run, so the file name with a space and non-ASCII
            // characters cannot collide with another file. The finally block deletes the whole
            // folder.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string path = Path.Combine(Directory.CreateDirectory(dir).FullName, "ezbrowser 上传.dwg");
            File.WriteAllBytes(path, content);
            try
            {
                string errmsg;
                // On failure SubmitFile returns null and fills errmsg. On success its result holds
                // a file_ids array.
                Dictionary<string, object> result = FileServiceHelper.SubmitFile(path, new Dictionary<string, object> { { "realname", "ezbrowser 上传.dwg" } }, out errmsg);

                Assert.True(result != null, errmsg);
                // Only one file was sent, so the first id is its affix id.
                string affixid = ((JArray)result["file_ids"])[0].ToString();
                using (WebClient client = new WebClient())
                {
                    // The download's parameters go as request headers, as the fixture reads them.
                    client.Headers["m"] = "Download";
                    client.Headers["affixid"] = affixid;
                    client.Headers["BIMToken"] = token;
                    Assert.Equal(content, client.DownloadData(server.BaseUrl + "/FileService.asmx"));
                }
                // The name went as a URL-encoded header and is stored as the file's name.
                JObject name = JObject.Parse(server.Post("FileService.asmx", new NameValueCollection { { "m", "GetFileName" }, { "affixid", affixid }, { "BIMToken", token } }));
                Assert.Equal("ezbrowser 上传.dwg", (string)name["results"]);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void UploadWithAnUnknownTokenReportsTheRefusal()
        {
            // The server does not know this token, so the upload should be refused.
            Call(new ezbrowser_init(), JsonConvert.SerializeObject(new Dictionary<string, string> { { "url", server.BaseUrl }, { "BIMToken", "no-such-token" } }));
            // GetTempFileName creates an empty file, which is then filled and later deleted.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "drawing");
            try
            {
                string errmsg;
                Dictionary<string, object> result = FileServiceHelper.SubmitFile(path, new Dictionary<string, object>(), out errmsg);

                Assert.Null(result);
                // The error message carries the HTTP status code, here 403.
                Assert.Contains("403", errmsg);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void OpenerEvalRunsTheCodeInTheOpenersContext()
        {
            StartCef();
            using (FrmBrowser opener = new FrmBrowser("about:blank", "opener"))
            {
                opener.Show();
                CefFrame frame = null;
                Stopwatch watch = Stopwatch.StartNew();
                // This waits up to 10 s, pumping messages so the control can create its browser
                // and the page its context. The control is looked up again on each pass because it
                // may not exist yet.
                while ((frame == null || frame.GetV8Context() == null) && watch.Elapsed < TimeSpan.FromSeconds(10))
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                    CefWebBrowser control = opener.Controls.Count > 0 ? opener.Controls[0] as CefWebBrowser : null;
                    frame = control == null || control.Browser == null ? null : control.Browser.GetMainFrame();
                }
                Assert.True(frame != null && frame.GetV8Context() != null, "the opener got no V8 context");

                // The opener page's function; the popup calls ezbrowser_opener_eval on the renderer thread, as CEF does.
                RecordingHandler page = new RecordingHandler();
                // This installs a global JavaScript function whose calls go to RecordingHandler.
                frame.GetV8Context().GetGlobal().SetValue("setResult", CefV8Value.CreateFunction("setResult", page), CefV8PropertyAttribute.None);
                // V8 values may only be used on the renderer thread, so the command is posted
                // there and awaited.
                CefV8Value returned = OnRenderer(() => Call(new ezbrowser_opener_eval(), "setResult(\"合同-1\", 2)", frame.Identifier.ToString()));

                // Calls holds the name, then the first argument. The second argument, 2, is not
                // recorded.
                Assert.Equal(new[] { "setResult", "合同-1" }, page.Calls);
                // The command passes back the page function's return value.
                Assert.Equal("received", returned.GetStringValue());
            }
        }

        [Fact]
        public void CompareFileReachesThePlugInsServiceOverIpc()
        {
            // The plug-in serves CADService on ipc://DC_Proxy<pid>/CADService; the browser gets DC_Proxy<pid> on its command line.
            // Both ends are in this process: under Mono every IPC channel is named "unix", so one two-way channel serves
            // both, registered before CADService's static constructor tries to add its client channel.
            string portName = "DC_Proxy" + Process.GetCurrentProcess().Id + "9";
            // A two-way IPC channel acts as both server and client in this process.
            IpcChannel channel = new IpcChannel(portName);
            ChannelServices.RegisterChannel(channel, false);
            PlugInService plugIn = new PlugInService();
            // This publishes plugIn under the object URI "CADService" on the channel's port.
            RemotingServices.Marshal(plugIn, typeof(CADService).Name);
            // ServiceId is private and static. Setting it makes the browser's CADService connect
            // to this port.
            typeof(CADService).GetField("ServiceId", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, portName);
            try
            {
                string files = "[{\"fileName\":\"a.dwg\",\"fileSavePath\":\"x/1\"},{\"fileName\":\"a.dwg\",\"fileSavePath\":\"x/2\"}]";
                Call(new ezbrowser_compare_file(), "orguid", files);

                // The JSON text arrives at the plug-in's side unchanged.
                Assert.Equal(files, plugIn.Compared);
            }
            finally
            {
                // Disconnecting and unregistering let later tests register channels of their own
                // again.
                RemotingServices.Disconnect(plugIn);
                ChannelServices.UnregisterChannel(channel);
            }
        }

        /// <summary>Calls a JavaScript function's command with string arguments, as JsCommandHandler.Execute does.</summary>
        internal static CefV8Value Call(BaseCommand command, params string[] arguments)
        {
            // Execute gets a null "this" object, and each string becomes a V8 string.
            return command.Execute(CefV8Value.CreateNull(), Array.ConvertAll(arguments, CefV8Value.CreateString));
        }

        private static T OnRenderer<T>(Func<T> func)
        {
            T result = default(T);
            Exception error = null;
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                // PostTask returns false when the task cannot be posted, which fails the assert
                // instead of waiting out the timeout.
                Assert.True(CefRuntime.PostTask(CefThreadId.Renderer, new Task(delegate
                {
                    try
                    {
                        result = func();
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    // The event is set after the try/catch, so the waiting thread also wakes when
                    // func throws.
                    done.Set();
                })));
                Assert.True(done.WaitOne(TimeSpan.FromSeconds(10)), "renderer task timed out");
            }
            if (error != null)
            {
                // The renderer's exception is rethrown on the test thread, wrapped as the inner
                // exception.
                throw new Exception("renderer task failed", error);
            }
            return result;
        }

        /// <summary>Starts the CEF runtime once per process, as Bootstrap.Program does.</summary>
        internal static void StartCef()
        {
            lock (s_CefLock)
            {
                if (!s_CefStarted)
                {
                    CefRuntime.Load();
                    // MultiThreadedMessageLoop lets CEF run its own loop threads, so tests only
                    // need Application.DoEvents.
                    CefRuntime.Initialize(new CefMainArgs(new string[0]), new CefSettings { MultiThreadedMessageLoop = true }, new Xilium.CefGlue.YZ.YZApp(), IntPtr.Zero);
                    // The flag is set only after Initialize returns. If it throws, the flag stays
                    // false and a later call tries again.
                    s_CefStarted = true;
                }
            }
        }

        /// <summary>
        /// Wraps an Action as a CefTask so that it can be posted to a CEF thread.
        /// </summary>
        private sealed class Task : CefTask
        {
            private readonly Action action;

            public Task(Action action)
            {
                this.action = action;
            }

            protected override void Execute()
            {
                action();
            }
        }

        /// <summary>A page function: records its name and first argument and returns "received".</summary>
        private sealed class RecordingHandler : CefV8Handler
        {
            public readonly List<string> Calls = new List<string>();

            /// <summary>
            /// Returning true tells V8 the call was handled, and returnValue becomes the JavaScript
            /// result.
            /// </summary>
            protected override bool Execute(string name, CefV8Value obj, CefV8Value[] arguments, out CefV8Value returnValue, out string exception)
            {
                Calls.Add(name);
                Calls.Add(arguments.Length > 0 ? arguments[0].GetStringValue() : null);
                returnValue = CefV8Value.CreateString("received");
                exception = null;
                return true;
            }
        }

        /// <summary>The plug-in's side of the IPC join: records what the page asked to compare.</summary>
        private sealed class PlugInService : CADService
        {
            /// <summary>
            /// CompareFile sets this on the remoting thread that serves the call. The test reads it
            /// after Call has returned.
            /// </summary>
            public string Compared;

            public override string CompareFile(string fileJSON)
            {
                Compared = fileJSON;
                return null;
            }

            public override void UploadSheetFile(string fileJSON)
            {
            }
        }
    }
}
