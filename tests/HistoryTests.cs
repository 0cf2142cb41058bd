/*
 * Checks that the history window lists a drawing's two server versions newest first, and shows the
 * focused version's remark. The drawing is created with an uploaded affix and then given a remark.
 * SaveVersionFromCadFile keeps that as version 0. A second upload with VersionNo 1 and a new
 * remark follows. The window is opened by posting ShowFileHistory, and the test waits for two rows
 * or a message box. It then moves the grid's current row to check that the remark box follows the
 * focused row.
 */
extern alias plugin;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using Newtonsoft.Json.Linq;
using Xunit;
using BIMHelper = plugin::SYNEVAN.FenraDex.BIMHelper;
using FrmHistoryVersion = plugin::SYNEVAN.FenraDex.Forms.FrmHistoryVersion;

namespace FenraDex.Tests
{
    /// <summary>
    /// The version-history job (查看历史版本): the versions the server keeps for a drawing, in the plug-in's history window.
    /// </summary>
    [Collection("host")]
    public class HistoryTests
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        private readonly HostFixture host;
        /// <summary>
        /// xUnit builds a new instance for each test, so this token belongs to one run of the test.
        /// </summary>
        private string token;

        public HistoryTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void TheHistoryWindowShowsBothVersionsNewestFirstAndTheFocusedOnesRemark()
        {
            // Signed in as FrmLogin does; the drawing is put on the server with the calls the plug-in's uploads make.
            host.SignIn();
            token = host.Server.Login();
            string name = "H-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".dwg";
            // Call's result is the new file's id, which every later call and ShowFileHistory use.
            int fileID = (int)host.Server.Call(token, "EnterpriseServices.AddFile2", new JObject { ["@CatalogID"] = 1, ["@FileName"] = name, ["@ThumbAffixID"] = host.Server.Upload(token, name, Encoding.UTF8.GetBytes("v0")) });
            host.Server.Call(token, "UpdateFileInfo", new JObject { ["Description"] = "首次上传", ["fileid"] = fileID });
            // The remark set just before this call is the one the older row is expected to show.
            host.Server.Call(token, "SaveVersionFromCadFile", new JObject { ["fileid"] = fileID });
            host.Server.Call(token, "UpdateFileInfo", new JObject { ["AffixID"] = host.Server.Upload(token, name, Encoding.UTF8.GetBytes("v1")), ["VersionNo"] = 1, ["Description"] = "修改了图框", ["fileid"] = fileID });

            // As ViewHistoryVersion opens it; a failed query shows a message box instead of rows.
            host.Post(() => BIMHelper.ShowFileHistory(fileID, Path.GetTempPath(), "查看历史版本"));
            var frm = (FrmHistoryVersion)HostFixture.WaitFor(() => HostFixture.OpenForm(f => f is FrmHistoryVersion), "the history window");
            try
            {
                var view = (GridView)Field(frm, "_gridView");
                var grid = (DataGridView)All((Control)Field(frm, "_gridControl")).First(c => c is DataGridView);
                Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");
                // Either outcome ends the wait; a message box means the query failed.
                HostFixture.WaitFor(() => host.OnUi(() => grid.RowCount == 2) || box() != null, "the versions in the grid");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());

                // Values are compared as displayed text, so the version numbers are strings.
                Assert.Equal(new[] { "1", "0" }, Column(grid, "主版本号"));
                Assert.Equal(new[] { "修改了图框", "首次上传" }, Column(grid, "备注"));
                Assert.Equal(new[] { name, name }, Column(grid, "文件名称"));
                Assert.Equal(new[] { "管理员", "管理员" }, Column(grid, "上传人"));

                // The newest version is focused with its remark; a click on the older one shows its remark.
                Assert.Equal("修改了图框", host.OnUi(() => ((TextBox)Field(frm, "txtVersionDesc")).Text));
                // Setting CurrentCell on the first visible column moves the grid's current row the
                // way a click would.
                host.OnUi(() => grid.CurrentCell = grid.Rows[1].Cells[grid.Columns.Cast<DataGridViewColumn>().First(c => c.Visible).Index]);
                // The view's focused handle follows the grid's current row.
                Assert.Equal(1, host.OnUi(() => view.FocusedRowHandle));
                Assert.Equal("首次上传", host.OnUi(() => ((TextBox)Field(frm, "txtVersionDesc")).Text));
            }
            finally
            {
                host.OnUi(() => { frm.Close(); return 0; });
            }
        }

        private string[] Column(DataGridView grid, string header)
        {
            return host.OnUi(() =>
            {
                // Only visible columns are matched, so a hidden column with the same header is
                // never read.
                int i = grid.Columns.Cast<DataGridViewColumn>().First(c => c.Visible && c.HeaderText == header).Index;
                // Each cell's formatted value is converted to a string, so a null value becomes an
                // empty string.
                return grid.Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[i].FormattedValue)).ToArray();
            });
        }

        private static IEnumerable<Control> All(Control parent)
        {
            // Every descendant control, each parent before its children.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        private static object Field(object o, string name)
        {
            return o.GetType().GetField(name, Any).GetValue(o);
        }
    }
}
