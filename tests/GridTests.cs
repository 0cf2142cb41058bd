/*
 * Checks that a background download shows up as one row in the transfer queue window and that 删除全部
 * empties both the window and the queue. A plug-in file object is created by reflection, marked as
 * a background download, and asked to download, which queues it. Then the queue window is opened
 * on the UI thread. The test reads the row two ways: as a DataRow through the view, and as
 * displayed cells through the DataGridView found among the grid control's children.
 */
extern alias plugin;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using Xunit;
using FrmUploadQueue = plugin::SYNEVAN.FenraDex.Forms.FrmUploadQueue;

namespace FenraDex.Tests
{
    /// <summary>
    /// The plug-in's grid windows, shown through the DevExpress replacement (stubs/DevExpress) in the CAD host stand-in.
    /// </summary>
    [Collection("host")]
    public class GridTests
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        private readonly HostFixture host;

        public GridTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void TheUploadQueueShowsAQueuedDownloadAndEmptiesOnDeleteAll()
        {
            host.SignIn();
            // The save path contains the affix id, so it is unique per run and the filepath
            // assertion can only match this download.
            string affixid = Guid.NewGuid().ToString(), savePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "A-101 " + affixid + ".dwg");
            FrmUploadQueue frm = host.OnUi(() =>
            {
                // A background download, queued as the plug-in's file transfers queue it, then the queue window.
                object file = Activator.CreateInstance(PlugIn("BIMFile"), "正在下载文件");
                file.GetType().GetProperty("BackgroundDownload").SetValue(file, true);
                // The parameter types pick the three-argument Download overload; the extra options
                // dictionary is passed as null.
                file.GetType().GetMethod("Download", new[] { typeof(string), typeof(string), typeof(Dictionary<string, object>) })
                    .Invoke(file, new object[] { affixid, savePath, null });
                FrmUploadQueue.ShowQueueForm();
                // The form is looked up after ShowQueueForm returns, still on the UI thread.
                return (FrmUploadQueue)HostFixture.OpenForm(f => f is FrmUploadQueue);
            });
            try
            {
                var view = (GridView)Field(frm, "gridView");
                // The rows are displayed by a DataGridView nested somewhere inside the grid
                // control, so every descendant is searched.
                var grid = (DataGridView)All(((GridControl)Field(frm, "gridControl"))).First(c => c is DataGridView);
                // The wait requires columns as well as the row, because the header lookup below
                // needs them. The row count in the message is read once, before waiting.
                HostFixture.WaitFor(() => host.OnUi(() => grid.RowCount == 1 && grid.Columns.Count > 0), "the queued row in the grid; rows " + host.OnUi(() => grid.RowCount));

                // Handle 0 is the first and only row.
                DataRow row = host.OnUi(() => view.GetDataRow(0));
                Assert.Equal(1, host.OnUi(() => view.RowCount));
                Assert.Equal(savePath, row["filepath"]);
                Assert.Equal("下载", row["uploadtype"]);
                Assert.Contains(affixid, (string)row["params"]);
                // The column is found by header text, and the check uses the value as displayed,
                // suffix included.
                Assert.EndsWith(" - 正在下载文件", host.OnUi(() => (string)grid.Rows[0].Cells[grid.Columns.Cast<DataGridViewColumn>().First(c => c.HeaderText == "项目名称").Index].FormattedValue));
                Assert.StartsWith("已缓存1个文件", host.OnUi(() => ((Label)Field(frm, "labelInfo")).Text));

                // 删除全部 (linkDelAll): the row leaves the queue and the grid.
                host.OnUi(() => { typeof(Control).GetMethod("OnClick", Any).Invoke(Field(frm, "linkDelAll"), new object[] { EventArgs.Empty }); return 0; });
                HostFixture.WaitFor(() => host.OnUi(() => grid.RowCount == 0), "the grid to empty");
                Assert.Equal(0, host.OnUi(() => view.RowCount));
                // The queue's backing table must be empty too, not just the view.
                Assert.Equal(0, host.OnUi(() => FrmUploadQueue.GetFileSet().Rows.Count));
            }
            finally
            {
                host.OnUi(() => { frm.Close(); return 0; });
            }
        }


        private static IEnumerable<Control> All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        /// <summary>
        /// Reads an instance field of any visibility by name.
        /// </summary>
        private static object Field(object o, string name)
        {
            return o.GetType().GetField(name, Any).GetValue(o);
        }

        private static Type PlugIn(string name)
        {
            return typeof(FrmUploadQueue).Assembly.GetType("SYNEVAN.FenraDex." + name, true);
        }
    }
}
