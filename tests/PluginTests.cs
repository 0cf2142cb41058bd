/*
 * Drives the plug-in's sign-in, connection set-up, browser launch and compare window inside the
 * one host shared by the "host" collection, whose UI thread runs the plug-in's forms. Each test
 * posts input to that thread or calls the plug-in there through OnUi, then polls with
 * HostFixture.WaitFor until a form opens or closes, or reads the plug-in's static fields by
 * reflection. The sign-in test's successful attempt sets WebService's address and token, which its
 * module read then uses.
 */
extern alias plugin;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AxCompareDWGXLib;
using Xunit;
using BIMHelper = plugin::SYNEVAN.FenraDex.BIMHelper;
using FrmDwgCompare = plugin::SYNEVAN.FenraDex.Forms.FrmDwgCompare;
using FrmLogin = plugin::SYNEVAN.FenraDex.Forms.FrmLogin;

namespace FenraDex.Tests
{
    /// <summary>
    /// The plug-in's own jobs, run through its code in the CAD host stand-in.
    /// </summary>
    [Collection("host")]
    public class PluginTests
    {
        private readonly HostFixture host;

        public PluginTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void ElgSignsInTheSeededAccountAfterRefusingAnEmptyAccountAndAWrongPassword()
        {
            // Command only posts to the UI thread, so the sign-in form is found by polling the
            // open forms.
            host.Command("ELG");
            var login = (FrmLogin)HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmLogin), "the sign-in form");

            // SignIn does not wait; CloseMessageBox waits for the refusal and closes it, which
            // leaves the form ready for the next attempt.
            SignIn(login, "", "");
            Assert.Equal("用户名不可以为空，请输入用户名。", host.CloseMessageBox());
            SignIn(login, "admin", "wrong");
            Assert.Equal("用户名或密码错误！", host.CloseMessageBox());
            SignIn(login, "admin", "admin123");
            // A good account shows no message box: the form closing is the only sign that sign-in
            // went through.
            HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmLogin) == null, "the sign-in form to close");

            Assert.Equal(host.Server.BaseUrl, Field("WebService", "s_Url"));
            Assert.False(string.IsNullOrEmpty((string)Field("WebService", "s_Token")));
            // The modules that the palette is built from, read with the session's token.
            var modules = (System.Data.DataSet)host.OnUi(() => PlugIn("DataService").GetMethod("GetCadModules", new[] { typeof(bool) }).Invoke(null, new object[] { true }));
            // GetCadModules gets the session's token from the sign-in above, so this row shows the
            // token was accepted.
            Assert.Contains(modules.Tables[0].Rows.Cast<System.Data.DataRow>(), r => (string)r["ModuleType"] == "pro_design");
        }

        [Fact]
        public void TheConnectionsSetUpLeaveSsl3Off()
        {
            // SecurityProtocol is process-wide, so it is put back in the finally block and other
            // tests' connections keep their setting.
            var was = System.Net.ServicePointManager.SecurityProtocol;
            try
            {
                PlugIn("FileService").GetMethod("InitServerCertificateValidation", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                var now = System.Net.ServicePointManager.SecurityProtocol;
#pragma warning disable CS0618
                Assert.Equal((System.Net.SecurityProtocolType)0, now & System.Net.SecurityProtocolType.Ssl3);
#pragma warning restore CS0618
                // Tls12 masked out must equal Tls12, so this holds only when the flag is set.
                Assert.Equal(System.Net.SecurityProtocolType.Tls12, now & System.Net.SecurityProtocolType.Tls12);
            }
            finally
            {
                System.Net.ServicePointManager.SecurityProtocol = was;
            }
        }

        [Fact]
        public void APageOpensInTheBrowserProgramWithItsAddress()
        {
            var p = (System.Diagnostics.Process)host.OnUi(() => BIMHelper.ShowWebBrowser("项目主页", host.Server.BaseUrl + "/page.html"));
            try
            {
                Assert.NotNull(p);
                // The plug-in appends access_token to the page's address inside the quoted url
                // argument.
                Assert.StartsWith("url=\"" + host.Server.BaseUrl + "/page.html?access_token=", p.StartInfo.Arguments);
                Assert.Contains("chrome.title=\"项目主页\"", p.StartInfo.Arguments);
                // WaitForExit returning false means the process was still running after three
                // seconds.
                Assert.False(p.WaitForExit(3000), "the browser program ended at once");
            }
            finally
            {
                // Only a process that is still running is killed, since the process may have ended
                // on its own.
                if (p != null && !p.HasExited) p.Kill();
            }
        }

        private void SignIn(FrmLogin login, string account, string pwd)
        {
            host.Post(() =>
            {
                Control<TextBox>(login, "tbx_Account").Text = account;
                Control<TextBox>(login, "tbx_Pwd").Text = pwd;
                Control<Button>(login, "btn_OK").PerformClick();
            });
        }

        private static T Control<T>(Form form, string name)
        {
            // Control fields are private instance fields of the form class.
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static Type PlugIn(string name)
        {
            return typeof(FrmLogin).Assembly.GetType("SYNEVAN.FenraDex." + name, true);
        }

        private static object Field(string type, string name)
        {
            // The session values are non-public static fields on the named plug-in type.
            return PlugIn(type).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        [Fact]
        public void CompareOpensTheCompareWindowWithBothVersionsInTheControl()
        {
            // A fresh directory under a new GUID keeps the two files apart from earlier runs.
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            string baseFile = Path.Combine(dir, "A-101 v1.dwg"), compareFile = Path.Combine(dir, "A-101 v2.dwg");
            File.WriteAllText(baseFile, "v1");
            File.WriteAllText(compareFile, "v2");

            host.OnUi(() => { BIMHelper.CompareCadFile(baseFile, compareFile, false, true); return 0; });
            var frm = (FrmDwgCompare)HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmDwgCompare), "the compare window");
            var control = (AxCompareDWGX)typeof(FrmDwgCompare).GetField("axCompareDWGX", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(frm);
            // The control's file names fill in after the window opens, so the test polls until the
            // first one is no longer empty.
            HostFixture.WaitFor(() => host.OnUi(() => control.FirstDWGFile) != "", "the files in the control");

            // The compare file lands in the control's first slot and the base file in its second.
            Assert.Equal(compareFile, host.OnUi(() => control.FirstDWGFile));
            Assert.Equal(baseFile, host.OnUi(() => control.SecondDWGFile));
            host.OnUi(() => { frm.Close(); return 0; });
            // Closing the window is expected to delete both files.
            Assert.False(File.Exists(baseFile) || File.Exists(compareFile));
        }
    }

    /// <summary>
    /// Every class in the "host" collection gets this single HostFixture, so all of them share one
    /// host process and one server.
    /// </summary>
    [CollectionDefinition("host")]
    public class HostCollection : ICollectionFixture<HostFixture>
    {
    }
}
