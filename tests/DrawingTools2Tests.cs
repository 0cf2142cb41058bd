extern alias plugin;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using FrmCreateBuiltDrawing = plugin::SYNEVAN.FenraDex.Forms.FrmCreateBuiltDrawing;

namespace FenraDex.Tests
{
    /// <summary>
    /// Drawing tools (jobs F7–F12): run as their menu rows run them, on a drawing that CheckInTests' set-up puts on the
    /// server and in the tree.
    /// </summary>
    [Collection("host")]
    public class DrawingTools2Tests
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        private readonly HostFixture host;
        private readonly CheckInTests ci;
        private readonly Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");

        public DrawingTools2Tests(HostFixture host)
        {
            this.host = host;
            ci = new CheckInTests(host);
        }

        [Fact]
        public void ABuiltDrawingIsCopiedFromTheCheckedDrawingAndUploaded()
        {
            ci.SetUp();
            try
            {
                // The check area's root stands in the tree beside the work area, as the project's roots are loaded.
                host.OnUi(() => { ci.tree.Nodes.Add(Palette.CatalogNode(ci.projects, 6)); ci.tree.SelectedNode = ci.node; return 0; });
                ci.Run("生成构造柱图", "CreateBuiltDrawing", ci.node);
                var frm = (FrmCreateBuiltDrawing)HostFixture.WaitFor(() => box() ?? HostFixture.OpenForm(f => f is FrmCreateBuiltDrawing), "the built-drawing window");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                Func<string, object> field = n => typeof(FrmCreateBuiltDrawing).GetField(n, Any).GetValue(frm);
                // The selected drawing comes ticked; an empty name is refused.
                host.Post(() => ((Button)field("btnOK")).PerformClick());
                Assert.Equal("没有输入图纸名称！", host.CloseMessageBox());
                host.Post(() => { ((TextBox)field("txtDrawingType")).Text = "构造柱"; ((Button)field("btnOK")).PerformClick(); });
                Assert.Equal("生成构造柱图已完成！", host.CloseMessageBox());
                string files = host.Server.Post("FileService.asmx", new NameValueCollection { { "m", "GetFileData2" }, { "catalogID", "1" }, { "BIMToken", ci.token } });
                // The copy, under the server's next modified name, is on the server beside the drawing and in the local folder.
                string built = System.IO.Path.GetFileNameWithoutExtension(ci.name) + "-M1.dwg";
                Assert.Contains(built, files);
                Assert.Contains("A-101", ci.Texts(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(host.OnUi(() => ci.projects.DesignPanel.GetFilePath(ci.node))), built)));
            }
            finally
            {
                host.OnUi(() => { HostFixture.OpenForm(f => f is FrmCreateBuiltDrawing)?.Close(); return 0; });
                ci.TearDown();
            }
        }
    }
}
