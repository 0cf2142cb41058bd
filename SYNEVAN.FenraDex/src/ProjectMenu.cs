/*
 * Builds tree-node context menus and a tools drop-down from DataSets returned by DataUtility, and
 * runs menu commands by finding command classes by name through reflection. Each Create* entry
 * point fetches the rows, may add or delete some, and passes them to CreateMenus. CreateMenus asks
 * each row's command class whether the item is visible and enabled, folds items into group
 * submenus, and records each row in s_MenuRows under the item's Name. A click goes through
 * BeforeExecuteCmd and then ExecuteCmd, which creates a fresh command instance, hands it the
 * selected node and the recorded row, and stores the clicked item in s_CurrentClickMenu. The
 * CurrentMenuRow family of properties reads that shared state back, falling back to
 * CadApp.s_CurrentNavRow; resolved command types are cached under a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;
using System.Data;
using System.IO;
using System.Reflection;
using SYNEVAN.FenraDex.Commands;
using SYNEVAN.FenraDex.CADExt;

namespace SYNEVAN.FenraDex
{
    public static  class ProjectMenu
    {
        /// <summary>
        /// Last item passed to ExecuteCmd. It is set before the command runs, so CurrentMenuRow and
        /// the properties built on it see this item while Run executes. It is also set when no
        /// command class is found, and keeps its value until the next execution.
        /// </summary>
        internal static ToolStripItem s_CurrentClickMenu = null;
        /// <summary>
        /// Starts at class load time and is updated only after a command's Run returns without
        /// throwing.
        /// </summary>
        internal static DateTime s_CurrentClickTime = DateTime.Now;
        /// <summary>
        /// Maps a menu item's Name to the row it was built from. It is shared by every menu this
        /// class builds, so when two menus use the same name, the one built last owns the entry.
        /// </summary>
        internal static Dictionary<string, DataRow> s_MenuRows = new Dictionary<string, DataRow>();

        #region 构造菜单数据
        /// <summary>
        /// 构造多专业文件的右键菜单
        /// </summary>
        /// <param name="treenode"></param>
        /// <param name="fileContextMenu"></param>
        /// <param name="prjGuid"></param>
        /// <param name="catalog"></param>
        /// <param name="file"></param>
        /// <param name="errorMessage"></param>
        internal static void CreateMultiTabFileMenus(TreeNode treeNode, ContextMenuStrip fileContextMenu, string prjguid, int catalogid, int fileid, ref string errorMessage)
        {
            // errorMessage is passed by ref so DataUtility can report a failure. A null DataSet
            // skips CreateMenus, which leaves the menu's existing items as they were.
            DataSet menuDataset = DataUtility.GetMultiTabFileMenus(prjguid, catalogid, fileid, ref errorMessage);
            if (menuDataset != null)
            {
                // FileMenu type means CreateMenus never appends the close item, which is added
                // only for CatalogMenu.
                CreateMenus(treeNode, fileContextMenu.Items, menuDataset, ProjectMenuItemType.FileMenu);
            }
        }
        /// <summary>
        /// 构造多专业目录的右键菜单
        /// </summary>
        /// <param name="treenode"></param>
        /// <param name="catalogContextMenu"></param>
        /// <param name="prjGuid"></param>
        /// <param name="catalog"></param>
        /// <param name="errorMessage"></param>
        internal static void CreateMultiTabCatalogMenus(TreeNode treeNode, ContextMenuStrip catalogContextMenu, string prjguid, int catalogid, ref string errorMessage)
        {
            // Unlike CreateProjectCatalogMenus, these rows go straight to CreateMenus without the
            // hiding steps.
            DataSet menuDataset = DataUtility.GetMultiTabCatalogMenus(prjguid, catalogid, ref errorMessage);
            if (menuDataset != null)
            {
                CreateMenus(treeNode, catalogContextMenu.Items, menuDataset, ProjectMenuItemType.CatalogMenu);
            }
        }
        /// <summary>
        /// 构造一般专业文件菜单
        /// </summary>
        /// <param name="treenode"></param>
        /// <param name="fileContextMenu"></param>
        /// <param name="prjGuid"></param>
        /// <param name="catalog"></param>
        /// <param name="file"></param>
        /// <param name="errorMessage"></param>
        internal static void CreateProjectFileMenus(TreeNode treeNode, ContextMenuStrip fileContextMenu, string prjguid, int catalogid, int fileid, ref string errorMessage)
        {
            DataSet menuDataset = DataUtility.GetProjectFileMenus(prjguid, catalogid, fileid, ref errorMessage);
            if (menuDataset != null)
            {
                // The extra row must be in the table before CreateMenus runs, so it passes through
                // the same command lookup and visibility check as the server rows.
                AddOperationFileMenu(menuDataset);

                CreateMenus(treeNode, fileContextMenu.Items, menuDataset, ProjectMenuItemType.FileMenu);
            }
        }

        /// <summary>
        /// 运维组文件夹添加一个操作文件的菜单
        /// </summary>
        /// <param name="menuDataset"></param>
        private static void AddOperationFileMenu(DataSet menuDataset)
        {
            if (menuDataset == null || menuDataset.Tables.Count == 0)
                return;
            if (BIMDesignPanel.Instance == null)
            {
                return;
            }
            // Reads the tree view's current selection, not the treeNode that
            // CreateProjectFileMenus received.
            TreeNode selectedNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
            if (selectedNode == null)
            {
                return;
            }
            BIMDesignPanel.DesignNodeTag tag = selectedNode.Tag as BIMDesignPanel.DesignNodeTag;
            if (tag.FileDataRow == null)
            {
                return;
            }
            //要验证是否是当前用户自己添加的文件
            if (tag.FileDataRow["UserID"].ToString() != WebService.s_UserID)
            {
                return;
            }
            if (tag.GetCatalogType() != CatalogType.运维组)
            {
                return;
            }
            // The config value is a number of whole hours, and an empty value turns the extra item
            // off. Example: with "24", a file updated 30 hours ago gives 30 > 24 and no row; one
            // updated 10 hours ago gets the row.
            string hours = BIMConfig.GetBIMValue("OperationFileDays_Hours");
            if (string.IsNullOrEmpty(hours))
            {
                return;
            }
            DateTime updateTime = DataUtility.GetFileUpdateTime(tag.GetFileID());
            double totalHours = (DateTime.Now - updateTime).TotalHours;
            // A value that is not an integer makes int.Parse throw, and the exception reaches the
            // caller of CreateProjectFileMenus.
            if (totalHours > int.Parse(hours))
            {
                return;
            }
            // The table must have ID, Text, Tag and TreeSystemID columns. Name and Sep are left
            // unset, so CreateMenus reads them as empty strings: no separator is added, and the
            // item's Name is "".
            DataRow row = menuDataset.Tables[0].NewRow();
            row["ID"] = int.MaxValue;
            row["Text"] = "操作此文件";
            row["Tag"] = "SetOperationFile";
            row["TreeSystemID"] = CatalogMenuIndex.操作此文件;
            // Appended after all server rows, so the item comes last unless a group submenu takes
            // it.
            menuDataset.Tables[0].Rows.Add(row);
        }

        /// <summary>
        /// 构造一般专业目录右键菜单
        /// </summary>
        /// <param name="treenode"></param>
        /// <param name="catalogContextMenu"></param>
        /// <param name="prjGuid"></param>
        /// <param name="catalog"></param>
        /// <param name="errorMessage"></param>
        internal static void CreateProjectCatalogMenus(TreeNode treeNode, ContextMenuStrip catalogContextMenu, string prjguid, int catalogid, ref string errorMessage)
        {
            DataSet menuDataset = DataUtility.GetProjectCatalogMenus(prjguid, catalogid, ref errorMessage);
            // Each step below edits the DataSet in place, so all of them must run before
            // CreateMenus reads the rows.
            if (menuDataset != null)
            {
                //特定文件夹下设置只有图纸自动匹配菜单呈现灰色，
                MatchPlotFiles.CheckAndHideMenus(menuDataset);
                //隐藏版本菜单
                BaseVersionUtility.CheckAndHideMenus(treeNode, menuDataset);
                //根据服务端设置隐藏菜单
                RemoveMenuByAPPForSrvType(treeNode, menuDataset);
                //去掉不需要的菜单
                CreateMenus(treeNode, catalogContextMenu.Items, menuDataset, ProjectMenuItemType.CatalogMenu);
            }
        }

        /// <summary>
        /// Drops the CatalogPullSrDataFiles row for one catalog type when a column of the catalog
        /// row differs from a fixed value.
        /// </summary>
        private static void RemoveMenuByAPPForSrvType(TreeNode treeNode, DataSet menuDataset)
        {
            // Assumes the node's Tag is a DesignNodeTag.
            BIMDesignPanel.DesignNodeTag tag = treeNode.Tag as BIMDesignPanel.DesignNodeTag;
            if (tag.CatalogDataRow != null)
            {
                if (tag.GetCatalogType() == CatalogType.应用程序与服务器之间的传输服务端自动加载数据
                    && tag.CatalogDataRow["UnreadableColumn"].ToString() != "UnreadableValue")
                {
                    // Select matches on the Name column. Delete only marks the rows, so the
                    // AcceptChanges below is needed to take them out of the Rows collection.
                    // Otherwise CreateMenus would read fields of deleted rows, which throws.
                    DataRow[] rows = menuDataset.Tables[0].Select("Name='CatalogPullSrDataFiles'");
                    foreach (DataRow row in rows)
                        row.Delete();
                    menuDataset.AcceptChanges();
                }
            }
        }

        /// <summary>
        /// 构造工具菜单
        /// </summary>
        /// <param name="prjGuid"></param>
        /// <param name="errorMessage"></param>
        internal static void CreateToolMenus(ToolStripDropDownButton btnTools, string prjguid, ref string errorMessage)
        {
            DataSet menuDataset = DataUtility.GetToolMenus(prjguid, ref errorMessage);
            if (menuDataset != null)
            {
                // A null tree node is passed on, so tool commands get null in CheckVisible and
                // CheckEnable.
                CreateMenus(null, btnTools.DropDownItems, menuDataset, ProjectMenuItemType.ToolMenu);
            }
        }

        /// <summary>
        /// 创建菜单，传入数据集
        /// </summary>
        /// <param name="items"></param>
        /// <param name="dataSet"></param>
        internal static void CreateMenus(TreeNode treeNode, ToolStripItemCollection items, DataSet dataSet, ProjectMenuItemType menusType)
        {
            //这个分组的名称
            string groupMenuText = null;
            //存储“分组菜单”的名称，如果数量大于1，则不删除该“分组菜单”
            List<string> noRemoveGroupMenu = new List<string>();
            // "-" is both the Sep marker for a separator and the Name and command of the close
            // item. Rows whose Tag is "-" are skipped in the loop because the close item is added
            // separately at the end.
            string topmenusep = "-";
            //清空当前已经有的菜单            
            foreach (ToolStripItem item in items)
            {
                // Only top-level items are visited here. Rows for items inside group submenus stay
                // in s_MenuRows until a later build overwrites them.
                if (s_MenuRows.ContainsKey(item.Name))
                {
                    s_MenuRows.Remove(item.Name);
                }
            }
            items.Clear();
            if (dataSet != null && dataSet.Tables.Count > 0)
            {
                #region 加载菜单
                // Rows are handled in table order, which fixes the menu order.
                foreach (DataRow row in dataSet.Tables[0].Rows)
                {
                    string menuname = row["Name"].ToString();
                    string menutext = row["Text"].ToString();
                    string tag = row["Tag"].ToString();
                    string sep = row["Sep"].ToString();

                    ToolStripSeparator seperator = null;
                    //这是分隔符
                    if (sep == "-")
                    {
                        seperator = new ToolStripSeparator();
                        items.Add(seperator);
                    }

                    //运行关闭按钮直接跳过
                    if (tag.Equals(topmenusep, StringComparison.OrdinalIgnoreCase))
                        continue;

                    // Returns null when the command cannot be resolved, is not a BaseCommand, or
                    // reports itself not visible for this node. Such a row gets no item and no
                    // s_MenuRows entry.
                    ToolStripMenuItem item = CreateMenuItem(treeNode, items, menuname, menutext, tag, menusType, out groupMenuText);
                    if (item == null)
                        continue;
                    // The indexer overwrites any earlier row with the same menu name.
                    s_MenuRows[menuname] = row;

                    //这是分组菜单
                    if (!string.IsNullOrEmpty(groupMenuText))
                    {
                        // The first item of a group only records the group name. For later items,
                        // a separator requested by the row is moved into the submenu just before
                        // that item. Example: two rows in group "Export", the second with Sep "-":
                        // that separator was added at top level, is removed there, and ends up
                        // inside Export between the two items.
                        if (noRemoveGroupMenu.Contains(groupMenuText))
                        {
                            if (seperator != null)
                            {
                                items.Remove(seperator);
                                //分割线要插入到分组菜单的前面，前提是也有分组菜单
                                ToolStripMenuItem groupMenu = item.OwnerItem as ToolStripMenuItem;
                                // The first item's separator stays at top level, in front of the
                                // group menu, because GetGroupMenu appended the group after it.
                                groupMenu.DropDownItems.Insert(groupMenu.DropDownItems.IndexOf(item), seperator);
                            }
                        }
                        else
                            noRemoveGroupMenu.Add(groupMenuText);
                    }
                }
                #endregion
            }

            //添加关闭菜单项，用于下载文件
            if (items.Count > 0 && BIMHelper.IsLocalDiskMode && menusType == ProjectMenuItemType.CatalogMenu)
            {
                // The close item is added only for catalog menus in local disk mode, and only when
                // at least one item exists.
                ToolStripItem lastItem = items[items.Count - 1];

                // Avoids a separator directly before another separator.
                if (lastItem != null && !(lastItem is ToolStripSeparator))
                    items.Add(new ToolStripSeparator());

                // Goes through the same CreateMenuItem path, so whether it appears and is enabled
                // depends on the class resolved for "-".
                CreateMenuItem(treeNode, items, topmenusep, "关闭", topmenusep, menusType, out groupMenuText);
            }

            //如果不包含该“分组菜单”的数量大于1，那么就去掉该“分组菜单”        
            foreach (string needRemoveGroupMenu in noRemoveGroupMenu)
            {
                // A group left with a single child is flattened: the child takes the group's place
                // at top level and the group is removed. Example: group "Export" holding only
                // "PDF" becomes a plain "PDF" item where "Export" was.
                ToolStripMenuItem groupMenu = GetGroupMenu(items, needRemoveGroupMenu);
                if (groupMenu != null && groupMenu.DropDownItems.Count == 1)
                {
                    ToolStripItem item = groupMenu.DropDownItems[0];
                    groupMenu.DropDownItems.Remove(item);
                    items.Insert(items.IndexOf(groupMenu), item);
                    items.Remove(groupMenu);
                }
            }

            #region 把连续的分隔符全部都隐藏
            // Only the earlier separator of each adjacent pair is hidden, so a run of three keeps
            // the last one visible. Hidden separators are still in the collection, and leading or
            // trailing separators are left alone.
            for (int i = 0; i < items.Count - 1; i++)
            {
                if (items[i] is ToolStripSeparator && items[i + 1] is ToolStripSeparator)
                {
                    items[i].Visible = false;
                }
            }
            #endregion
        }
        
        /// <summary>
        /// 获取“分组菜单”对象，如：文件菜单/编辑菜单，这里只取第一级菜单
        /// </summary>
        /// <param name="items"></param>
        /// <param name="menutext"></param>
        /// <returns></returns>
        private static ToolStripMenuItem GetGroupMenu(ToolStripItemCollection items, string menutext)
        {
            // An empty group text means the item belongs at top level, so CreateMenuItem adds it
            // directly to items.
            if (string.IsNullOrEmpty(menutext))
                return null;
            foreach (ToolStripItem item in items)
            {
                // Groups are matched by Text, and only among top-level items. If the matching item
                // is not a ToolStripMenuItem, the cast gives null and the new item goes to top
                // level.
                if (item.Text == menutext)
                    return item as ToolStripMenuItem;
            }
            // The group menu is created on first use and appended at the end of the current
            // top-level items.
            ToolStripMenuItem groupMenu = new ToolStripMenuItem();
            groupMenu.Text = menutext;
            items.Add(groupMenu);
            return groupMenu;
        }
        /// <summary>
        /// 创建菜单
        /// </summary>
        /// <param name="items"></param>
        /// <param name="menuname"></param>
        /// <param name="menutext"></param>
        /// <param name="cmd"></param>
        /// <param name="groupMenuText"></param>
        private static ToolStripMenuItem CreateMenuItem(TreeNode treeNode, ToolStripItemCollection items, string menuname, string menutext, string cmd, ProjectMenuItemType menusType, out string groupMenuText)
        {
            groupMenuText = null;
            //如果命令对应的类没有、类也没派生于基类或者没有检查到可见性，则直接返回，不把菜单项添加到菜单中
            string shortcutKey;
            // A command instance is created on every menu build just to read its shortcut, group
            // and checks. A different instance is created when the item is clicked.
            BaseCommand command = GetCommandObject(cmd, out shortcutKey, out groupMenuText);
            if (command == null || !command.CheckVisible(treeNode))
                return null;

            // Example: text "Open" with shortcut "F5" becomes "Open【F5】".
            if (!string.IsNullOrEmpty(shortcutKey))
                menutext = menutext + "【" + shortcutKey + "】";
            //如果已经创建过这个分组菜单，则菜单项添加到分组菜单下面
            ToolStripMenuItem groupMenu = GetGroupMenu(items, groupMenuText);

            //创建新菜单
            ToolStripMenuItem i = new ToolStripMenuItem();
            // Every generated item uses the same handler. The handler tells items apart by their
            // Tag, which holds the command string.
            i.Click += new EventHandler(menuitemclick);
            i.Name = menuname;
            i.Text = menutext;
            i.Tag = cmd;

            // CheckEnable receives the new item, so a command can adjust it as well as decide
            // whether it is enabled.
            i.Enabled = command.CheckEnable(treeNode, i);

            if (groupMenu == null)
                items.Add(i);
            else
                groupMenu.DropDownItems.Add(i);

            return i;
        }

        #endregion

        #region 运行命令
        /// <summary>
        /// 根据字符串类名，创建对象
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public static Type GetCommandType(string cmd)
        {
            if (string.IsNullOrEmpty(cmd))
                return null;
            // The trimmed string is the cache key, so " Foo" and "Foo" share one entry.
            cmd = cmd.Trim();
            Type type = null;
            lock (s_lock)
            {
                // Entries may hold null. A bare name that was not found is cached as null and not
                // looked up again.
                if (s_cmdCache.ContainsKey(cmd))
                {
                    type = s_cmdCache[cmd];
                }
                else
                {
                    //表示嵌入式程序插件 C#:xxxxx;dllname.dll
                    if (cmd.Contains(';'))
                    {
                        // Takes the text between the first three characters and the last ';' as
                        // the DLL name. Example: "C#:MyPlugin;X" gives "MyPlugin.dll". Nothing is
                        // cached when the file is missing, so the lookup repeats on the next call.
                        string dllname = cmd.Substring(3, cmd.LastIndexOf(";") - 3) + ".dll";
                        string path = Path.Combine(Application.StartupPath, dllname);
                        if (File.Exists(path))
                        {
                            Assembly assembly = Assembly.LoadFile(Path.Combine(Application.StartupPath, dllname));
                            // Looks up the whole command string as the type name, ignoring case,
                            // and returns null instead of throwing when it is absent.
                            type = assembly.GetType(cmd, false, true);
                            s_cmdCache[cmd] = type;
                        }
                    }
                    else
                    {
                        // Bare names are resolved in the Commands namespace, ignoring case.
                        // Type.GetType without an assembly name searches only the executing
                        // assembly and the core library.
                        type = Type.GetType(string.Format("SYNEVAN.FenraDex.Commands.{0}", cmd), false, true);
                        s_cmdCache[cmd] = type;
                    }
                }
            }
            return type;
        }

        /// <summary>
        /// Command string to resolved type. It is shared by menu building and execution and guarded
        /// by s_lock.
        /// </summary>
        private static Dictionary<String, Type> s_cmdCache = new Dictionary<string, Type>();
        private static Object s_lock = new object();

        /// <summary>
        /// 资源命令对象
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        private static BaseCommand GetCommandObject(string cmd, out string shortKey, out string groupMenuText)
        {
            shortKey = null;
            groupMenuText = null;

            BaseCommand cmdobject = null;
            Type type = GetCommandType(cmd);
            if (type != null)
            {
                // Needs a public parameterless constructor. A type that does not derive from
                // BaseCommand gives null, so no menu item is made for it.
                cmdobject = Activator.CreateInstance(type) as BaseCommand;
                if (cmdobject != null)
                {
                    shortKey = cmdobject.ShortcutKey;
                    groupMenuText = cmdobject.GroupMenuText;
                }
            }
            return cmdobject;
        }

        /// <summary>
        /// 命令执行前进行的验证
        /// </summary>
        /// <param name="menu"></param>
        /// <returns></returns>
        public static bool BeforeExecuteCmd(ToolStripItem menu)
        {
            //如果是收发文指令，需要验证权限。
            DialogResult dr = DialogResult.OK;
                     
            // Confirmation is asked only in "BIMLib" run mode, for items on the menu named
            // cms_CatalogMenus whose Tag is one of the listed commands. Every other item goes
            // ahead with OK.
            string mode = BIMConfig.GetBIMValue("ProgramRunMode");
            #region BIMLib相关:Add Code for WarringMessage
            // object.Equals also handles a null mode value without throwing.
            if (object.Equals(mode, "BIMLib") && menu.Tag != null && menu.Owner.Name.Equals("cms_CatalogMenus", StringComparison.OrdinalIgnoreCase))
            {
                string tag = menu.Tag.ToString();
                if (tag.Equals("CatalogSendUpDataFiles", StringComparison.OrdinalIgnoreCase)
                       || tag.Equals("CatalogShenBaoData", StringComparison.OrdinalIgnoreCase)
                       || tag.Equals("CatalogRecipe", StringComparison.OrdinalIgnoreCase)
                       || tag.Equals("No PID piping and Instrument Report", StringComparison.OrdinalIgnoreCase)
                       || tag.Equals("UnreadableCommand", StringComparison.OrdinalIgnoreCase))
                {
                    dr = BIMHelper.ShowQuestion("确定执行【收发文】操作吗?", menu.Text, MessageBoxButtons.OKCancel);
                }
            }
            #endregion
            // Cancel in the question box returns false, and the caller then does not run the
            // command.
            return dr == DialogResult.OK;
        }

        /// <summary>
        /// 自定义菜单菜单单击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void menuitemclick(object sender, System.EventArgs e)
        {
            // Catches here so that an error in a command is logged and shown instead of escaping
            // the WinForms click event.
            try
            {
                ToolStripItem menuItem = sender as ToolStripItem;
                bool result = BeforeExecuteCmd(menuItem);
                if (result)
                {
                    // Uses the selection at click time, which may differ from the node the menu
                    // was built for.
                    TreeNode selectedNode = BIMDesignPanel.Instance.CatalogTreeView.SelectedNode;
                    ExecuteCmd(menuItem, selectedNode);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// 获取菜单文本包含指定字符菜单的对象
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        internal static ToolStripItem GetFileMenu(string cmd)
        {
            // Searches only the top-level items of the file context menu and compares Tags
            // ignoring case. Items inside group submenus are not found.
            string tag = null;
            ToolStripItem menu = null;
            foreach (ToolStripItem item in BIMDesignPanel.Instance.FileContextMenu.Items)
            {
                if (item.Tag == null)
                    continue;
                tag = item.Tag.ToString();
                if (tag.Equals(cmd, StringComparison.OrdinalIgnoreCase))
                {
                    menu = item;
                    break;
                }
            }

            return menu;
        }
        /// <summary>
        /// 执行指定菜单
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="selectedNode"></param>
        internal static void ExecuteCmd(string cmd, TreeNode selectedNode)
        {
            //查找是否存在已有的菜单项
            ToolStripItem menu = GetFileMenu(cmd);
            // The item's own Tag replaces cmd, so the command text keeps the menu's casing.
            if (menu != null)
            {
                //比较，如果存在，则执行已有菜单项
                cmd = menu.Tag.ToString();
            }
            ExecuteCmd(menu, cmd, selectedNode);
        }
        /// <summary>
        /// 执行菜单
        /// </summary>
        /// <param name="item"></param>
        internal static void ExecuteCmd(ToolStripItem menuItem) { ExecuteCmd(menuItem, null); }

        /// <summary>
        /// 执行菜单
        /// </summary>
        /// <param name="item"></param>
        internal static void ExecuteCmd(ToolStripItem menuItem, TreeNode selectedNode)
        {
            // Items without a Tag do nothing.
            if (menuItem.Tag == null)
                return;
            else
            {
                // The Name is used as the id for the s_MenuRows lookup.
                string menuName = menuItem.Name;
                string cmd = menuItem.Tag.ToString();
                ExecuteCmd(menuItem, menuName, cmd, selectedNode);
            }
        }

        /// <summary>
        /// 直接执行菜单
        /// </summary>
        /// <param name="cmd"></param>
        internal static void ExecuteCmd(ToolStripItem menuItem, string cmd, TreeNode selectedNode)
        {
            ExecuteCmd(menuItem, null, cmd, selectedNode);
        }

        internal static void ExecuteCmd2(ToolStripItem menuItem, string cmd, DataRow menuRow)
        {
            // Lets a caller supply the row directly, with no tree node.
            ExecuteCmd(menuItem, null, cmd, null, menuRow);
        }
        /// <summary>
        /// 直接执行菜单
        /// </summary>
        /// <param name="cmd"></param>
        internal static void ExecuteCmd(ToolStripItem menuItem, string id, string cmd, TreeNode selectedNode)
        {
            ExecuteCmd(menuItem, id, cmd, selectedNode, null);
        }
        /// <summary>
        /// 直接执行菜单
        /// </summary>
        /// <param name="cmd"></param>
        internal static void ExecuteCmd(ToolStripItem menuItem, string id, string cmd, TreeNode selectedNode, DataRow menuRow)
        {
            try
            {
                //如果是一个观察对象（不是右键菜单），则构造一个菜单对象
                if (menuItem == null)
                {
                    // Callers without a menu item get a temporary one with id as Name and cmd as
                    // Tag, so commands can always read menuItem.
                    menuItem = new ToolStripMenuItem();
                    menuItem.Name = id;
                    menuItem.Tag = cmd;
                }
                //根据菜单的ID，获取对应的菜单数据集行
                if (menuRow == null && s_MenuRows.ContainsKey(menuItem.Name))
                {
                    // A row passed in explicitly takes precedence over the one recorded when the
                    // menu was built.
                    menuRow = s_MenuRows[menuItem.Name];
                }

                // Set before the type lookup, so it changes even when no command class is found.
                s_CurrentClickMenu = menuItem;

                //列出所有的命令和处理类，根据命令类型，调用其处理方法
                Type type = GetCommandType(cmd);
                if (type == null)
                {
                    // A missing command class is only logged, and the user sees no message.
                    Log.Write2(Path.GetFileName(Assembly.GetExecutingAssembly().Location) + ", 没有找到对应的处理命令类：" + cmd + ", 请确认该功能是否已经做");
                    return;
                }
                if (BIMHelper.IsCurrProjectFile)
                {
                    //在执行命令时，记录下当前的节点
                    BIMDesignPanel.Instance.SetCommandClickTreeNode();
                }
                // A new instance per execution, so commands keep no state between clicks.
                BaseCommand command = Activator.CreateInstance(type) as BaseCommand;
                command.SelectedNode = selectedNode;
                command.MenuRow = menuRow;
                command.Run(menuItem);
                // Updated only when Run returns normally. A thrown exception leaves the previous
                // time.
                s_CurrentClickTime = DateTime.Now;
            }
            catch (Exception exception)
            {
                // Errors are logged and shown, not rethrown, so callers of ExecuteCmd do not see
                // them.
                Log.Write(exception);
                BIMHelper.ShowMessage(exception.Message);
            }
        }
        #endregion

        #region 菜单工具
        /// <summary>
        /// 是否是顶层报审菜单
        /// </summary>
        public static bool IsTopSignatureMenu
        {
            get
            {
                DataRow row = CurrentMenuRow;
                // Both columns must exist even though only TopFlowButtonName is compared. The two
                // fixed values are compared ignoring case.
                if (row != null && row.Table.Columns.Contains("TopFlowButtonName") && row.Table.Columns.Contains("FlowSign"))
                {
                    return string.Equals(row["TopFlowButtonName"].ToString(), "TianMao", StringComparison.OrdinalIgnoreCase)
                        || string.Equals(row["TopFlowButtonName"].ToString(), "TianMap", StringComparison.OrdinalIgnoreCase)
                        ;
                }
                return false;
            }
        }

        public static bool IsTopInsertBlockMenu
        {
            get
            {
                DataRow row = CurrentMenuRow;
                if (row != null && row.Table.Columns.Contains("TopInsertBlockClass") && row.Table.Columns.Contains("InsertBlockData"))
                {
                    // Likewise needs both columns but compares only TopInsertBlockClass.
                    return string.Equals(row["TopInsertBlockClass"].ToString(), "InsertPubCADAEntir", StringComparison.OrdinalIgnoreCase);
                }
                return false;
            }
        }

        /// <summary>
        /// 当前执行菜单的数据行
        /// </summary>
        public static DataRow CurrentMenuRow
        {
            get
            {
                DataRow menuRow = null;
                // The row recorded for the clicked item is used only when a project file or an
                // empty project file is current. Otherwise, or when no row was recorded, the CAD
                // navigation row is returned, which may itself be null.
                if (BIMHelper.IsCurrProjectFile || BIMHelper.isEmptyProjectFile)
                {
                    if (s_CurrentClickMenu == null) return null;
                    ToolStripItem menu = s_CurrentClickMenu;
                    if (s_MenuRows.ContainsKey(menu.Name))
                    {
                        menuRow = s_MenuRows[menu.Name];
                    }
                }

                if (menuRow == null)
                {
                    menuRow = CadApp.s_CurrentNavRow;
                }
                return menuRow;
            }
        }

        /// <summary>
        /// 当前执行的导航的Guid
        /// </summary>
        public static string CurrentNavGuid
        {
            get
            {
                DataRow row = CurrentMenuRow;
                if (row == null)
                    return null;

                string navGuid = null;

                // CommandID takes precedence over NavGuid. If neither column exists the result is
                // null, and a DBNull value gives an empty string.
                if (row.Table.Columns.Contains("CommandID"))
                {
                    navGuid = row["CommandID"].ToString();
                }
                else if (row.Table.Columns.Contains("NavGuid"))
                {
                    navGuid = row["NavGuid"].ToString();
                }

                return navGuid;
            }
        }

        /// <summary>
        /// 当前命令的导航名称
        /// </summary>
        public static string CurrentMenuName
        {
            get
            {
                DataRow row = CurrentMenuRow;
                if (row == null)
                    return null;

                string menuName = null;

                // MenuText takes precedence over Name. If neither column exists the result is
                // null.
                if (row.Table.Columns.Contains("MenuText"))
                {
                    menuName = row["MenuText"].ToString();
                }
                else if (row.Table.Columns.Contains("Name"))
                {
                    menuName = row["Name"].ToString();
                }

                return menuName;
            }
        }

        /// <summary>
        /// 当前导航菜单的参数
        /// </summary>
        public static string CurrentNavParams
        {
            get
            {
                DataRow row = CurrentMenuRow;
                if (row == null)
                    return null;

                string parms = null;
                // Null when the row has no Params column.
                if (row.Table.Columns.Contains("Params"))
                {
                    parms = row["Params"].ToString();
                }
                return parms;
            }
        }

        public static bool CheckCanSubmitFile(TreeNode treenode)
        {
            // Returns true for every node; the argument is not read.
            return true;
        }

        public static bool CheckCanSubmitFile(int catalogType)
        {
            // Returns true for every catalog type; the argument is not read.
            return true;
        }

        public static void RemoveFirstSeparator(ContextMenuStrip cms)
        {
            if (cms != null && cms.Items.Count > 0)
            {
                // Removes one leading separator only, whether or not it is visible.
                if (cms.Items[0] is ToolStripSeparator)
                {
                    cms.Items.RemoveAt(0);
                }
            }
        }
        #endregion
    }
}
