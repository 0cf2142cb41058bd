/*
 * Shows the files one drawing references as a tree, and that drawing's layers as an editable grid,
 * then writes selected layer changes back and changes the references themselves. The constructor
 * stores the kit and path and builds the colour popup, the layer grid and the reference tree, in
 * that order. Tree and grid share the grid's DataView: selecting a node sets its RowFilter and
 * enables or disables the reference buttons. The colour buttons change COLOR in the bound table
 * and then call ApplyChanged, which passes rows flagged "CheckState" to CadUtility.SetLayers. Tree
 * buttons and menu items unload, reload, detach or replace the selected reference, then rebuild
 * the tree.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// Dialog for one drawing: the left tree lists the files it references, and the right grid
    /// lists layers. Picking a tree node filters the grid to that file's layers. Layer edits are
    /// written back through ApplyChanged, and tree actions rebuild the tree.
    /// </summary>
    public class FrmEditFileXrefs : BaseForm
    {
        /// <summary>
        /// Row count of the first table from GetXrefReferences. It is refreshed every time
        /// InitTreeView runs, so it follows unload, reload, detach and replace.
        /// </summary>
        int m_xrefCount = 0;

        /// <summary>
        /// 获取外部参照数
        /// </summary>
        public int xref_count
        {
            // Zero until InitTreeView has run. The constructor calls it, so a constructed form
            // already holds the count.
            get { return m_xrefCount; }
        }

        /// <summary>
        /// 颜色选项是否已初始化
        /// </summary>
        bool m_isColorViewInited = false;

        /// <summary>
        /// Supplies FileID, CatalogID, GetLayers and GetXrefReferences. Every loader dereferences
        /// it without a null check, so a null kit throws during construction.
        /// </summary>
        AutoCADKit m_CadKit = null;
        /// <summary>
        /// 当前操作文件路径
        /// </summary>
        string m_dwgFilePath = null;
        /// <summary>
        /// 显示颜色名称的选项名
        /// </summary>
        private const string SHOW_COLORNAME_OPTION_NAME = "ShowColorName_Checked";

        /// <summary>
        /// Owns imageList1 and contextMenuStrip1, which are created with it, and disposes them in
        /// Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnOk2;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox checkBox1;
        private DevExpress.XtraGrid.GridControl gridControl1;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn1;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn2;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn3;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn4;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumn5;
        /// <summary>
        /// Cell editor of the COLOR column. Its popup hosts the single UCColorControl built in
        /// InitColorView.
        /// </summary>
        private DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit repositoryItemPopupContainerEdit1;
        private System.Windows.Forms.Button btnSetLayerColorByLayer;
        private System.Windows.Forms.Button btnSetLayerColorByFile;
        private System.Windows.Forms.GroupBox groupBox2;
        /// <summary>
        /// Each node's Tag holds its row from GetXrefReferences, and its Name holds that row's
        /// xref_name. The selected node drives both the grid filter and which buttons are enabled.
        /// </summary>
        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button btnUnloadFile;
        private System.Windows.Forms.Button btnEditPath;
        private System.Windows.Forms.Button btnDetachFile;
        private System.Windows.Forms.Button btnReloadFile;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem menuItemVisibiledOnly;
        private System.Windows.Forms.ToolStripMenuItem menuItemLoadReference;
        private System.Windows.Forms.ToolStripMenuItem menuItemDetachFile;
        private System.Windows.Forms.ToolStripMenuItem menuItemRebindingFileXref;
        private System.Windows.Forms.CheckBox checkLocked;
        private System.Windows.Forms.CheckBox checkFreezen;
        private System.Windows.Forms.CheckBox checkOnOff;

        #region .ctor

        /// <summary>
        /// The kit and path must be set before InitFileXrefsView, because every loader reads them.
        /// </summary>
        public FrmEditFileXrefs(AutoCADKit cadKit, string dwgFilePath)
        {
            // Must run before the init methods, because they use the designer-created grid, tree
            // and check box.
            this.InitializeComponent();

            this.m_CadKit = cadKit;
            this.m_dwgFilePath = dwgFilePath;
            //初始化图元视图
            this.InitFileXrefsView();
        }

        #endregion

        #region Func

        /// <summary>
        /// 初始化图元视图
        /// </summary>
        void InitFileXrefsView()
        {
            //颜色选项
            this.InitColorView();
            //图层视图
            this.InitLayerView();
            //参照关系树视图
            this.InitTreeView();
        }

        /// <summary>
        /// 初始化颜色选项
        /// </summary>
        void InitColorView()
        {
            // InitFileXrefsView runs again after a replace. This guard stops a second popup
            // control and a second set of OkClick, CancelClick, Popup and CheckedChanged handlers
            // from being attached.
            if (this.m_isColorViewInited)
            {
                return;
            }
            this.m_isColorViewInited = true;

            this.repositoryItemPopupContainerEdit1.CloseOnLostFocus = true;
            this.repositoryItemPopupContainerEdit1.CloseOnOuterMouseClick = true;
            this.repositoryItemPopupContainerEdit1.LookAndFeel.SetWindowsXPStyle();
            //初始化颜色选项
            this.repositoryItemPopupContainerEdit1.PopupControl = new DevExpress.XtraEditors.PopupContainerControl();
            // Created once and added as the popup's first control. The Popup handler finds it
            // again as Controls[0].
            UCColorControl ucColor = new UCColorControl();
            ucColor.CreateColorLabels();
            // Recolours only the focused grid row.
            ucColor.OkClick += new EventHandler(delegate(object s, EventArgs e)
            {
                // Any exception is logged and swallowed, so a failed recolour never escapes the
                // popup's event.
                try
                {
                    // A handle of -1 or below means no data row has focus, so nothing is
                    // recoloured.
                    if (this.gridView1.FocusedRowHandle > -1)
                    {
                        //修改参照图元的颜色
                        this.SetFileXrefEntitieColor(ucColor.GetSelectedColor());
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                }
                finally
                {
                    // Refreshes in finally so the grid repaints even when setting the colour threw
                    // and was only logged.
                    this.gridControl1.RefreshDataSource();
                }
            });
            // Cancel changes no row. It only repaints, which drops any partly shown edit.
            ucColor.CancelClick += delegate(object s, EventArgs e) { this.gridControl1.RefreshDataSource(); };
            this.repositoryItemPopupContainerEdit1.PopupControl.Controls.Add(ucColor);
            this.repositoryItemPopupContainerEdit1.PopupControl.LookAndFeel.SetWindowsXPStyle();
            // The popup and its minimum size match the colour control, so the control is not
            // clipped. PopupSizeable is false in the designer, so the size stays fixed.
            this.repositoryItemPopupContainerEdit1.PopupFormMinSize = ucColor.Size;
            this.repositoryItemPopupContainerEdit1.PopupControl.Size = ucColor.Size;
            this.repositoryItemPopupContainerEdit1.Popup += this.RepositoryItemPopupContainerEdit1_Popup;

            //获取颜色名称的选中状态
            var showColorName = BIMSetting.GetSetting(SHOW_COLORNAME_OPTION_NAME);
            // A missing or empty setting counts as checked. Only the stored value "是" counts as
            // checked; any other stored value leaves the box clear.
            this.checkBox1.Checked = (showColorName == "是" || string.IsNullOrEmpty(showColorName));
            // Hooked after the stored value is loaded, so setting the initial state does not write
            // the setting back.
            this.checkBox1.CheckedChanged += (s, e) =>
            {
                // Saves the choice as "是" or "否", the same values read above.
                BIMSetting.SetSetting(SHOW_COLORNAME_OPTION_NAME, this.checkBox1.Checked ? "是" : "否");

                //获取当前的图层集数据源
                var dataView = this.gridView1.DataSource as DataView;
                // Before the layer grid is bound there is no DataView, so only the setting is
                // saved.
                if (dataView != null)
                {
                    //设置颜色名称
                    AcadColors.SetLayerColorDisplayName(dataView.Table.DataSet, this.checkBox1.Checked);
                    // Repaints so the recomputed colour names appear at once.
                    this.gridControl1.RefreshDataSource();
                }
            };
        }

        /// <summary>
        /// Reads the focused row's COLOR text split on commas. Nothing is done with the three parts
        /// yet.
        /// </summary>
        private void RepositoryItemPopupContainerEdit1_Popup(object sender, EventArgs e)
        {
            // The popup can open with no data row focused. In that case nothing is read.
            if (this.gridView1.FocusedRowHandle > -1)
            {
                // The "as" cast yields null if the first popup control is not a UCColorControl.
                UCColorControl ucCtr = this.repositoryItemPopupContainerEdit1.PopupControl.Controls[0] as UCColorControl;

                System.Data.DataRow dataRow = this.gridView1.GetDataRow(this.gridView1.FocusedRowHandle);
                // Text with no comma gives a single part, so Length is 1 and the three-part branch
                // is skipped.
                string[] arrColor = dataRow["COLOR"].ToString().Split(',');
                if (arrColor.Length == 3)
                {

                }
            }
        }

        /// <summary>
        /// 初始化文件关系视图
        /// </summary>
        void InitTreeView()
        {
            // Clears first, so a rebuild after unload, reload, detach or replace does not
            // duplicate nodes.
            this.treeView1.Nodes.Clear();

            //获取文件参照关系集
            DataSet dataSet = m_CadKit.GetXrefReferences(m_CadKit.FileID, m_dwgFilePath, false);
            // Counts every row of the table, roots and nested alike. For example, two roots with
            // one child each give 4.
            this.m_xrefCount = dataSet.Tables[0].Rows.Count;

            // Removing before adding keeps exactly one handler per event when the tree is rebuilt
            // after each unload, reload, detach or replace.
            this.treeView1.NodeMouseClick -= treeView1_NodeMouseClick;
            this.treeView1.NodeMouseClick += treeView1_NodeMouseClick;
            this.treeView1.AfterSelect -= treeView1_AfterSelect;
            this.treeView1.AfterSelect += treeView1_AfterSelect;

            //初始化节点
            this.AddFileTreeNode(dataSet, null);

            // Selects the first root and runs the filter for it explicitly, so the grid never
            // stays unfiltered after a rebuild.
            if (this.treeView1.Nodes.Count > 0)
            {
                TreeNode node = this.treeView1.Nodes[0];
                this.treeView1.SelectedNode = node;
                // 主动开始加载当前显示的图元
                this.treeView1_AfterSelect(this.treeView1, new TreeViewEventArgs(node));
            }
            else
            {
                // With no reference left there is nothing for the buttons to act on.
                this.btnEditPath.Enabled = this.btnReloadFile.Enabled = this.btnUnloadFile.Enabled = this.btnDetachFile.Enabled = false;
            }
            // A single root is expanded so its nested references are visible without a click.
            if (this.treeView1.Nodes.Count == 1)
            {
                // With two or more roots, nothing is expanded and each root stays collapsed.
                this.treeView1.Nodes[0].Expand();
            }
        }

        /// <summary>
        /// Raised for left and right clicks alike, before the context menu opens.
        /// </summary>
        private void treeView1_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // A right click would otherwise open the context menu on a node that is not selected.
            // The menu actions all read SelectedNode, so the clicked node must become selected
            // first.
            e.Node.TreeView.SelectedNode = e.Node;
        }

        /// <summary>
        /// 设置按钮的禁用或启用
        /// </summary>
        /// <param name="node"></param>
        private void SetButtonEnabled(TreeNode node)
        {
            // Replace and detach are only allowed on top-level references. Unload and reload stay
            // enabled for nested ones too.
            var isTop = node.Parent == null;
            // For example, a nested reference has a Parent, so replace and detach are disabled
            // while it is selected.
            this.btnEditPath.Enabled = isTop;
            this.btnReloadFile.Enabled = true;
            this.btnUnloadFile.Enabled = true;
            this.btnDetachFile.Enabled = isTop;

            // The context menu items follow the same rule as the buttons, so both routes allow the
            // same actions.
            this.menuItemDetachFile.Enabled = isTop;
            this.menuItemLoadReference.Enabled = true;
            this.menuItemVisibiledOnly.Enabled = true;
            this.menuItemRebindingFileXref.Enabled = isTop;
        }

        /// <summary>
        /// 节点选中事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Button state is set before filtering. This runs both for user selection and for the
            // explicit call after a rebuild.
            this.SetButtonEnabled(e.Node);
            //过滤对应的图元
            this.FilterOrSlectedEntitiesByTreeNode(e.Node);
        }

        /// <summary>
        /// Collects the handles of grid rows whose fileName starts with this node's text, ignoring
        /// case, then does the same for every descendant. Handles already collected are skipped.
        /// The match is by prefix, so a node "A1" also picks rows of "A10".
        /// </summary>
        private void FilterOrSlectedEntitiesByNode(TreeNode treeNode, List<string> handles)
        {
            //获取当前的图层集数据源
            var dataView = this.gridControl1.DataSource as DataView;
            // Scans the table's rows, not the filtered view, so rows hidden by an earlier node's
            // filter can still match. DataRow lookup by name ignores case when no column matches
            // exactly, so "fileName" and "handle" find the upper-cased FILENAME and HANDLE
            // columns.
            foreach (DataRow row in dataView.Table.Rows)
            {
                //指定文件下的图元，添加到过滤、选中的集合中
                if (row["fileName"].ToString().StartsWith(treeNode.Text.Trim(), StringComparison.OrdinalIgnoreCase)
                    && !handles.Contains(row["handle"].ToString()))
                {
                    // Handles are added in table order, so the resulting filter lists them in that
                    // order.
                    handles.Add(row["handle"].ToString());
                }
            }

            //向下检查子节点
            foreach (TreeNode node in treeNode.Nodes)
            {
                // Recursion depth equals tree depth. A node "Plan" with a child "Grid" first
                // collects rows starting "Plan", then rows starting "Grid".
                this.FilterOrSlectedEntitiesByNode(node, handles);
            }
        }

        /// <summary>
        /// 过滤或选中图元列表框
        /// </summary>
        /// <param name="treeNode"></param>
        private void FilterOrSlectedEntitiesByTreeNode(TreeNode treeNode)
        {
            //获取当前的图层集数据源
            var dataView = this.gridControl1.DataSource as DataView;
            // There is no DataView before the layer grid is bound, and no node when the tree is
            // empty. Either case leaves the filter as it is.
            if (dataView == null || treeNode == null)
            {
                return;
            }
            // Filled by the recursive walk over the node and all its descendants.
            List<string> slectedHandles = new List<string>();
            this.FilterOrSlectedEntitiesByNode(treeNode, slectedHandles);
            if (slectedHandles.Count > 0)
            {
                // Builds a filter such as "handle in('h1','h2')". When no handle was found the filter
                // is cleared, so every layer shows rather than none.
                dataView.RowFilter = "handle in('" + DataUtility.Join(slectedHandles, "','") + "')";
            }
            else
            {
                dataView.RowFilter = string.Empty;
            }
        }

        /// <summary>
        /// 根据文件类型获取对应的图片标识
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private string GetImageKey(DataRow row)
        {
            // Default for rows whose type is 1, 6 or any other value not handled below.
            var key = "DWG";
            // Type 2 gets the SOURCE image, types 3 to 5 get FOLDER, and everything else gets DWG.
            // These keys must match the names given to imageList1.
            // The xref table (CadUtility.CreateEmptyXrefDataSet) has no type column: its rows are drawings.
            var type = row.Table.Columns.Contains("type") ? Convert.ToInt32(row["type"]) : 1;
            if (type == 2)
            {
                key = "SOURCE";
            }
            else
            {
                switch (type)
                {
                    case 3:
                    case 4:
                    case 5:
                        key = "FOLDER";
                        break;
                }
            }
            return key;
        }

        /// <summary>
        /// 添加文档集
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="parentNode"></param>
        private void AddFileTreeNode(DataSet ds, TreeNode parentNode)
        {
            // Root rows have an empty "parent_xref_name". A child row's "parent_xref_name" must equal its parent
            // node's Name, which is set to that row's xref_name.
            string parentName = parentNode == null ? string.Empty : parentNode.Name;
            // Roots go straight into the tree. Children go under their parent node.
            TreeNodeCollection currentNodeCollection = parentNode == null ? this.treeView1.Nodes : parentNode.Nodes;
            // The whole table is scanned once per node, so each row is found under whichever
            // node's path it names.
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                // An exact, case-sensitive comparison. A row whose parent_xref_name matches no
                // node's Name is never added to the tree.
                if (row["parent_xref_name"].ToString() == parentName)
                {
                    TreeNode childNode = new TreeNode();
                    // Later actions read fullpath and xref_blockrecord_handle from this row, so
                    // the tag must stay a DataRow.
                    childNode.Tag = row;
                    childNode.Name = row["xref_name"].ToString();
                    // Text is the file name without folder or extension, e.g. "C:\x\Plan.dwg"
                    // becomes "Plan". Filtering and the FILENAME prefix both rely on this text.
                    childNode.Text = System.IO.Path.GetFileNameWithoutExtension(row["fullpath"].ToString()).Trim();
                    // The selected image uses the same key, so the icon does not change when the
                    // node is selected.
                    childNode.ImageKey = GetImageKey(row);
                    childNode.SelectedImageKey = childNode.ImageKey;
                    // The menu is set per node, so right-clicking empty tree space opens no menu.
                    childNode.ContextMenuStrip = this.contextMenuStrip1;

                    // The node is added before its children are built, so each child attaches to a
                    // node that is already in the tree.
                    currentNodeCollection.Add(childNode);
                    //向下检查子节点
                    this.AddFileTreeNode(ds, childNode);
                }
            }
        }

        /// <summary>
        /// 初始化图层列表
        /// </summary>
        void InitLayerView()
        {
            // Reads the host drawing's own layers, not those of any referenced file.
            DataSet dataSet = m_CadKit.GetLayers(m_dwgFilePath);
            // Later code reads FILENAME on every row, so the column is created when GetLayers does
            // not supply it.
            if (!dataSet.Tables[0].Columns.Contains("FILENAME"))
            {
                // A newly added column holds DBNull in every row. DBNull converts to an empty
                // string, so these rows never contain "CheckState" and ApplyChanged skips them.
                dataSet.Tables[0].Columns.Add("FILENAME");
            }

            // Paired with EndUpdate below, so the column renames and alignments repaint once.
            this.gridView1.BeginUpdate();
            foreach (DevExpress.XtraGrid.Columns.GridColumn c in this.gridView1.Columns)
            {
                // COLOR is left-aligned, because the swatch and name read from the left. Every
                // other column is centred.
                if (c.FieldName.Equals("COLOR", StringComparison.OrdinalIgnoreCase))
                {
                    c.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Near;
                }
                else
                {
                    c.AppearanceCell.TextOptions.HAlignment = HorzAlignment.Center;
                }

                // Grid field names and table column names are both upper-cased so the bindings and
                // the "COLOR", "ON", "FROZEN" and "LOCKED" lookups match whatever case GetLayers
                // used, e.g. "color" becomes "COLOR".
                c.FieldName = c.FieldName.ToUpper();
                // Header text options take effect only with UseTextOptions set, which the next
                // line does.
                c.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
                c.AppearanceHeader.Options.UseTextOptions = true;
            }
            foreach (DataColumn column in dataSet.Tables[0].Columns)
            {
                // Renames columns in place. Lookups elsewhere are written in upper case to match.
                column.ColumnName = column.ColumnName.ToUpper();
            }

            //设置颜色名称
            AcadColors.SetLayerColorDisplayName(dataSet, this.checkBox1.Checked);

            // Removed before adding, so a rebuild after a replace does not style cells twice.
            this.gridView1.RowCellStyle -= gridView1_RowCellStyle;
            // Attached before the binding, so the first paint is already styled.
            this.gridView1.RowCellStyle += gridView1_RowCellStyle;
            // Bound last, after all columns are renamed, so the grid sees the upper-case names.
            this.gridControl1.DataSource = dataSet.Tables[0].DefaultView;
            // Ends the update, so the grid paints once with the renamed columns and the new
            // source.
            this.gridView1.EndUpdate();
        }


        /// <summary>
        /// Called for each painted cell. Only COLOR cells of data rows are styled.
        /// </summary>
        void gridView1_RowCellStyle(object sender, DevExpress.XtraGrid.Views.Grid.RowCellStyleEventArgs e)
        {
            // Negative handles are not data rows and have no DataRow.
            if (e.RowHandle > -1)
            {
                // Maps the visible row handle to the underlying DataRow, whatever the current
                // filter is.
                DataRow layerRow = this.gridView1.GetDataRow(e.RowHandle);
                if (e.Column.FieldName.Equals("COLOR", StringComparison.OrdinalIgnoreCase))
                {
                    // COLOR holds an AutoCAD Color object. Other values are left unstyled.
                    Color color = layerRow["COLOR"] as Autodesk.AutoCAD.Colors.Color;
                    // Null for DBNull or any non-Color value, which keeps the default look.
                    if (color != null)
                    {
                        // The cell is painted in the layer colour, with black text drawn over it.
                        e.Appearance.ForeColor = System.Drawing.Color.Black;
                        // ColorValue is the System.Drawing.Color the grid can paint.
                        e.Appearance.BackColor = color.ColorValue;
                    }
                }
            }
        }

        /// <summary>
        /// 设置参照文件的图元颜色
        /// </summary>
        /// <param name="color"></param>
        void SetFileXrefEntitieColor(Color color)
        {
            // The caller checks that a data row has focus, so a valid handle is passed.
            DataRow layerRow = this.gridView1.GetDataRow(this.gridView1.FocusedRowHandle);
            // Stores the Color object itself, which RowCellStyle later reads back with an "as"
            // cast.
            layerRow["COLOR"] = color;
            // Updates only this row's display name, following the "show colour name" box.
            AcadColors.SetLayerColorDisplayName(layerRow, this.checkBox1.Checked);
            // The OkClick handler also refreshes in its finally block, so the grid repaints twice
            // after a pick.
            this.gridControl1.RefreshDataSource();
        }

        /// <summary>
        /// 应用修改
        /// </summary>
        void ApplyChanged()
        {
            //获取当前的图层集数据源
            var dataView = this.gridControl1.DataSource as DataView;
            // Clone copies only the schema. Only rows whose FILENAME contains "CheckState" are
            // imported and passed to SetLayers. All other rows, including edits to them, are not
            // written.
            DataSet ds = dataView.Table.DataSet.Clone();
            // Walks the whole table, so the tree filter has no effect on what is saved. With no
            // bound view, dataView is null and this throws. Every caller catches and reports that.
            foreach (DataRow row in dataView.Table.Rows)
            {
                //找出被修改的图层记录集
                if (row["FILENAME"].ToString().Contains("CheckState"))
                {
                    // ImportRow copies both the values and the row state into the cloned table.
                    ds.Tables[0].ImportRow(row);
                }
            }
            // Writes to the host drawing path held by the form, not to the selected reference's
            // file.
            CADExt.CadUtility.SetLayers(m_dwgFilePath, null, ds, true);
        }

        /// <summary>
        /// Loads the layers of the file behind the selected tree node and tags each one as
        /// "&lt;node text&gt;_&lt;layer name&gt;", e.g. "Plan_WALL". The merge branch is never
        /// reached, because ds starts null.
        /// </summary>
        DataSet GetCurrentLayersDataSet()
        {
            // A local that starts as null, so the first assignment below is the one that runs.
            DataSet ds = null;
            // Needs a selected node. With an empty tree this is null and the next line throws,
            // which the calling button handler catches.
            TreeNode selectedNode = this.treeView1.SelectedNode;
            DataRow row = selectedNode.Tag as DataRow;
            // Loads the referenced file's own layers, so the colours reflect how that file defines
            // them.
            var tempDs = m_CadKit.GetLayers(row["fullpath"].ToString());
            // GetLayers gives no FILENAME column; it is created before the tags are written.
            if (!tempDs.Tables[0].Columns.Contains("FILENAME"))
            {
                tempDs.Tables[0].Columns.Add("FILENAME");
            }
            foreach (DataRow layerRow in tempDs.Tables[0].Rows)
            {
                // NAME is read as GetLayers returned it. The lookup ignores case when unambiguous,
                // so "name" also resolves.
                layerRow["FILENAME"] = selectedNode.Text + "_" + layerRow["NAME"].ToString();
            }
            if (ds == null)
            {
                ds = tempDs;
            }
            else
            {
                ds.Tables[0].Merge(tempDs.Tables[0]);
            }

            return ds;
        }

        /// <summary>
        /// Matches on FILENAME, ignoring case. When no row matches, it falls back to colour index
        /// 7.
        /// </summary>
        Color GetColorByLayerName(DataSet ds, string layerName)
        {
            // Linear scan in which the first match wins. Later rows with the same FILENAME are
            // ignored.
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                if (row["FILENAME"].ToString().Equals(layerName, StringComparison.OrdinalIgnoreCase))
                {
                    // Returns null when COLOR holds something other than a Color.
                    return row["COLOR"] as Color;
                }
            }

            // Used only when no row's FILENAME matches, e.g. an empty table.
            return AcadColors.GetAcadColor((short)7);
        }

        #endregion

        #region Event

        /// <summary>
        /// Leaves without calling ApplyChanged, so grid edits and check-box changes are not
        /// written.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            // This button is the Cancel button: it closes the form without applying anything.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// The save button. Its dialog result is OK, unlike btnOk's.
        /// </summary>
        private void btnOk2_Click(object sender, EventArgs e)
        {
            try
            {
                // The form closes with OK only when saving succeeded. On an exception the form
                // stays open and the message is shown.
                this.ApplyChanged();

                // Shown before the form closes, so the user confirms it while the dialog is still
                // visible.
                BIMHelper.ShowMessage("保存颜色修改完成");

                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("操作过程中发生异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Recolours the visible flagged rows to one fixed colour, then saves and closes.
        /// </summary>
        private void btnSetLayerColorByFile_Click(object sender, EventArgs e)
        {
            try
            {
                //获取当前的图层集数据源
                var dataView = this.gridControl1.DataSource as DataView;

                // Runs through the filtered view, so only visible rows flagged with "CheckState"
                // get colour index 9 before saving.
                foreach (DataRowView rowView in dataView)
                {
                    // A DBNull FILENAME becomes an empty string, so that row is skipped.
                    var flag = rowView.Row["FILENAME"].ToString();
                    if (flag.Contains("CheckState"))
                    {
                        // Index 9 is passed to AcadColors.GetAcadColor, which builds the Color
                        // stored in the row.
                        rowView.Row["COLOR"] = AcadColors.GetAcadColor((short)9);
                    }
                }
                // Saves every flagged row in the table, including hidden ones that were not
                // recoloured above.
                this.ApplyChanged();

                BIMHelper.ShowMessage("修改颜色完成");

                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("操作过程中发生异常：" + ex.Message);
            }
        }

        /// <summary>
        /// Copies colours from the selected reference file's layers onto the matching visible
        /// flagged rows, then saves and closes.
        /// </summary>
        private void btnSetLayerColorByLayer_Click(object sender, EventArgs e)
        {
            try
            {
                //获取当前的图层集数据源
                var dataView = this.gridControl1.DataSource as DataView;

                // The colours come from the selected file's own layer table. Each visible flagged
                // row looks its FILENAME up there.
                DataSet fileTableDs = this.GetCurrentLayersDataSet();
                // Iterates the DataView, so only rows passing the tree filter are recoloured.
                foreach (DataRowView rowView in dataView)
                {
                    var flag = rowView.Row["FILENAME"].ToString();
                    if (flag.Contains("CheckState"))
                    {
                        // The full FILENAME value is the lookup key. A row with no match gets
                        // colour index 7.
                        rowView.Row["COLOR"] = this.GetColorByLayerName(fileTableDs, flag);
                    }
                }
                // As with the by-file button, all flagged rows in the table are written, visible
                // or not.
                this.ApplyChanged();

                BIMHelper.ShowMessage("修改颜色完成");

                this.DialogResult = DialogResult.OK;
                this.Close();

            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("操作过程中发生异常：" + ex.Message);
            }
        }

        /// <summary>
        /// The event signatures only forward to the parameterless overloads below, which do the
        /// work.
        /// </summary>
        private void menuItemVisibiledOnly_Click(object sender, EventArgs e)
        {
            this.menuItemVisibiledOnly_Click();
        }

        private void menuItemLoadReference_Click(object sender, EventArgs e)
        {
            this.menuItemLoadReference_Click();
        }

        private void menuItemUnloadReference_Click(object sender, EventArgs e)
        {
            this.menuItemUnloadReference_Click();
        }

        private void menuItemDetachReference_Click(object sender, EventArgs e)
        {
            this.menuItemDetachReference_Click();
        }

        #region 右键菜单操作

        /// <summary>
        /// Throws when no node is selected. An empty tree disables the buttons, which avoids that
        /// case.
        /// </summary>
        private DataRow GetFileTreeSelectedTagRow()
        {
            TreeNode selectedNode = this.treeView1.SelectedNode;
            return selectedNode.Tag as DataRow;
        }

        private long GetSelectedFileXrefCode()
        {
            DataRow row = this.GetFileTreeSelectedTagRow();
            // The code is read as Int32 and widened to long, so a value outside the Int32 range
            // throws here.
            return Convert.ToInt32(row["xref_blockrecord_handle"]);
        }

        private string GetSelectedFileXrefPath()
        {
            DataRow row = this.GetFileTreeSelectedTagRow();
            // Convert.ToString turns DBNull into an empty string rather than throwing.
            return Convert.ToString(row["fullpath"]);
        }

        /// <summary>
        /// Bound to the unload button and menu item. It uses the selected node's block record
        /// handle on the host drawing.
        /// </summary>
        private void menuItemVisibiledOnly_Click()
        {
            long xrefCode = this.GetSelectedFileXrefCode();
            // A false result leaves the tree as it was.
            bool isSucces = CADExt.CadUtility.UnloadXrefFile(m_dwgFilePath, xrefCode);
            // The tree is rebuilt only on success. The completion message is shown either way.
            if (isSucces)
            {
                this.InitTreeView();
            }
            BIMHelper.ShowMessage(this.menuItemVisibiledOnly.Text + "完成");
        }
        /// <summary>
        /// Bound to the reload button and menu item. It follows the same success and rebuild
        /// pattern as unload.
        /// </summary>
        private void menuItemLoadReference_Click()
        {
            long xrefCode = this.GetSelectedFileXrefCode();
            bool isSucces = CADExt.CadUtility.ReloadXrefFile(m_dwgFilePath, xrefCode);
            if (isSucces)
            {
                this.InitTreeView();
            }
            BIMHelper.ShowMessage(this.menuItemLoadReference.Text + "完成");
        }
        /// <summary>
        /// On success the rebuild clears the tree, so the detached reference's node disappears.
        /// </summary>
        private void menuItemUnloadReference_Click()
        {
            long xrefCode = this.GetSelectedFileXrefCode();
            // Wired to the detach button and menu item despite the method name.
            bool isSucces = CADExt.CadUtility.DetachXrefFile(m_dwgFilePath, xrefCode);
            if (isSucces)
            {
                this.InitTreeView();
            }
            // The message takes its wording from the detach menu item's text.
            BIMHelper.ShowMessage(this.menuItemDetachFile.Text + "完成");
        }
        /// <summary>
        /// Wired to the replace button and menu item.
        /// </summary>
        private void menuItemDetachReference_Click()
        {
            //获取当前的操作文件是否在工作区中
            var panel = BIMDesignPanel.Instance;
            // Reads fullpath from the selected node's row, so it throws if nothing is selected.
            var currentXrefFile = this.GetSelectedFileXrefPath();
            bool isWorkAreaFile = panel.IsWorkAreaFile(currentXrefFile);
            // The using block disposes the selection dialog whether or not it returns OK.
            using (FrmSelectXrefs f = new FrmSelectXrefs(isWorkAreaFile, this.m_CadKit.CatalogID, this.m_CadKit.FileID))
            {
                if (f.ShowDialog() == DialogResult.OK)
                {
                    // Read again after the dialog closes. The tree is not rebuilt while the dialog
                    // is open, so the selection is unchanged.
                    long xrefCode = this.GetSelectedFileXrefCode();

                    // The replacement file chosen in the dialog.
                    string selectedPath = f.GetSelectedPath();
                    //替换图纸中参照的文件
                    var isFileAttached = panel.IsWorkAreaFile(selectedPath) ? false : true;
                    // Replaces the reference inside the host drawing and passes the panel's local
                    // project folder.
                    bool isSucces = CADExt.CadUtility.ReplaceXrefFile(
                                panel.LocalPrjNameDirectory, m_dwgFilePath, xrefCode, selectedPath, isFileAttached);
                    if (isSucces)
                    {
                        // Rebuilds both layers and tree, because a replaced file brings different
                        // layers. The colour setup is skipped by its own guard.
                        this.InitFileXrefsView();
                    }

                    // Shown after OK, whether or not the replace succeeded.
                    BIMHelper.ShowMessage(this.menuItemRebindingFileXref.Text + "完成");
                }
            }
        }

        #endregion

        #region 修改图元可见性

        /// <summary>
        /// Changes reach SetLayers only for rows whose FILENAME contains "CheckState", since
        /// ApplyChanged imports only those.
        /// </summary>
        private void ckOnOff_CheckedChanged(object sender, EventArgs e)
        {
            var dataView = this.gridControl1.DataSource as DataView;
            // Sets every row of the table, including rows hidden by the tree filter. The grid is
            // not refreshed here.
            foreach (DataRow row in dataView.Table.Rows)
            {
                // Writes a bool into ON. A COLOR-style refresh happens only when something else
                // repaints the grid.
                row["ON"] = this.checkOnOff.Checked;
            }
        }

        /// <summary>
        /// Same pattern as ON: every row of the table gets the box's state, visible or not.
        /// </summary>
        private void ckFreezen_CheckedChanged(object sender, EventArgs e)
        {
            var dataView = this.gridControl1.DataSource as DataView;
            foreach (DataRow row in dataView.Table.Rows)
            {
                row["FROZEN"] = this.checkFreezen.Checked;
            }
        }

        /// <summary>
        /// Same pattern again, for LOCKED.
        /// </summary>
        private void ckLocked_CheckedChanged(object sender, EventArgs e)
        {
            var dataView = this.gridControl1.DataSource as DataView;
            foreach (DataRow row in dataView.Table.Rows)
            {
                row["LOCKED"] = this.checkLocked.Checked;
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// Disposes the components container and what it owns before the base form's own disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires Click and CheckedChanged handlers. The replace button and
        /// the replace menu item both call the replace handler, and the detach button and the
        /// detach menu item both call the detach handler. checkBox1 gets its handler in
        /// InitColorView instead.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmEditFileXrefs));
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnSetLayerColorByLayer = new System.Windows.Forms.Button();
            this.btnSetLayerColorByFile = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnOk2 = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkLocked = new System.Windows.Forms.CheckBox();
            this.checkFreezen = new System.Windows.Forms.CheckBox();
            this.checkOnOff = new System.Windows.Forms.CheckBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.gridControl1 = new DevExpress.XtraGrid.GridControl();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridColumn1 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn2 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn3 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn4 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gridColumn5 = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemPopupContainerEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.panel2 = new System.Windows.Forms.Panel();
            this.btnEditPath = new System.Windows.Forms.Button();
            this.btnDetachFile = new System.Windows.Forms.Button();
            this.btnReloadFile = new System.Windows.Forms.Button();
            this.btnUnloadFile = new System.Windows.Forms.Button();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemVisibiledOnly = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemLoadReference = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemDetachFile = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemRebindingFileXref = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPopupContainerEdit1)).BeginInit();
            this.groupBox2.SuspendLayout();
            this.panel2.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnSetLayerColorByLayer);
            this.panel1.Controls.Add(this.btnSetLayerColorByFile);
            this.panel1.Controls.Add(this.btnOk);
            this.panel1.Controls.Add(this.btnOk2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 548);
            this.panel1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1191, 68);
            this.panel1.TabIndex = 3;
            // 
            // btnSetLayerColorByLayer
            // 
            this.btnSetLayerColorByLayer.Location = new System.Drawing.Point(521, 15);
            this.btnSetLayerColorByLayer.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnSetLayerColorByLayer.Name = "btnSetLayerColorByLayer";
            this.btnSetLayerColorByLayer.Size = new System.Drawing.Size(150, 39);
            this.btnSetLayerColorByLayer.TabIndex = 2;
            this.btnSetLayerColorByLayer.Text = "按图层设置颜色";
            this.btnSetLayerColorByLayer.UseVisualStyleBackColor = true;
            this.btnSetLayerColorByLayer.Click += new System.EventHandler(this.btnSetLayerColorByLayer_Click);
            // 
            // btnSetLayerColorByFile
            // 
            this.btnSetLayerColorByFile.Location = new System.Drawing.Point(320, 15);
            this.btnSetLayerColorByFile.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnSetLayerColorByFile.Name = "btnSetLayerColorByFile";
            this.btnSetLayerColorByFile.Size = new System.Drawing.Size(150, 39);
            this.btnSetLayerColorByFile.TabIndex = 1;
            this.btnSetLayerColorByFile.Text = "按文件设置颜色";
            this.btnSetLayerColorByFile.UseVisualStyleBackColor = true;
            this.btnSetLayerColorByFile.Click += new System.EventHandler(this.btnSetLayerColorByFile_Click);
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(1018, 15);
            this.btnOk.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(112, 39);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "取消";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnOk2
            // 
            this.btnOk2.Location = new System.Drawing.Point(722, 15);
            this.btnOk2.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnOk2.Name = "btnOk2";
            this.btnOk2.Size = new System.Drawing.Size(150, 39);
            this.btnOk2.TabIndex = 0;
            this.btnOk2.Text = "保存修改";
            this.btnOk2.UseVisualStyleBackColor = true;
            this.btnOk2.Click += new System.EventHandler(this.btnOk2_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.checkLocked);
            this.groupBox1.Controls.Add(this.checkFreezen);
            this.groupBox1.Controls.Add(this.checkOnOff);
            this.groupBox1.Controls.Add(this.checkBox1);
            this.groupBox1.Controls.Add(this.gridControl1);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(330, 0);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4, 9, 4, 4);
            this.groupBox1.Size = new System.Drawing.Size(861, 548);
            this.groupBox1.TabIndex = 9;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "图层";
            // 
            // checkLocked
            // 
            this.checkLocked.AutoSize = true;
            this.checkLocked.Location = new System.Drawing.Point(570, 0);
            this.checkLocked.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkLocked.Name = "checkLocked";
            this.checkLocked.Size = new System.Drawing.Size(70, 22);
            this.checkLocked.TabIndex = 10;
            this.checkLocked.Text = "锁定";
            this.checkLocked.UseVisualStyleBackColor = true;
            this.checkLocked.CheckedChanged += new System.EventHandler(this.ckLocked_CheckedChanged);
            // 
            // checkFreezen
            // 
            this.checkFreezen.AutoSize = true;
            this.checkFreezen.Location = new System.Drawing.Point(417, 0);
            this.checkFreezen.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkFreezen.Name = "checkFreezen";
            this.checkFreezen.Size = new System.Drawing.Size(70, 22);
            this.checkFreezen.TabIndex = 9;
            this.checkFreezen.Text = "冻结";
            this.checkFreezen.UseVisualStyleBackColor = true;
            this.checkFreezen.CheckedChanged += new System.EventHandler(this.ckFreezen_CheckedChanged);
            // 
            // checkOnOff
            // 
            this.checkOnOff.AutoSize = true;
            this.checkOnOff.Location = new System.Drawing.Point(262, 0);
            this.checkOnOff.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkOnOff.Name = "checkOnOff";
            this.checkOnOff.Size = new System.Drawing.Size(70, 22);
            this.checkOnOff.TabIndex = 8;
            this.checkOnOff.Text = "开关";
            this.checkOnOff.UseVisualStyleBackColor = true;
            this.checkOnOff.CheckedChanged += new System.EventHandler(this.ckOnOff_CheckedChanged);
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(720, 0);
            this.checkBox1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(124, 22);
            this.checkBox1.TabIndex = 7;
            this.checkBox1.Text = "显示颜色名称";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // gridControl1
            // 
            this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl1.EmbeddedNavigator.ImeMode = System.Windows.Forms.ImeMode.On;
            this.gridControl1.EmbeddedNavigator.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.gridControl1.EmbeddedNavigator.Name = "";
            this.gridControl1.ImeMode = System.Windows.Forms.ImeMode.On;
            this.gridControl1.Location = new System.Drawing.Point(4, 30);
            this.gridControl1.MainView = this.gridView1;
            this.gridControl1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.gridControl1.Name = "gridControl1";
            this.gridControl1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemPopupContainerEdit1});
            this.gridControl1.Size = new System.Drawing.Size(853, 514);
            this.gridControl1.TabIndex = 4;
            this.gridControl1.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            // 
            // gridView1
            // 
            this.gridView1.Appearance.Empty.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.gridView1.Appearance.Empty.Options.UseBackColor = true;
            this.gridView1.Appearance.FooterPanel.Options.UseTextOptions = true;
            this.gridView1.Appearance.FooterPanel.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridView1.Appearance.HeaderPanel.BackColor = System.Drawing.SystemColors.Control;
            this.gridView1.Appearance.HeaderPanel.BackColor2 = System.Drawing.SystemColors.ControlLight;
            this.gridView1.Appearance.HeaderPanel.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.gridView1.Appearance.HeaderPanel.Options.UseBackColor = true;
            this.gridView1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
            this.gridView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumn1,
            this.gridColumn2,
            this.gridColumn3,
            this.gridColumn4,
            this.gridColumn5});
            this.gridView1.GridControl = this.gridControl1;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsFilter.AllowColumnMRUFilterList = false;
            this.gridView1.OptionsFilter.AllowFilterEditor = false;
            this.gridView1.OptionsFilter.AllowMRUFilterList = false;
            this.gridView1.OptionsMenu.EnableColumnMenu = false;
            this.gridView1.OptionsMenu.EnableFooterMenu = false;
            this.gridView1.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            this.gridView1.OptionsView.ShowIndicator = false;
            this.gridView1.PaintStyleName = "Flat";
            // 
            // gridColumn1
            // 
            this.gridColumn1.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumn1.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn1.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn1.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn1.Caption = "图层";
            this.gridColumn1.FieldName = "NAME";
            this.gridColumn1.Name = "gridColumn1";
            this.gridColumn1.OptionsColumn.AllowEdit = false;
            this.gridColumn1.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn1.OptionsFilter.AllowFilter = false;
            this.gridColumn1.Visible = true;
            this.gridColumn1.VisibleIndex = 0;
            this.gridColumn1.Width = 130;
            // 
            // gridColumn2
            // 
            this.gridColumn2.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumn2.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn2.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn2.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn2.Caption = "开";
            this.gridColumn2.FieldName = "ON";
            this.gridColumn2.Name = "gridColumn2";
            this.gridColumn2.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn2.OptionsFilter.AllowFilter = false;
            this.gridColumn2.Visible = true;
            this.gridColumn2.VisibleIndex = 1;
            this.gridColumn2.Width = 90;
            // 
            // gridColumn3
            // 
            this.gridColumn3.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumn3.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn3.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn3.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn3.Caption = "冻结";
            this.gridColumn3.FieldName = "FROZEN";
            this.gridColumn3.Name = "gridColumn3";
            this.gridColumn3.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn3.OptionsFilter.AllowFilter = false;
            this.gridColumn3.Visible = true;
            this.gridColumn3.VisibleIndex = 2;
            this.gridColumn3.Width = 90;
            // 
            // gridColumn4
            // 
            this.gridColumn4.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumn4.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn4.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn4.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn4.Caption = "锁定";
            this.gridColumn4.FieldName = "LOCKED";
            this.gridColumn4.Name = "gridColumn4";
            this.gridColumn4.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn4.OptionsFilter.AllowFilter = false;
            this.gridColumn4.Visible = true;
            this.gridColumn4.VisibleIndex = 3;
            this.gridColumn4.Width = 90;
            // 
            // gridColumn5
            // 
            this.gridColumn5.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumn5.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn5.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumn5.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumn5.Caption = "颜色";
            this.gridColumn5.ColumnEdit = this.repositoryItemPopupContainerEdit1;
            this.gridColumn5.FieldName = "COLOR";
            this.gridColumn5.Name = "gridColumn5";
            this.gridColumn5.OptionsFilter.AllowAutoFilter = false;
            this.gridColumn5.OptionsFilter.AllowFilter = false;
            this.gridColumn5.Visible = true;
            this.gridColumn5.VisibleIndex = 4;
            this.gridColumn5.Width = 90;
            // 
            // repositoryItemPopupContainerEdit1
            // 
            this.repositoryItemPopupContainerEdit1.AutoHeight = false;
            this.repositoryItemPopupContainerEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemPopupContainerEdit1.EditFormat.FormatString = "d";
            this.repositoryItemPopupContainerEdit1.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.repositoryItemPopupContainerEdit1.Name = "repositoryItemPopupContainerEdit1";
            this.repositoryItemPopupContainerEdit1.PopupSizeable = false;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.treeView1);
            this.groupBox2.Controls.Add(this.panel2);
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Left;
            this.groupBox2.Location = new System.Drawing.Point(0, 0);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(4, 9, 4, 4);
            this.groupBox2.Size = new System.Drawing.Size(330, 548);
            this.groupBox2.TabIndex = 10;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "参照文件";
            // 
            // treeView1
            // 
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.HideSelection = false;
            this.treeView1.ImageIndex = 0;
            this.treeView1.ImageList = this.imageList1;
            this.treeView1.Location = new System.Drawing.Point(4, 81);
            this.treeView1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.treeView1.Name = "treeView1";
            this.treeView1.SelectedImageIndex = 0;
            this.treeView1.Size = new System.Drawing.Size(322, 463);
            this.treeView1.TabIndex = 0;
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.btnEditPath);
            this.panel2.Controls.Add(this.btnDetachFile);
            this.panel2.Controls.Add(this.btnReloadFile);
            this.panel2.Controls.Add(this.btnUnloadFile);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(4, 30);
            this.panel2.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(322, 51);
            this.panel2.TabIndex = 1;
            // 
            // btnEditPath
            // 
            this.btnEditPath.Location = new System.Drawing.Point(243, 8);
            this.btnEditPath.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnEditPath.Name = "btnEditPath";
            this.btnEditPath.Size = new System.Drawing.Size(68, 34);
            this.btnEditPath.TabIndex = 3;
            this.btnEditPath.Text = "替换";
            this.btnEditPath.UseVisualStyleBackColor = true;
            this.btnEditPath.Click += new System.EventHandler(this.menuItemDetachReference_Click);
            // 
            // btnDetachFile
            // 
            this.btnDetachFile.Location = new System.Drawing.Point(166, 8);
            this.btnDetachFile.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnDetachFile.Name = "btnDetachFile";
            this.btnDetachFile.Size = new System.Drawing.Size(68, 34);
            this.btnDetachFile.TabIndex = 2;
            this.btnDetachFile.Text = "拆离";
            this.btnDetachFile.UseVisualStyleBackColor = true;
            this.btnDetachFile.Click += new System.EventHandler(this.menuItemUnloadReference_Click);
            // 
            // btnReloadFile
            // 
            this.btnReloadFile.Location = new System.Drawing.Point(90, 8);
            this.btnReloadFile.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnReloadFile.Name = "btnReloadFile";
            this.btnReloadFile.Size = new System.Drawing.Size(68, 34);
            this.btnReloadFile.TabIndex = 1;
            this.btnReloadFile.Text = "重载";
            this.btnReloadFile.UseVisualStyleBackColor = true;
            this.btnReloadFile.Click += new System.EventHandler(this.menuItemLoadReference_Click);
            // 
            // btnUnloadFile
            // 
            this.btnUnloadFile.Location = new System.Drawing.Point(14, 8);
            this.btnUnloadFile.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.btnUnloadFile.Name = "btnUnloadFile";
            this.btnUnloadFile.Size = new System.Drawing.Size(68, 34);
            this.btnUnloadFile.TabIndex = 0;
            this.btnUnloadFile.Text = "卸载";
            this.btnUnloadFile.UseVisualStyleBackColor = true;
            this.btnUnloadFile.Click += new System.EventHandler(this.menuItemVisibiledOnly_Click);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemVisibiledOnly,
            this.menuItemLoadReference,
            this.menuItemDetachFile,
            this.menuItemRebindingFileXref});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(117, 124);
            // 
            // menuItemVisibiledOnly
            // 
            this.menuItemVisibiledOnly.Name = "menuItemVisibiledOnly";
            this.menuItemVisibiledOnly.Size = new System.Drawing.Size(116, 30);
            this.menuItemVisibiledOnly.Text = "卸载";
            this.menuItemVisibiledOnly.Click += new System.EventHandler(this.menuItemVisibiledOnly_Click);
            // 
            // menuItemLoadReference
            // 
            this.menuItemLoadReference.Name = "menuItemLoadReference";
            this.menuItemLoadReference.Size = new System.Drawing.Size(116, 30);
            this.menuItemLoadReference.Text = "重载";
            this.menuItemLoadReference.Click += new System.EventHandler(this.menuItemLoadReference_Click);
            // 
            // menuItemDetachFile
            // 
            this.menuItemDetachFile.Name = "menuItemDetachFile";
            this.menuItemDetachFile.Size = new System.Drawing.Size(116, 30);
            this.menuItemDetachFile.Text = "拆离";
            this.menuItemDetachFile.Click += new System.EventHandler(this.menuItemUnloadReference_Click);
            // 
            // menuItemRebindingFileXref
            // 
            this.menuItemRebindingFileXref.Name = "menuItemRebindingFileXref";
            this.menuItemRebindingFileXref.Size = new System.Drawing.Size(116, 30);
            this.menuItemRebindingFileXref.Text = "替换";
            this.menuItemRebindingFileXref.Click += new System.EventHandler(this.menuItemDetachReference_Click);
            // 
            // FrmEditFileXrefs
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1191, 616);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.MaximizeBox = false;
            this.Name = "FrmEditFileXrefs";
            this.Text = "编辑外部参照";
            this.panel1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPopupContainerEdit1)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
