extern alias plugin;
using System;
using System.Data;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.Windows;
using BIMDesignPanel = plugin::SYNEVAN.FenraDex.Forms.BIMDesignPanel;
using BIMProjectPanel = plugin::SYNEVAN.FenraDex.Forms.BIMProjectPanel;
using PrjInitInfo = plugin::SYNEVAN.FenraDex.PrjInitInfo;

namespace FenraDex.Tests
{
    /// <summary>
    /// The palette as CadApp.ShowBimPanel joins it (its module filter is a hidden string, so sign-in doesn't get there), and
    /// design tree nodes made from their server rows as the design tree makes them. Call on the host's UI thread.
    /// </summary>
    internal static class Palette
    {
        private const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        /// <summary>The seed's project 示例项目.</summary>
        public const string Project = "3f6d2b8a-1c4e-4a57-9b2d-6e0f8c1a2b34";

        public static BIMProjectPanel Open(out PaletteSet palette, Action<DataTable> addModules = null)
        {
            var modules = (DataSet)PlugIn("DataService").GetMethod("GetCadModules", new[] { typeof(bool) }).Invoke(null, new object[] { true });
            addModules?.Invoke(modules.Tables[0]);
            var projects = new BIMProjectPanel();
            palette = new PaletteSet("FenraDex") { Visible = true, Dock = DockSides.Right };
            palette.Add("FenraDex", projects);
            projects.InitMultiTabs(modules);
            return projects;
        }

        /// <summary>The palette in the seed's project, as ProjectSelect.ShowProject sets it.</summary>
        public static BIMProjectPanel OpenInProject(out PaletteSet palette)
        {
            BIMProjectPanel projects = Open(out palette);
            ((Control)typeof(BIMDesignPanel).GetField("PrjName", Any).GetValue(projects.DesignPanel)).Text = "示例项目";
            projects.PrjInitInfo = new PrjInitInfo(Project) { PrjName = "示例项目", PrjCode = "P2026-001" };
            return projects;
        }

        public static TreeView Tree(BIMProjectPanel projects)
        {
            return (TreeView)typeof(BIMDesignPanel).GetField("CatalogTreeView", Any).GetValue(projects.DesignPanel);
        }

        public static TreeNode CatalogNode(BIMProjectPanel projects, int catalogID)
        {
            var info = (DataSet)PlugIn("DataUtility").GetMethod("GetCatalogInfo", Any, null, new[] { typeof(int) }, null).Invoke(null, new object[] { catalogID });
            return (TreeNode)typeof(BIMDesignPanel).GetMethod("CreateCatalogTreeNode", Any, null, new[] { typeof(DataRow) }, null).Invoke(projects.DesignPanel, new object[] { info.Tables[0].Rows[0] });
        }

        private static Type PlugIn(string name)
        {
            return typeof(BIMProjectPanel).Assembly.GetType("SYNEVAN.FenraDex." + name, true);
        }
    }
}
