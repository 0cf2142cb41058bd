extern alias plugin;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.Windows;
using Xunit;
using BIMProjectPanel = plugin::SYNEVAN.FenraDex.Forms.BIMProjectPanel;

namespace FenraDex.Tests
{
    /// <summary>
    /// Data-model jobs of the design tree and the module grids: a catalog's page node with its detail rows, the grid's dictionary
    /// pickers.
    /// </summary>
    [Collection("host")]
    public class DataFormsTests
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        private readonly HostFixture host;

        public DataFormsTests(HostFixture host)
        {
            this.host = host;
        }

        [Fact]
        public void ACatalogsPageNodeListsTheDetailRowsOfItsMasterRowByTheirTitles()
        {
            host.SignIn();
            // The settings that sign-in reads: the master model (MasterDataID).
            host.OnUi(() => PlugIn("BIMConfig").GetMethod("InitConfigCache", Any).Invoke(null, null));
            PaletteSet palette = null;
            try
            {
                // 设计工作区 expanded, then 结构: its entity row (the seed's 门窗图集, a row of the master model 标准图集) is a page node.
                TreeNode root = host.OnUi(() =>
                {
                    BIMProjectPanel projects = Palette.OpenInProject(out palette);
                    return Palette.Tree(projects).Nodes[Palette.Tree(projects).Nodes.Add(Palette.CatalogNode(projects, 1))];
                });
                Func<string, TreeNode> node = path => host.OnUi(() =>
                {
                    TreeNode n = root;
                    foreach (string name in path.Split('/')) n = n?.Nodes.Cast<TreeNode>().FirstOrDefault(c => c.Text == name);
                    return n;
                });
                Func<Form> box = () => HostFixture.OpenForm(f => f.GetType().Name == "MessageBoxForm");
                host.Post(() => root.Expand());
                host.Post(() => node("结构").Expand());
                TreeNode page = HostFixture.WaitFor(() => box() != null ? root : node("结构/门窗图集"), "the page node");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                // Expanded: the detail model's rows under that master row (GetForeignKey, OpenDataView1), named by the title column (GetTitleField).
                host.Post(() => page.Expand());
                HostFixture.WaitFor(() => box() != null || host.OnUi(() => page.Nodes.Count > 0 && page.Nodes[0].Text != ""), "the page's rows");
                Assert.True(box() == null, box() == null ? null : host.CloseMessageBox());
                Assert.Equal(new[] { "12J609-防火门窗.pdf", "16J607-建筑节能门窗.pdf" }, host.OnUi(() => page.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray()));
            }
            finally
            {
                host.OnUi(() => { BIMProjectPanel.Close(); palette?.Dispose(); return 0; });
            }
        }

        private static IEnumerable<Control> All(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        private static Type PlugIn(string name)
        {
            return typeof(BIMProjectPanel).Assembly.GetType("SYNEVAN.FenraDex." + name, true);
        }
    }
}
