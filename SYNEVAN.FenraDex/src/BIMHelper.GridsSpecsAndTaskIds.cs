/*
 * Provides the static helpers behind the design panel's grids, tree nodes and workflow pickers.
 * They style a DataGridView and build its read-only columns from a data model, pick a default
 * print type from a DataSet or ComboBox, and split one drawing block into its own file. They also
 * resolve spec, phase, project and task identifiers by walking up a TreeNode's ancestors whose Tag
 * is a DesignNodeTag, and expand default-value templates and extract rules. Every method here is
 * static and keeps no state of its own; several read static values such as WebService.s_UserID,
 * BIMConfig settings and BIMDesignPanel.Instance. The model-driven InitDataGridView clears the
 * columns and calls the plain overload before it adds columns, so styling is always in place
 * first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

using SYNEVAN.FenraDex.Model;
using SYNEVAN.FenraDex.Forms;
using SYNEVAN.FenraDex.CADExt;
using DesignNodeTag = SYNEVAN.FenraDex.Forms.BIMDesignPanel.DesignNodeTag;

namespace SYNEVAN.FenraDex
{
    public partial class BIMHelper
    {
        /// <summary>
        /// Applies one look to a grid without touching its columns: header, cell and row-header
        /// styles sharing one padding, full-row selection, no user-added or user-deleted rows, no
        /// border and edit-on-enter. Row headers are hidden at width 20 unless showRowIndex is
        /// true. AutoGenerateColumns is false so that binding a DataSource adds no columns beyond
        /// those the caller creates.
        /// </summary>
        public static void InitDataGridView(DataGridView dgv, bool showRowIndex)
        {
            dgv.AutoGenerateColumns = false;

            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
            // This padding is copied into the cell style and the row-header style below, so
            // changing it here changes spacing in all three.
            dataGridViewCellStyle1.Padding = new System.Windows.Forms.Padding(4, 2, 4, 1);//修改此行，列值与行值之间增加空白距离
            dgv.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            dgv.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
            dataGridViewCellStyle2.Padding = dataGridViewCellStyle1.Padding;//修改此行，列值与行值之间增加空白距离
            dgv.DefaultCellStyle = dataGridViewCellStyle2;
            // With header visual styles left on, WinForms draws headers from the system theme and
            // ignores the header BackColor and font set above.
            dgv.EnableHeadersVisualStyles = false;
            dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = DataGridViewTriState.True;
            dataGridViewCellStyle3.Padding = dataGridViewCellStyle1.Padding;//修改此行，列值与行值之间增加空白距离
            dgv.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgv.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
            dgv.RowHeadersVisible = false;
            dgv.RowHeadersWidth = 20;

            //修改行高 20200831
            BaseForm.SetRowHeight(dgv);

            dgv.AllowUserToAddRows = false;
            dgv.AllowUserToDeleteRows = false;
            dgv.BorderStyle = BorderStyle.None;

            //修改 2019.07.08
            dgv.EditMode = DataGridViewEditMode.EditOnEnter;

            // Runs last so that the visible 40-pixel row headers set by InitShowRowIndex replace
            // the hidden 20-pixel setting made above.
            if (showRowIndex)
            {
                InitShowRowIndex(dgv);
            }
        }

        /// <summary>
        /// 显示序号
        /// </summary>
        /// <param name="dgv"></param>
        public static void InitShowRowIndex(DataGridView dgv)
        {
            // Draws a one-based row number in each row header after the row paints, right-aligned
            // and vertically centred in the row-header style's font and colour. The handler is
            // added to RowPostPaint, not swapped in, so every call on the same grid subscribes one
            // more handler.
            dgv.RowHeadersWidth = 40;
            dgv.RowHeadersVisible = true;

            //给DataGridView的每一行添加行号
            dgv.RowPostPaint += (sender, e) =>
            {
                // The text box starts at the row's left edge and is RowHeadersWidth - 4 wide, 36
                // pixels at the width set above, so right-aligned numbers end 4 pixels short of
                // the header edge. Row index 0 is drawn as "1".
                Rectangle newRect = new Rectangle(e.RowBounds.Location.X,
                        e.RowBounds.Location.Y, //给DataGridView的每一行添加行号
                        dgv.RowHeadersWidth - 4, e.RowBounds.Height);
                TextRenderer.DrawText(e.Graphics, (e.RowIndex + 1).ToString(),
                    dgv.RowHeadersDefaultCellStyle.Font,
                    newRect, dgv.RowHeadersDefaultCellStyle.ForeColor,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.Right);
            };
        }

        /// <summary>
        /// Rebuilds the grid's columns from the model: existing columns are cleared first, so
        /// calling it again replaces the columns instead of appending to them. Each column whose
        /// Visible is the string "true" becomes a read-only text column bound by DataPropertyName.
        /// A dictionary column binds to its name followed by Utility.Const_Dict_postfix instead of
        /// the raw column name.
        /// </summary>
        public static void InitDataGridView(DataGridView dgv, DataModel dataModel, bool showIndex)
        {
            dgv.Columns.Clear();
            dgv.AutoGenerateColumns = false;
            InitDataGridView(dgv, showIndex);

            foreach (DataColumnModel column in dataModel.Columns)
            {
                // Plain string equality, so "True" or "TRUE" leaves the column out.
                if (column.Visible == "true")
                {
                    DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
                    col.ReadOnly = true;
                    col.HeaderText = column.DisplayName;
                    col.DataPropertyName = column.ColumnName;
                    if (column.IsDicColumn())
                    {
                        col.DataPropertyName = column.ColumnName + Utility.Const_Dict_postfix;
                    }
                    dgv.Columns.Add(col);
                }
            }
        }

        /// <summary>
        /// 配置dgv就绪状态字段显示中文显示
        /// </summary>
        /// <param name="dgv"></param>
        public static void InitDataGridCellFormatting(DataGridView dgv)
        {
            //配置dgv就绪状态字段显示中文显示
            dgv.CellFormatting += (sender, e) => {
                // Matches on the column's Name, not its DataPropertyName, so only a column whose
                // Name is set to "is_ready" gets this display. A stored 1 or "1" shows as 是; 0
                // shows blank.
                if (dgv.Columns[e.ColumnIndex].Name == "is_ready")
                {
                    // A database null and any value other than 1 both
                    // display as blank.
                    if (!(dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].Value is DBNull) && Convert.ToInt32(dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].Value) == 1)
                    {
                        e.Value = "是";
                    }
                    else
                    {
                        e.Value = "";
                    }
                }
            };
        }

        /// <summary>
        /// 获取默认出图介质
        /// </summary>
        /// <returns></returns>
        public static string GetDefaultUnplotlayer(DataSet dsPrintMedia, string defaultPrintType)
        {
            // Returns null when no row matches, including when defaultPrintType is null or empty.
            // Otherwise it returns the matched row's unplot-layer value as text.
            DataRow printMediaRow = GetDefaultPrintTypeRow(dsPrintMedia, defaultPrintType);
            return printMediaRow == null ? null : printMediaRow[ColumnName.Cdt_Unplotlayer].ToString();
        }

        /// <summary>
        /// Scans only the first table and returns the first row whose print-type code or print-type
        /// name equals defaultPrintType, ignoring case. For example, "pdf" matches a row whose code
        /// is "PDF". With a null or empty default the scan is skipped and null is returned.
        /// </summary>
        public static DataRow GetDefaultPrintTypeRow(DataSet dsPrintMedia, string defaultPrintType)
        {
            DataRow printMediaRow = null;
            if (!string.IsNullOrEmpty(defaultPrintType))
            {
                foreach (DataRow row in dsPrintMedia.Tables[0].Rows)
                {
                    if (row[ColumnName.Cdt_PrintTypeCode].ToString().Equals(defaultPrintType, StringComparison.OrdinalIgnoreCase)
                        || row[ColumnName.Cdt_PrintTypeName].ToString().Equals(defaultPrintType, StringComparison.OrdinalIgnoreCase))
                    {
                        printMediaRow = row;
                        break;
                    }
                }
            }
            return printMediaRow;
        }
        /// <summary>
        /// Has an effect only when the combo box is bound to a DataView; any other DataSource
        /// leaves the selection unchanged. It compares each row's ValueMember and DisplayMember
        /// fields with defaultPrintType, ignoring case, and selects the first match.
        /// </summary>
        public static void SetDefaultPrintType(ComboBox txtprinttype, string defaultPrintType)
        {
            DataView view = txtprinttype.DataSource as DataView;
            if (view != null)
            {
                int index = -1;
                if (!string.IsNullOrEmpty(defaultPrintType))
                {
                    foreach (DataRowView row in view)
                    {
                        // index counts the rows visited, so at a match it equals that row's
                        // position in the view and can be used as SelectedIndex.
                        index++;
                        if (row[txtprinttype.ValueMember].ToString().Equals(defaultPrintType, StringComparison.OrdinalIgnoreCase)
                            || row[txtprinttype.DisplayMember].ToString().Equals(defaultPrintType, StringComparison.OrdinalIgnoreCase))
                        {
                            txtprinttype.SelectedIndex = index;
                            break;
                        }
                    }
                }
                // index is still -1 here when no default was given, and the view's first row is
                // then selected whenever the view has rows.
                if (index < 0 && view.Count > 0)
                {
                    txtprinttype.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Starts from the Blockid value. When the table has a SymbolHandle column and its text is
        /// non-empty, that handle replaces Blockid. A DBNull SymbolHandle turns into empty text, so
        /// Blockid is kept. For example, Blockid 1001 with SymbolHandle "2050" returns 2050.
        /// </summary>
        public static long GetBlockID(DataRow dwgRow)
        {
            long blockId = Convert.ToInt64(dwgRow[ColumnName.Blockid]);
            if (dwgRow.Table.Columns.Contains(ColumnName.SymbolHandle) && dwgRow[ColumnName.SymbolHandle].ToString() != string.Empty)  //检索出图使用图块
            {
                blockId = Convert.ToInt64(dwgRow[ColumnName.SymbolHandle]);
            }
            return blockId;
        }

        public static void SplitBlock(string dwgFilePath, string toDirPath, DataRow dwgRow, DataSet propertys, out string wbfilepath)
        {
            // Nulled first, so if anything throws before the path is built the caller sees null.
            // If the exception comes after, the caller sees the path even though no file may exist
            // there.
            wbfilepath = null;
            try
            {
                string printSignLayer = PrintSignLayer;

                string blockName = dwgRow[ColumnName.dwg_block_name].ToString();
                string phaseId = dwgRow[ColumnName.dwg_phase_id].ToString();
                string fileType = dwgRow[ColumnName.FileType].ToString();
                string unPlotlayer = dwgRow[ColumnName.Cdt_Unplotlayer].ToString();

                string signLayer = SignLayer;

                long blockId = GetBlockID(dwgRow);

                CreateDirectory(toDirPath);
                // The target file name comes from CreateWBFileName using the properties, the
                // phase, the block name, the block id chosen by GetBlockID and the file type, all
                // read from dwgRow.
                wbfilepath = Path.Combine(toDirPath, CreateWBFileName(propertys, phaseId, blockName, blockId.ToString(), fileType));
                if (File.Exists(wbfilepath))
                {
                    // Any file already at the target path is removed before CadUtility.SplitBlock
                    // writes the block out to that path.
                    FileService.DeleteFile(wbfilepath);
                }
                CadUtility.SplitBlock(dwgFilePath, blockId, unPlotlayer, wbfilepath, false, signLayer, printSignLayer, dwgRow);
            }
            catch (Exception exMsg)
            {
                // Exceptions are logged and not rethrown, so a caller learns of failure only
                // through wbfilepath or the file's absence.
                Log.Write(exMsg);
            }
        }

        public static bool CheckIsZero(Control txt)
        {
            if (txt is NumericUpDown)
            {
                try
                {
                    return Convert.ToDouble(txt.Text.Trim()) == 0.0;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
                return false;
        }

        /// <summary>
        /// Covers the control with a gray, read-only TextBox of the same size and location in the
        /// same parent. The real control is hidden at once, so the placeholder shows even if the
        /// control already holds text. The control must have a Parent when this is called. Each
        /// call creates one more placeholder box.
        /// </summary>
        public static void PaintPlaceHolder(Control txt, string placeHolder)
        {
            txt.Hide();
            var parent = txt.Parent;
            TextBox txtPlaceHolder = new TextBox()
            {
                Text = placeHolder,
                Size = txt.Size,
                Location = txt.Location,
                ForeColor = Color.Gray,
                BackColor = Color.White,
                ReadOnly = true
            };
            parent.Controls.Add(txtPlaceHolder);
            // Brings the placeholder back only when the control's text is blank after trimming;
            // any typed text keeps the real control visible.
            txt.LostFocus += delegate (object sender, EventArgs e)
            {
                if (String.IsNullOrEmpty(txt.Text.Trim()))
                {
                    txt.Hide();
                    txtPlaceHolder.Show();
                }
            };
            // Entering the placeholder, by click or Tab, swaps it out and moves focus to the real
            // control.
            txtPlaceHolder.Enter += delegate (object sender, EventArgs e)
            {
                txtPlaceHolder.Hide();
                txt.Show();
                txt.Focus();
            };
        }

        public static string FenraDexame
        {
            get
            {
                return "ColDesig";
            }
        }

        /// <summary>
        /// Returns the backslash-joined texts from parentNode down to fileNode's parent, leaving
        /// fileNode itself out. For example, in A\B\C\file with parentNode A, C then B are inserted
        /// at the front, giving "A\B\C". A file directly under A gives "A\". A null argument
        /// returns null.
        /// </summary>
        public static string GetRelativePath(TreeNode parentNode, TreeNode fileNode)
        {
            if (parentNode == null)
                return null;
            if (fileNode == null)
                return null;
            StringBuilder pathNames = new StringBuilder();
            TreeNode parent = fileNode.Parent;
            // Ancestors are compared by reference. If parentNode is not an ancestor, the walk runs
            // to the root and every ancestor's text ends up after parentNode's.
            while (parent != parentNode && parent != null)
            {
                if (pathNames.Length > 0)
                {
                    pathNames.Insert(0, "\\");
                }
                pathNames.Insert(0, GetText(parent));
                parent = parent.Parent;
            }
            pathNames.Insert(0, "\\");
            pathNames.Insert(0, GetText(parentNode));
            return pathNames.ToString();
        }

        /// <summary>
        /// 文件所属规范，往上找到规范节点
        /// </summary>
        /// <param name="fileNode"></param>
        /// <param name="spec_name"></param>
        /// <param name="to_spec"></param>
        public static void GetFileNodeSpecName(TreeNode fileNode, out string spec_name, out string to_spec)
        {
            // Walks up from fileNode's parent. spec_name comes from a virtual ancestor's text, and
            // to_spec from a spec-catalog ancestor's text. A later, higher match overwrites an
            // earlier one until both are non-empty, and the walk stops at the first point where
            // both are set. Either stays null if the root is reached first.
            to_spec = null;
            spec_name = null;
            TreeNode parent = fileNode.Parent;
            while (parent != null)
            {
                DesignNodeTag parentTag = parent.Tag as DesignNodeTag;
                if (parentTag.CheckIsVirtual())
                {
                    // Takes the text before the first hyphen, or the whole text when there is
                    // none; "ABC-xyz" gives "ABC".
                    spec_name = GetText(parent).Split('-')[0];
                }
                if (parentTag.IsSpecCatalog)
                {
                    to_spec = GetText(parent);
                }
                if (!string.IsNullOrEmpty(to_spec) && !string.IsNullOrEmpty(spec_name))
                {
                    break;
                }
                parent = parent.Parent;
            }
        }

        public static string GetSpecName(TreeNode node)
        {
            return GetSpecName(node, false);
        }

        /// <summary>
        /// Finds the nearest node, starting with node itself, whose tag is a spec catalog, and
        /// returns null when none is found. Without appendParents it returns that node's text. With
        /// it, it returns the node's FullPath minus the first segment, so "Root\Proj\Spec" becomes
        /// "Proj\Spec".
        /// </summary>
        public static string GetSpecName(TreeNode node, bool appendParents)
        {
            string catalogPath = null;
            while (node != null)
            {
                DesignNodeTag tag = node.Tag as DesignNodeTag;
                if (tag.IsSpecCatalog)
                {
                    catalogPath = GetText(node);
                    if (!appendParents)
                    {
                        break;
                    }
                    //拼父级目录
                    catalogPath = node.FullPath.Substring(node.FullPath.IndexOf('\\') + 1);
                    break;
                }
                node = node.Parent;
            }
            return catalogPath;
        }

        public static string GetPhaseName(TreeNode node)
        {
            return GetPhaseName(node, false);
        }

        /// <summary>
        /// Works like GetSpecName, but it matches the nearest node whose catalog row's data-entity
        /// name equals Utility.CatTypeCode_ProjSection. Nodes without a catalog row are passed
        /// over.
        /// </summary>
        public static string GetPhaseName(TreeNode node, bool appendParents)
        {
            string catalogPath = null;
            while (node != null)
            {
                DesignNodeTag tag = node.Tag as DesignNodeTag;
                if (tag.CatalogDataRow != null && tag.CatalogDataRow[ColumnName.Cat_DataEntityName].ToString() == Utility.CatTypeCode_ProjSection)
                {
                    catalogPath = GetText(node);
                    if (!appendParents)
                    {
                        break;
                    }
                    //拼父级目录
                    catalogPath = node.FullPath.Substring(node.FullPath.IndexOf('\\') + 1);
                    break;
                }
                node = node.Parent;
            }
            return catalogPath;
        }

        /// <summary>
        /// 获取默认值
        /// </summary>
        /// <param name="configName"></param>
        /// <returns></returns>
        public static string GetDefaultValue(string configName, int index)
        {
            // For the editor and edit-date config names, a missing or empty setting falls back to
            // a built-in constant; any other name with no setting returns that empty value
            // unchanged.
            string cfgValue = BIMConfig.GetBIMValue(configName);
            if (string.IsNullOrEmpty(cfgValue))
            {
                if (configName.Equals(BIMConfig.ConfigName_DefValue_Editor, StringComparison.OrdinalIgnoreCase))
                {
                    cfgValue = Utility.Const_Default_Value_Editor;
                }
                else if (configName.Equals(BIMConfig.ConfigName_DefValue_EditDate, StringComparison.OrdinalIgnoreCase))
                {
                    cfgValue = Utility.Const_Default_Value_Edit_Date;
                }
            }

            // Each step upper-cases the whole string before replacing, so tokens match regardless
            // of case. Substituted values such as the user name are upper-cased by the next step
            // too. With index 3, "d-idx" becomes "D-3". The compact date token is replaced before
            // the dashed one, and neither token contains the other.
            if (!string.IsNullOrEmpty(cfgValue))
            {
                cfgValue = cfgValue.ToUpper().Replace(ColumnName.user_id.ToUpper(), WebService.s_UserID);
                cfgValue = cfgValue.ToUpper().Replace(ColumnName.user_name.ToUpper(), WebService.s_UserName);
                cfgValue = cfgValue.ToUpper().Replace("idx".ToUpper(), index.ToString());
                cfgValue = cfgValue.ToUpper().Replace("yyyyMMdd".ToUpper(), DateTime.Now.ToString("yyyyMMdd"));
                cfgValue = cfgValue.ToUpper().Replace("yyyy-MM-dd".ToUpper(), DateTime.Today.ToString("yyyy-MM-dd"));
            }
            return cfgValue;
        }

        public static void SetComboboxStyle(ComboBox cbx)
        {
        }

        /// <summary>
        /// Prefers the ProjWorkgrpId column, then proj_guid, and returns null when the table has
        /// neither. Only the table's columns are checked, so a present column holding DBNull yields
        /// an empty string.
        /// </summary>
        public static string GetProjectID(DataRow row)
        {
            if (row.Table.Columns.Contains(ColumnName.ProjWorkgrpId))
            {
                return row[ColumnName.ProjWorkgrpId].ToString();
            }
            else if (row.Table.Columns.Contains(ColumnName.proj_guid))
            {
                return row[ColumnName.proj_guid].ToString();
            }
            return null;
        }

        public static string GetProjectName_old(DataRow row)
        {
            // Same order rule as GetProjectID: Proj_name wins when the column exists, then
            // ProjWorkgrpName; null when neither column exists.
            if (row.Table.Columns.Contains(ColumnName.Proj_name))
            {
                return row[ColumnName.Proj_name].ToString();
            }
            else if (row.Table.Columns.Contains(ColumnName.ProjWorkgrpName))
            {
                //主项
                return row[ColumnName.ProjWorkgrpName].ToString();
            }

            return null;
        }

        public static DataRow SelectWfInstance(int fromfileid)
        {
            // Passing no block name skips the entity match, so several instances always go to the
            // selection dialog.
            return SelectWfInstance(fromfileid, null);
        }
        /// <summary>
        /// 选择当前文件的工作项
        /// </summary>
        /// <param name="fromfileid"></param>
        /// <returns></returns>
        public static DataRow SelectWfInstance(int fromfileid, string check_blockname)
        {
            // No instances gives null, and a single instance is returned without prompting. With
            // several, a block name that CheckService maps to an entity name matching exactly one
            // row's dwg_catalog_en_name picks that row. Otherwise the user chooses in a dialog,
            // and cancelling returns null.
            DataRow row = null;
            DataSet ds = DataUtility.GetAllWfInstances(fromfileid);
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                if (ds.Tables[0].Rows.Count == 1)
                {
                    row = ds.Tables[0].Rows[0];
                }
                else
                {
                    if (!string.IsNullOrEmpty(check_blockname))
                    {
                        string catalog_en_name = CheckService.GetFlowDataEntity(check_blockname);
                        if (!string.IsNullOrEmpty(catalog_en_name))
                        {
                            DataRow[] rows = ds.Tables[0].Select(ColumnName.dwg_catalog_en_name + "='" + catalog_en_name + "'");
                            // Exactly one match is needed; zero or several matches fall through to
                            // the dialog.
                            if (rows.Length == 1)
                            {
                                return rows[0];
                            }
                        }
                    }
                    using (FrmSelectWfInstance frm = new FrmSelectWfInstance(ds))
                    {
                        if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            row = frm.GetSelectedRow();
                        }
                    }
                }
            }
            return row;
        }

        public static DataRow SelectECheckWorkItem(int linkfileid)
        {
            // Loads the linked file's work items, filtered by the two lists from the
            // check-workflow helpers. None gives null, one is returned directly, and several open
            // the selection dialog under its own title, where cancelling gives null.
            DataRow row = null;
            List<string> activityid = BIMHelper.GetCheckWfDataIds();
            List<string> blockname = BIMHelper.GetCheckWfActivityIds();
            DataSet ds = DataUtility.GetFileWorkItems(linkfileid, activityid, blockname);
            if (ds != null && ds.Tables[0].Rows.Count > 0)
            {
                if (ds.Tables[0].Rows.Count == 1)
                {
                    row = ds.Tables[0].Rows[0];
                }
                else
                {
                    using (FrmSelectWfInstance frm = new FrmSelectWfInstance(ds))
                    {
                        frm.Text = "选择会签流程";
                        if (frm.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            row = frm.GetSelectedRow();
                        }
                    }
                }
            }
            return row;
        }

        /// <summary>
        /// trim various part of file path
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns></returns>
        public static string TrimFilePath(string filepath)
        {
            // Splits on backslash, trims spaces around each segment and joins the segments again,
            // so " C: \ a b \ x.dwg" becomes "C:\a b\x.dwg". Null, empty or backslash-free input
            // is returned unchanged and is not trimmed.
            char separator = '\\';
            if (!string.IsNullOrEmpty(filepath) && filepath.Contains(separator.ToString()))
            {
                StringBuilder buider = new StringBuilder();
                string[] subitems = filepath.Split(separator);
                for (int i = 0; i < subitems.Length; i++)
                {
                    string subitem = subitems[i];
                    if (buider.Length > 0)
                    {
                        buider.Append(separator);
                    }
                    buider.Append(subitem.Trim());
                }
                filepath = buider.ToString();
            }
            return filepath;
        }
        /// <summary>
        /// 获取 目录或项目对应的 BIM任务ID
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static int GetTaskId(TreeNode node)
        {
            // A null node gives 0. Otherwise the two-output overload does the search and its
            // catalog id is discarded.
            int taskid = 0;
            int catalogid = 0;
            if (node == null)
            {
                return 0;
            }
            BIMHelper.GetTaskId(node, out taskid, out catalogid);
            return taskid;
        }

        public static void GetTaskId(TreeNode node, out int bimtaskid, out int catalogid)
        {
            // Both outputs start at 0, and 0 means "not found".
            bimtaskid = 0;
            catalogid = 0;

            if (node == null)
            {
                return;
            }
            DesignNodeTag tag = node.Tag as DesignNodeTag;
            // Unless the node's catalog type is IMGROOT, or no design panel exists, the node is
            // swapped for the work-area node at the matching path before the walk. If no path or
            // node matches, the original node is kept.
            if (tag.GetCatalogType() != CatalogTypeEnum.IMGROOT && BIMDesignPanel.Instance != null)
            {
                //如果为文件分类节点时
                string catalogNodePath = BIMDesignPanel.Instance.GetWorkAreaMatchedPath(node);
                if (!string.IsNullOrEmpty(catalogNodePath))
                {
                    TreeNode matchedNode = BIMDesignPanel.Instance.GetTreeNode(catalogNodePath);
                    if (matchedNode != null)
                    {
                        node = matchedNode;
                        tag = node.Tag as DesignNodeTag;
                    }
                }
            }
            // Walks toward the root. catalogid comes from the nearest node that has a catalog row,
            // and bimtaskid from the nearest whose Gtt_TskID text parses. For example, a file
            // under folder 12, which has no task, under project 5 with task "88" yields catalogid
            // 12 and bimtaskid 88. A node whose Tag is not a DesignNodeTag ends the walk.
            while (tag != null)
            {
                if (tag.CatalogDataRow != null)
                {
                    if (catalogid == 0)
                    {
                        //记录下 最接近当前文件所在的目录
                        catalogid = tag.GetCatalogID();
                    }
                    if (bimtaskid == 0)
                    {
                        string sTaskId = tag.CatalogDataRow[ColumnName.Gtt_TskID].ToString().Trim();
                        if (!string.IsNullOrEmpty(sTaskId))
                        {
                            // A failed parse leaves bimtaskid at 0, so after logging the search
                            // goes on to higher ancestors.
                            if (!int.TryParse(sTaskId, out bimtaskid))
                            {
                                Log.Write("获取目录ID=" + catalogid + "对应的 BIM任务ID 不正确，GttTskID=" + sTaskId + ".");
                            }
                        }
                    }
                }
                //两者都只获取一次
                if (catalogid > 0 && bimtaskid > 0)
                {
                    return;
                }

                node = node.Parent;
                if (node == null)
                {
                    return;
                }
                tag = node.Tag as DesignNodeTag;
            }
            return;
        }

        public static int GetTaskId(DataRow wfTaskRow)
        {
            // Opens the data-entity record named by the row's entity name and data id. It returns
            // that record's proj_gantt_task_id as an int when the column exists and is non-empty,
            // and 0 when there is no record, no such column or an empty value.
            string dataEntity = wfTaskRow[ColumnName.dwg_data_entity_name].ToString();
            string dataId = wfTaskRow[ColumnName.dwg_data_id].ToString();
            DataSet typeDs = DataService.OpenDataEntity2(dataEntity, dataId);
            DataRow dataRow = typeDs.Tables[0].Rows.Count > 0 ? typeDs.Tables[0].Rows[0] : null;
            if (dataRow != null && dataRow.Table.Columns.Contains(ColumnName.proj_gantt_task_id) && dataRow[ColumnName.proj_gantt_task_id].ToString().Length > 0)
            {
                return Convert.ToInt32(dataRow[ColumnName.proj_gantt_task_id]);
            }
            return 0;
        }

        public static string CreateExtractRuleValue(string defaultValue, string extractRule, DataSet dsProperty, string block_name, long block_handle)
        {
            // An empty or null rule returns defaultValue untouched. Otherwise the rule text is
            // lower-cased before substitution, so property values keep their own case while the
            // rule's literal text does not.
            if (string.IsNullOrEmpty(extractRule))
            {
                return defaultValue;
            }
            extractRule = extractRule.ToLower();
            // Selects only rows whose cpt_dwg_block_name is null and whose dwg_handle equals
            // block_handle.
            DataRow[] rows = dsProperty.Tables[0].Select(ColumnName.cpt_dwg_block_name + " is NULL AND " + ColumnName.dwg_handle + "=" + block_handle.ToString());
            foreach (DataRow row in rows)
            {
                // Token keys and property meanings are both lower-cased, so matching ignores case;
                // the substituted value is trimmed. For example, "${Title}-${No}" with title "
                // Plan " becomes "Plan-${no}" here, and the loop below strips "${no}".
                extractRule = extractRule.Replace("${" + row[ColumnName.cpt_cp_mean].ToString().ToLower() + "}", row[ColumnName.cpt_cp_value].ToString().Trim());
            }
            // Strips any ${...} token left after substitution, so rule keys with no matching
            // property vanish. Each pass cuts from the first "${" to the first "}" after it; a
            // stray "}" before the "${" is kept. The loop stops once no "}" follows the first
            // "${", so "${" with no closing brace is kept.
            while (extractRule.IndexOf("${") >= 0 && extractRule.IndexOf("}", extractRule.IndexOf("${")) > 0)
            {
                int start = extractRule.IndexOf("${");
                int end = extractRule.IndexOf("}", start);
                string tempStart = start > 0 ? extractRule.Substring(0, start) : "";
                // end points at the "}", so the tail starts after it; "a${x}b" gives start 1 and
                // end 4, which yields "ab".
                string tempEnd = end < extractRule.Length - 1 ? extractRule.Substring(end + 1) : "";

                extractRule = tempStart + tempEnd;
            }
            extractRule = extractRule.Replace("\t", "");//去掉制表符
            // Only CR-LF pairs are removed; a lone "\n" or "\r" is kept.
            extractRule = extractRule.Replace("\r\n", "");//去掉回车换行

            return extractRule;
        }

        public static bool CheckEnableDeleteCatalogMenu(TreeNode catalogNode)
        {
            // Deletion is allowed for the project author or the catalog's data author. For them,
            // unless this is the base version, it is refused when a Gantt task exists for the
            // catalog id. An empty catalog id skips that check.
            DesignNodeTag catalogTag = catalogNode.Tag as DesignNodeTag;
            string catalogId = catalogTag.CatalogDataRow[ColumnName.cat_id].ToString();
            string dataAuthor = catalogTag.CatalogDataRow[ColumnName.cat_data_author].ToString();
            bool bEnable = WebService.s_UserID == WebService.s_Proj_author || WebService.s_UserID == dataAuthor;
            if (bEnable && !string.IsNullOrEmpty(catalogId) && !BIMConfig.IsFenraDexBaseVersion)
            {
                bEnable = !DataUtility.ExistGanttTask(Convert.ToInt32(catalogId));
            }
            return bEnable;
        }
    }
}
