extern alias plugin;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;
using BIMDesignPanel = plugin::SYNEVAN.FenraDex.Forms.BIMDesignPanel;
using FrmUploadQueue = plugin::SYNEVAN.FenraDex.Forms.FrmUploadQueue;

namespace FenraDex.Tests
{
    /// <summary>
    /// The plug-in's background upload queue (FrmUploadQueue), run in the CAD host stand-in against the server replacement.
    /// </summary>
    [Collection("host")]
    public class QueueTests
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        private readonly HostFixture host;

        public QueueTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void AFileQueuedForBackgroundUploadIsUploadedByTheQueueTimer()
        {
            host.SignIn();
            string src = Path.Combine(Path.GetTempPath(), "Q-" + Guid.NewGuid().ToString("N") + ".dwg");
            File.WriteAllText(src, "queued drawing " + src);

            // An attachment upload as EZGridViewPanel makes it: a BIMFile uploads in the background, i.e. queues the file.
            var args = new object[] { null, src, "dataid-1", "fkField", "7", null, null };
            BIMDesignPanel panel = null;
            // The row is read in the same call on the UI thread, before the queue timer (which other tests' palettes start) can tick there.
            string affixid = null, queued = null, state = null;
            DataRow row = null;
            Assert.True(host.OnUi(() =>
            {
                panel = new BIMDesignPanel(); // the palette's panel, whose progress bar the queue timer updates
                object file = Activator.CreateInstance(PlugIn("BIMFile"), "正在上传文件");
                if (!(bool)file.GetType().GetMethods().First(m => m.Name == "Upload1" && m.GetParameters().Length == 7).Invoke(file, args)) return false;
                affixid = (string)args[5];
                row = FrmUploadQueue.GetFileSet().Rows.Cast<DataRow>().Single(r => ((string)r["params"]).Contains(affixid));
                state = (string)row["state"];
                Assert.False(File.Exists(Path.Combine(host.Server.DataDir, "files", affixid)));
                queued = Directory.GetFiles(FrmUploadQueue.QueueDirectory, Path.GetFileName(src), SearchOption.AllDirectories).Single();
                return true;
            }), (string)args[6]);
            Assert.Equal("等待", state);

            // The queue timer's tick (started by StartQueue from the palette) takes the row and uploads it on a worker.
            MethodInfo tick = typeof(FrmUploadQueue).GetMethod("s_Timer_Tick", Any);
            FieldInfo workers = typeof(FrmUploadQueue).GetField("s_WorkerCount", Any);
            try
            {
                HostFixture.WaitFor(() => host.OnUi(() =>
                {
                    if ((string)row["state"] == "等待")
                    {
                        tick.Invoke(null, new object[] { null, EventArgs.Empty });
                    }
                    return (string)row["state"] != "上传中" && (int)workers.GetValue(null) == 0;
                }), "the queued upload; the host wrote: " + host.Output);
                Assert.True("成功" == (string)row["state"], row["error"] + " " + host.Server.Output);

                Assert.Equal(File.ReadAllBytes(src), File.ReadAllBytes(Path.Combine(host.Server.DataDir, "files", affixid)));
                // Both the queueing and the queued upload post the file for the data row it was uploaded for.
                JToken[] posted = JObject.Parse(File.ReadAllText(Path.Combine(host.Server.DataDir, "postedfiles.json")))["rows"].Where(p => (string)p["affixid"] == affixid).ToArray();
                Assert.Equal(2, posted.Length);
                Assert.All(posted, p => Assert.Equal("dataid-1 fkField 7", p["dataId"] + " " + p["fkField"] + " " + p["fkValue"]));
                Assert.False(File.Exists(queued));
                Assert.Empty(host.OnUi(() => FrmUploadQueue.GetFileSet().Select("state <> '成功'")));

                // An upload by the web client's asynchronous call (CallWebClientAsync) to where nothing listens ends with its error.
                object direct = Activator.CreateInstance(PlugIn("BIMFile"), "正在上传文件");
                direct.GetType().GetProperty("CallWebClientAsync").SetValue(direct, true);
                MethodInfo uploadFile = PlugIn("FileService").GetMethod("UploadFile", Any, null, new[] { typeof(string), typeof(bool), PlugIn("EZWebClient"), typeof(string) }, null);
                Task failed = Task.Run(() => uploadFile.Invoke(direct, new object[] { "http://127.0.0.1:1/FileService.asmx", false, Activator.CreateInstance(PlugIn("EZWebClient")), src }));
                Assert.True(((IAsyncResult)failed).AsyncWaitHandle.WaitOne(60000), "the failed upload's end");
                Assert.IsType<System.Net.WebException>(failed.Exception.InnerException.InnerException);
            }
            finally
            {
                // The done row stays listed (for three days) in the saved queue: it leaves, so that other tests find the queue empty.
                // The panel goes too: it would refresh its tree (with no project) whenever a project is chosen.
                host.OnUi(() => { row.Table.Rows.Remove(row); FrmUploadQueue.SaveFileSet(); panel.Dispose(); return 0; });
                File.Delete(src);
            }
        }

        private static Type PlugIn(string name)
        {
            return typeof(FrmUploadQueue).Assembly.GetType("SYNEVAN.FenraDex." + name, true);
        }
    }
}
