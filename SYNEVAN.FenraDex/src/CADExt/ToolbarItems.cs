/*
 * Builds and runs the plugin's custom AutoCAD toolbar from a static table of button definitions.
 * The static constructor fills s_Items with fixed rows, and Create then matches each row against
 * server menu definitions, drops rows the server does not know, adds extra rows for duplicate
 * server entries, and turns each remaining row with an icon file into a toolbar button. A button's
 * callback leads to Execute, which passes ExecInMain to CadApp.SetTimeout. ExecInMain runs the
 * three local review commands directly and sends every other command through Get, Check and
 * CheckFileMenuPermision before ProjectMenu.ExecuteCmd. State shared between these steps lives in
 * s_Items, so Create must run before Get or Check can succeed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using System.Data;
using System.IO;
using SYNEVAN.FenraDex.Forms;
using Autodesk.AutoCAD.Interop;

namespace SYNEVAN.FenraDex.CADExt
{
    public class ToolbarItems
    {
        #region 构建工具栏按钮

        /// <summary>
        /// Shared table of button definitions. Name is the key used for lookups, for the icon file
        /// name and for the command callback. Data holds the matching server menu row and 可用目录
        /// holds its catalog types; both stay DBNull until Create fills them.
        /// </summary>
        public static DataTable s_Items;

        static ToolbarItems()
        {
            // Separator and Data are typed columns; the rest are strings. A row with no Separator
            // value holds DBNull, which Create reads as false.
            s_Items = new DataTable();
            s_Items.Columns.Add("Name");
            s_Items.Columns.Add("Text");
            s_Items.Columns.Add("ToolTip");
            s_Items.Columns.Add("Image");
            s_Items.Columns.Add("Separator", typeof(bool));
            s_Items.Columns.Add("Data", typeof(object));
            s_Items.Columns.Add("可用目录");

            // Each row is added to the table first and filled afterwards; the values are set on
            // the row already in the table. Rows keep this order, which later becomes the button
            // order on the toolbar.
            DataRow row = s_Items.NewRow();
            s_Items.Rows.Add(row);
            row["Name"] = "发起校审";
            row["Text"] = "发起校审:发起当前选择节点的校审任务";
            row["ToolTip"] = "发起当前选择节点的校审任务";

            row = s_Items.NewRow();
            s_Items.Rows.Add(row);
            row["Name"] = "修改校审点";
            row["Text"] = "修改校审点:修改当前CAD中选择图元的批注内容";
            row["ToolTip"] = "修改当前CAD中选择图元的批注内容";

            row = s_Items.NewRow();
            s_Items.Rows.Add(row);
            row["Name"] = "删除校审点";
            row["Text"] = "删除校审点:删除当前选择文件的所有校审点";
            row["ToolTip"] = "删除当前选择CAD文档中的校审点";

            row = s_Items.NewRow();
            s_Items.Rows.Add(row);
            row["Name"] = "天创";
            row["Text"] = "天创:打开天创电子施工图";
            row["ToolTip"] = "打开天创电子施工图";
            // Separator true makes Create add a separator right after this row's button.
            row["Separator"] = true;

            row = s_Items.NewRow();
            s_Items.Rows.Add(row);
            row["Name"] = "签批表模板";
            row["Text"] = "签批表模板:插入签批申办表模板";
            row["ToolTip"] = "用于插入施工图签批表模版至电子施工图CAD文档中";

            #region 屏蔽功能
            // The two layout-related rows are only defined when not in base-version mode, so in
            // that mode they never reach the toolbar.
            if (!BIMConfig.IsFenraDexBaseVersion)
            {
                row = s_Items.NewRow();
                s_Items.Rows.Add(row);
                row["Name"] = "需求分析";
                row["Text"] = "需求分析:当前节点进行需求分析";
                row["ToolTip"] = "用于当前节点进行需求分析";

                row = s_Items.NewRow();
                s_Items.Rows.Add(row);
                row["Name"] = "开始排版";
                row["Text"] = "开始排版:当前节点进行排版";
                row["ToolTip"] = "用于当前节点进行排版";
                row["Separator"] = true;
            }
            #endregion

            row = s_Items.NewRow();
            s_Items.Rows.Add(row);
            row["Name"] = "AI提取图名";
            row["Text"] = "AI提取图名:智能提取当前图纸图名";
            row["ToolTip"] = "用于智能提取当前图纸图名";

            row = s_Items.NewRow();
            s_Items.Rows.Add(row);
            row["Name"] = "AI设备表";
            row["Text"] = "AI设备表:智能提取当前图纸设备表";
            row["ToolTip"] = "用于智能提取当前图纸设备表";

            row = s_Items.NewRow();
            s_Items.Rows.Add(row);
            row["Name"] = "AI图框";
            row["Text"] = "AI图框:智能提取当前图纸图框";
            row["ToolTip"] = "用于智能提取当前图纸图框";

            row = s_Items.NewRow();
            s_Items.Rows.Add(row);
            row["Name"] = "AI会签表";
            row["Text"] = "AI会签表:智能提取当前图纸会签表";
            row["ToolTip"] = "用于智能提取当前图纸会签表";
            row["Separator"] = false;

            row = s_Items.NewRow();
            s_Items.Rows.Add(row);
            row["Name"] = "AI电气系统图";
            row["Text"] = "AI电气系统图:智能提取当前图纸电气系统图";
            row["ToolTip"] = "用于智能提取当前图纸电气系统图";

            row = s_Items.NewRow();
            s_Items.Rows.Add(row);
            row["Name"] = "AI箱柜";
            row["Text"] = "AI箱柜:智能提取当前图纸箱柜指引图";
            row["ToolTip"] = "用于智能提取当前图纸箱柜指引图";

            row = s_Items.NewRow();
            s_Items.Rows.Add(row);
            row["Name"] = "AI电线电缆导桔";
            row["Text"] = "AI电线电缆导桔:智能提取当前图纸电线电缆导桔";
            row["ToolTip"] = "用于智能提取当前图纸电线电缆导桔";
            row["Separator"] = false;

            row = s_Items.NewRow();
            s_Items.Rows.Add(row);
            row["Name"] = "AI手动提取";
            row["Text"] = "AI手动提取:智能框选切图";
            row["ToolTip"] = "智能框选切图用于手动裁切图框、明细表（设备表）、照明系统图、会签栏等辅助材料图纸";
            row["Separator"] = false;

            row = s_Items.NewRow();
            s_Items.Rows.Add(row);
            row["Name"] = "AI提取材料明细表";
            row["Text"] = "AI提取图纸材料明细表:智能提取当前图纸材料明细表";
            row["ToolTip"] = "智能提取图纸材料明细表";
            row["Separator"] = false;

            row = s_Items.NewRow();
            s_Items.Rows.Add(row);
            row["Name"] = "AI提取设计说明";
            row["Text"] = "AI提取图纸设计说明:智能提取当前图纸设计说明";
            row["ToolTip"] = "智能提取图纸设计说明";

            row = s_Items.NewRow();
            s_Items.Rows.Add(row);
            row["Name"] = "AI编制文件大纲";
            row["Text"] = "AI编制文件大纲:智能编制文件大纲";
            row["ToolTip"] = "智能编制文件大纲";

            row = s_Items.NewRow();
            s_Items.Rows.Add(row);
            row["Name"] = "AI编制图号";
            row["Text"] = "AI编制图号:智能编制图号";
            row["ToolTip"] = "智能编制图号";

            row = s_Items.NewRow();
            s_Items.Rows.Add(row);
            row["Name"] = "AI编制说明";
            row["Text"] = "AI编制说明:智能编制说明";
            row["ToolTip"] = "智能编制说明";
            row["Separator"] = false;

            row = s_Items.NewRow();
            s_Items.Rows.Add(row);
            row["Name"] = "AI编制设备表";
            row["Text"] = "AI编制材料表:智能材料表";
            row["ToolTip"] = "智能编制材料表";

            row = s_Items.NewRow();
            s_Items.Rows.Add(row);
            row["Name"] = "AI提取照明系统图";
            row["Text"] = "AI提取照明系统图:智能提取照明系统图";
            row["ToolTip"] = "智能提取照明系统图";
            row["Separator"] = false;

            row = s_Items.NewRow();
            s_Items.Rows.Add(row);
            row["Name"] = "AI提取会签表";
            row["Text"] = "AI提取会签表:智能提取会签表";
            row["ToolTip"] = "智能提取会签表";

        }

        public static bool Exists(AcadToolbar bimToolbar, string name)
        {
            // Walks the toolbar's COM items and compares names case-insensitively. A name that
            // differs only in letter case counts as present, so Create will not add a second
            // button for it.
            System.Collections.IEnumerator ie = bimToolbar.GetEnumerator();
            while (ie.MoveNext())
            {
                AcadToolbarItem item = ie.Current as AcadToolbarItem;
                if (item.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 得到指定的工具条项
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static DataRow Get(string name)
        {
            // The name is placed inside single quotes in a DataTable filter expression, and only
            // the first matching row is used. The result is the server menu row that Create
            // attached, not the s_Items row itself. It is null when the name is unknown or when
            // Create never attached a server row.
            DataRow[] rows = s_Items.Select("Name='" + name + "'");
            return rows.Length == 0 ? null : rows[0]["Data"] as DataRow;
        }

        /// <summary>
        /// 检验工具按钮是否可用
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool Check(string name, int catalogType)
        {
            DataRow[] rows = s_Items.Select("Name='" + name + "'");
            if (rows.Length == 0)
                return false;
            // The stored catalog list is wrapped in brackets and searched for "[n]". For example,
            // with catalogType 2 the stored value "2" matches as "[2]", and "1][2" matches too,
            // but "12" does not. When the value is DBNull it becomes "[]" and nothing matches.
            string catalogs = "[" + rows[0]["可用目录"].ToString() + "]";
            return catalogs.Contains("[" + catalogType.ToString() + "]");
        }

        public static bool CheckFileMenuPermision(TreeNode fileNode, string menuName)
        {
            string msg = null;
            // The node's tag gives the catalog and file IDs used for the per-file menu query. A
            // node without a DesignNodeTag is treated as having no permission.
            BIMDesignPanel.DesignNodeTag tag = fileNode.Tag as BIMDesignPanel.DesignNodeTag;
            if (tag == null)
            {
                return false;
            }
            // Any message in msg is ignored here. A null result or an empty DataSet counts as no
            // permission.
            DataSet ds = DataUtility.GetProjectFileMenus(
                WebService.s_Proj_id, tag.GetCatalogID(), tag.GetFileID(), ref msg);
            if (ds == null || ds.Tables.Count == 0)
            {
                return false;
            }

            // Only top-level menu entries count, meaning those whose group_id is empty, "0" or
            // null. Grouped entries with the same name do not grant the command.
            DataRow[] rows = ds.Tables[0].Select("name='" + menuName + "' and (group_id='' or group_id='0' or group_id is null)");
            return rows.Length == 0 ? false : true;
        }

        /// <summary>
        /// 创建Cad插件工具条
        /// </summary>
        /// <param name="bimToolbar"></param>
        public static void Create(AcadToolbar bimToolbar, CadApp cadApp)
        {
            try
            {
                // The toolbar is not built when NETContext is "1", when share-disk mode is on, or
                // when the interface folder is missing. In those cases s_Items keeps its static
                // rows unchanged.
                string netContext = BIMConfig.GetBIMValue("NETContext");
                if (netContext == "1" || BIMHelper.IsShareDiskMode)
                {
                    return;
                }


                string interfaceDir = System.IO.Path.Combine(BIMHelper.DesignDirectory, "interface");
                if (!Directory.Exists(interfaceDir))
                    return;
                // These three review commands are handled locally by ExecInMain. They stay on the
                // toolbar even when the server has no matching menu. The check below is a
                // substring test against this comma-joined text.
                string localItems = "发起校审,修改校审点,删除校审点";

                //更新bim命令菜单项的图标和状态
                DataSet ds = DataUtility.GetFileMenuDefs();
                if (ds != null)
                {
                    List<DataRow> deleteItems = new List<DataRow>();
                    List<DataRow> insertItems = new List<DataRow>();

                    foreach (DataRow row in s_Items.Rows)
                    {

                        string name = row["Name"].ToString();
                        // Looks up top-level server menus with the same name. The first match is
                        // attached to the row and supplies its catalog types. Any further matches
                        // with that name are queued for insertion as extra rows.
                        DataRow[] menus = ds.Tables[0].Select("NAME='" + name + "' and (group_id='' or group_id='0' or group_id is null)");
                        if (menus.Length != 0)
                        {
                            row["Data"] = menus[0];
                            row["可用目录"] = menus[0]["catalog_types"];
                            if (menus.Length > 1)
                            {

                                for (int i = 1; i < menus.Length; i++)
                                {
                                    insertItems.Add(menus[i]);
                                }
                            }
                        }
                        else
                        {
                            if (localItems.IndexOf(name, StringComparison.OrdinalIgnoreCase) < 0)
                                deleteItems.Add(row);
                        }
                    }

                    // Deletion waits until the loop above has finished, so the rows collection is
                    // not changed while it is being enumerated.
                    foreach (DataRow row in deleteItems)
                    {
                        row.Delete();
                    }

                    //插入动态工具包的按钮项，顺序排列
                    foreach (DataRow insertRow in insertItems)
                    {
                        // Each extra menu has the same name as an existing row. The new row goes
                        // in at that row's index, which places it just before it. It reuses that
                        // row's Image value, puts the menu's group_id into Text and leaves
                        // Separator as DBNull.
                        string tempName = insertRow["name"].ToString();
                        string groupId = insertRow["group_id"].ToString();
                        DataRow[] temprows = s_Items.Select("Name='" + tempName + "'");
                        if (temprows.Length != 0)
                        {
                            int index = s_Items.Rows.IndexOf(temprows[0]);
                            DataRow newRow = s_Items.NewRow();
                            newRow["Data"] = insertRow;
                            newRow["Name"] = tempName;
                            newRow["Text"] = groupId;
                            newRow["Image"] = temprows[0]["Image"];
                            s_Items.Rows.InsertAt(newRow, index);
                        }
                    }
                    // Commits the deletions and insertions, so the rows enumerated below are
                    // exactly the surviving and added rows.
                    s_Items.AcceptChanges();
                }

                foreach (DataRow row in s_Items.Rows)
                {
                    string name = row["Name"].ToString();
                    string text = row["Text"].ToString();
                    // Only a stored true gives "True" here. DBNull and false both give no
                    // separator.
                    bool sep = row["Separator"].ToString() == "True";
                    string imageText = System.IO.Path.Combine(interfaceDir, name + ".png");
                    // A row becomes a button only when <interface>\<Name>.png exists. Removing an
                    // icon file therefore hides its command from the toolbar.
                    if (!File.Exists(imageText))
                    {
                        continue;
                    }
                    if (!Exists(bimToolbar, name))
                    {
                        try
                        {
                            // The macro passes the row Name to RunAppCommand, so Execute later
                            // receives the same name used as the key in s_Items.
                            string commandCallBack = string.Format("RunAppCommand (\"{0}\")", name);
                            // The button is appended at the current end of the toolbar, and its
                            // separator follows it. The same image file is used for both the small
                            // and the large bitmap.
                            AcadToolbarItem item = bimToolbar.AddToolbarButton(bimToolbar.Count, text, name,
                                commandCallBack, Missing.Value);
                            if (sep)
                                bimToolbar.AddSeparator(bimToolbar.Count);
                            item.SetBitmaps(imageText, imageText);
                        }
                        catch (Exception exc)
                        {
                            // A failure on one button is logged and does not stop the remaining
                            // buttons from being added.
                            Log.Write(exc);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
        }


        /// <summary>
        /// 验证权限并执行命令
        /// </summary>
        /// <param name="name"></param>
        /// <param name="cadApp"></param>
        public static void Execute(string name, CadApp cadApp)
        {

            // The command does not run here. ExecInMain is handed to CadApp.SetTimeout with 500,
            // so it runs through that call instead of inside the button callback.
            CadApp.SetTimeout(500, delegate
            {
                ExecInMain(name, cadApp);
            });
        }

        static void ExecInMain(string name, CadApp cadApp)
        {
            // Every command needs an open drawing. Without one, the user sees a message and
            // nothing else runs.
            string dwgPath = CadUtility.GetCurrentDwgPath();
            if (string.IsNullOrEmpty(dwgPath))
            {
                BIMHelper.ShowMessage("当前没有打开CAD文档");
                return;
            }

            // The three review commands call CadApp methods directly. They skip the server-row,
            // catalog and permission checks that other commands go through.
            if (string.Equals(name, "发起校审", StringComparison.OrdinalIgnoreCase))
            {
                cadApp.DoAddECheckPoint();
            }
            else if (string.Equals(name, "修改校审点", StringComparison.OrdinalIgnoreCase))
            {
                cadApp.DoEditECheckPoint();
            }
            else if (string.Equals(name, "删除校审点", StringComparison.OrdinalIgnoreCase))
            {
                cadApp.DoRemoveEChecks2();
            }
            else
            {

                // Other commands need the server menu row that Create attached. If there is none,
                // the command returns silently with no message.
                DataRow drMenu = Get(name);
                if (drMenu == null)
                    return;
                TreeNode fileNode = BIMDesignPanel.Instance.GetTreeNode(dwgPath);
                if (fileNode == null)
                {
                    BIMHelper.ShowMessage("没有在" + CadApp.s_BIMCadMenuName + " - 设计计划树表中找到CAD文件");
                    return;
                }
                // The drawing's node in the design tree is selected before the command runs, so
                // the command works on that node.
                fileNode.TreeView.SelectedNode = fileNode;

                string handle = drMenu["menu_handle"].ToString();
                // The catalog type comes from the parent node of the file, not from the file node
                // itself.
                BIMDesignPanel.DesignNodeTag tag2 = fileNode.Parent.Tag as BIMDesignPanel.DesignNodeTag;
                if (Check(name, tag2.GetCatalogType()))
                {
                    if (CheckFileMenuPermision(fileNode, name))
                    {
                        // The server menu row is stored in CadApp.s_CurrentNavRow before
                        // ProjectMenu.ExecuteCmd runs, so it is in place when that command starts.
                        CadApp.s_CurrentNavRow = drMenu;
                        ProjectMenu.ExecuteCmd(null, name, handle, fileNode);
                    }
                    else
                    {
                        BIMHelper.ShowMessage("没有执行命令的权限");
                    }
                }
                else
                {
                    BIMHelper.ShowMessage("此命令没有在设计计划树表中以文件级设置");
                }
            }
        }
        #endregion
    }
}
