/*
 * A dialog that lists external-reference rows from a supplied DataSet in a tree and, on OK,
 * downloads files for rows marked to be created, then updates and reloads the external references
 * in each affected drawing and in the current drawing. The constructor only stores the inputs,
 * OnLoad builds and binds the tree, and OnShown sizes it. CheckAndUpdate reads the marked rows
 * from the same table the tree edits and groups them by FILE_ID. It pairs each group with a
 * drawing path, so the update calls see whatever the user changed in the grid. The compare button
 * opens a menu that compares the focused row's local file with a freshly downloaded copy.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;

using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.Utils;
using System.ComponentModel;
using DevExpress.XtraTreeList;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 外部参照
    /// </summary>
    public class FrmExternalRefs : BaseForm
    {
        //当前打开的DWG文件ID
        private int _dwgFileId;

        //当前打开的DWG文件路径
        private string _dwgFilePath;

        //外部参照文件图纸数据
        private DataSet _dsExtRefs = null;

        //树型目录列表控制
        private TreeList lvFile = null;

        private IContainer components;
        private Panel panelBottom;
        private Button btOK;
        private Button btCancel;
        private Panel panelList;
        private Button btCompare;
        private ToolTip toolTip1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolStripMenuItem toolStripMenuItem2;

        /// <summary>
        /// The DataSet is stored as given, so the column renaming in OnLoad and the edits made
        /// through the bound tree act on the caller's own table.
        /// </summary>
        public FrmExternalRefs(int dwgFileId, string dwgFilePath, DataSet dsRefs)
        {
            InitializeComponent();

            _dwgFileId = -1;
            _dwgFilePath = null;
            _dsExtRefs = null;
            lvFile = null;

            _dwgFileId = dwgFileId;
            _dwgFilePath = dwgFilePath;
            _dsExtRefs = dsRefs;
        }

        /// <summary>
        /// The tree is created here rather than in InitializeComponent, so lvFile stays null until
        /// the form loads; CheckAndUpdate checks for that.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            //树型控制
            lvFile = new TreeList();
            lvFile.OptionsView.ShowRoot = false;
            lvFile.Dock = DockStyle.Fill;

            // These key and parent fields let the tree build its hierarchy from the flat table,
            // with each row nested under the row whose ID equals its PARENT_ID.
            lvFile.KeyFieldName = "ID";
            lvFile.ParentFieldName = "PARENT_ID";
            lvFile.PreviewFieldName = "PREVIEW_INFO";

            //创建列
            TreeListColumn column, column2, column3;
            column = lvFile.Columns.AddField("Sign");
            column2 = lvFile.Columns.AddField("NAME");
            column3 = lvFile.Columns.AddField("CATALOG");
            column.Width = 50;
            column.Caption = "";
            column.Visible = true;
            
            column2.Caption = "名称";
            column2.Width = 200;
            column2.Visible = true;

            column3.Caption = "位置";
            column3.Visible = true;
            column3.Width = 200;

            // Only NAME and CATALOG are locked against editing and focus, so Sign is the only one
            // of the three columns left open for input.
            column2.OptionsColumn.AllowEdit = false;
            column2.OptionsColumn.AllowFocus = false;
            column3.OptionsColumn.AllowEdit = false;
            column3.OptionsColumn.AllowFocus = false;
            column.AppearanceHeader.TextOptions.HAlignment = HorzAlignment.Center;

            //转换列名为大写
            foreach (DataColumn col in _dsExtRefs.Tables[0].Columns)
            {
                // Names are uppercased in place so they match the uppercase field names given to
                // the tree above.
                col.ColumnName = col.ColumnName.ToUpper();
            }

            panelList.Controls.Add(lvFile);
            InitTreeListView(lvFile);

            lvFile.FocusedNodeChanged += LvFile_FocusedNodeChanged;
            //绑定数据
            lvFile.DataSource = _dsExtRefs.Tables[0].DefaultView;

            // The compare button is hidden only when the configured compare tool equals this exact
            // string.
            if (BIMConfig.GetBIMValue("Ext_Ref_CompareTool") == "xrefcompare.exe")
            {
                btCompare.Visible = false;
            }
        }

        private void LvFile_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            // The focused node is null when focus is cleared, for example when the tree has no
            // rows.
            if (e.Node == null)
            {
                return;
            }
            //显示全路径的气泡提示
            DataRowView rowData = lvFile.GetDataRecordByNode(e.Node) as DataRowView;
            // The tooltip on the whole tree shows the focused row's full CATALOG path.
            toolTip1.SetToolTip(lvFile, rowData["CATALOG"].ToString());
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            //自动调整大小
            lvFile.BestFitColumns();
            lvFile.ExpandAll();
        }

        /// <summary>
        /// 获取指定目标和非目标文件列表
        /// </summary>
        /// <returns></returns>
        private List<DataRow> GetSpecifiedRows()
        {
            // Keeps table order and returns an empty list when nothing is marked;
            // Convert.ToBoolean throws on a DBNull IS_MARKED, which CheckAndUpdate's catch
            // handles.
            List<DataRow> rows = new List<DataRow>();
            foreach (DataRow row in _dsExtRefs.Tables[0].Rows)
            {
                //跳过未指定的文件
                bool marked = Convert.ToBoolean(row["IS_MARKED"]);
                if (!marked)
                {
                    continue;
                }
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// 检查并更新参照文件
        /// </summary>
        /// <param name="showMsg"></param>
        /// <returns></returns>
        public bool CheckAndUpdate(bool showMsg)
        {
            // Returns false when no row is marked, when the drawing lies outside the project
            // directory, or on an exception; otherwise returns true, even if no reference was
            // actually updated.
            bool bUpdated = false;
            try
            {
                string msg = null;
                BIMDesignPanel panel = BIMDesignPanel.Instance;

                //结束编辑
                if (lvFile != null)
                {
                    // Commits a pending cell edit so that a checkbox the user just toggled is
                    // included in IS_MARKED.
                    lvFile.EndCurrentEdit();
                }

                //获取选择行
                List<DataRow> mrows = GetSpecifiedRows();
                if (mrows.Count == 0)
                {
                    if (showMsg)
                    {
                        BIMHelper.ShowMessage("没有指定操作的DWG文件");
                    }
                    return false;
                }

                //必须是位于当前工程目录的CAD图时才执行处理
                string prjDirectory = BIMHelper.ShowProjectTab ? BIMDesignPanel.Instance.PrjNameDirectory : "";
                // The check applies only when the project tab is shown and the directory is
                // non-empty; case is ignored, so a project "D:\Prj" accepts "d:\prj\a.dwg".
                if (!string.IsNullOrEmpty(prjDirectory) && !_dwgFilePath.StartsWith(prjDirectory, StringComparison.OrdinalIgnoreCase))
                {
                    BIMHelper.ShowMessage("创建和管理参照CAD图的操作必须在工程目录打开的图中执行");
                    return false;
                }

                //获取选择文件的FileId，并获取FileId对应的FilePath
                BIMSession session = BIMSession.Create();
                // fileIds and filePaths are parallel lists, where index i of one belongs to index
                // i of the other. Each distinct non-empty FILE_ID is added once, and only if a
                // '目录' row with that ID exists. For example, two marked rows with FILE_ID 7 and no
                // such row for 7 add nothing.
                List<string> fileIds = new List<string>();
                List<string> filePaths = new List<string>();
                foreach (DataRow row in mrows)
                {
                    string fileId = row["FILE_ID"].ToString();
                    if (string.IsNullOrEmpty(fileId))
                    {
                        continue;
                    }
                    if (fileIds.Contains(fileId))
                    {
                        continue;
                    }
                    DataRow[] parentRow = _dsExtRefs.Tables[0].Select("ID = " + fileId + " AND OBJECT_TYPE = '目录'");
                    if (parentRow.Length == 0)
                    {
                        continue;
                    }
                    fileIds.Add(fileId);
                    filePaths.Add(parentRow[0]["CATALOG"].ToString());
                }
                //原图的File ID为空，File Path为当前图
                fileIds.Add(string.Empty);
                filePaths.Add(_dwgFilePath);

                List<DataRow> createRows = new List<DataRow>();
                foreach (DataRow row in mrows)
                {
                    if (row["OPERATION"].ToString() == "创建")
                    {
                        createRows.Add(row);
                    }
                }
                //无法连接到的图
                List<string> preFileIds = new List<string>();

                // Download failures are only collected for the message and do not stop the
                // reference update below.
                if (createRows.Count > 0)
                {
                    //重新加载文件和文件记录
                    using (Progress p = new Progress(createRows.Count, "下载文件和创建记录"))
                    {
                        BIMFile file = new BIMFile(this.Text);
                        foreach (DataRow row in createRows)
                        {
                            p.Next();
                            string dwgPath = null;
                            string fileName = row["FILE_NAME"].ToString();
                            string objectType = row["OBJECT_TYPE"].ToString();
                            bool isDwg = (objectType == "图纸");
                            // A row whose OBJECT_TYPE is "目录" downloads its own CATALOG path; any
                            // other row downloads FILE_CATALOG.
                            string catalog = (objectType == "目录" ? row["CATALOG"].ToString() : row["FILE_CATALOG"].ToString());
                            bool success = file.DownloadDwgFile(catalog, isDwg, false, out dwgPath);
                            if (!success)
                            {
                                preFileIds.Add(panel.GetFtpPath(catalog));
                            }
                        }
                    }
                }

                //依次更新每个文件的参照和块
                using (Progress p = new Progress(fileIds.Count, "更新活动的DWG文件"))
                {
                    for (int i = 0; i < fileIds.Count; i++)
                    {
                        p.Next();

                        //导入所有该图的目标文件列表和非目标文件列表
                        DataSet dsRows = _dsExtRefs.Clone();
                        foreach (DataRow row in mrows)
                        {
                            if (row["FILE_ID"].ToString() == fileIds[i])
                            {
                                dsRows.Tables[0].ImportRow(row);
                            }
                        }

                        if (i < filePaths.Count)
                        {
                            // The call comes before "|| bUpdated" so every drawing is still
                            // processed after an earlier success; msg keeps only the last call's
                            // text.
                            bUpdated = session.UpdateAndReloadExternalReference(filePaths[i], dsRows, false, out msg) || bUpdated;
                        }
                    }

                    // The file records are added once, after all drawings, and only if at least
                    // one update succeeded.
                    if (bUpdated)
                    {
                        //由于更新了CAD图，先增加CAD图的文件记录
                        BIMHelper.AddExtRefFiles(_dwgFileId, _dwgFilePath, false);
                    }
                }

                //显示更新结果信息
                if (showMsg)
                {
                    // When any download failed, that list is shown instead of the update result.
                    if (preFileIds.Count > 0)
                    {
                        BIMHelper.ShowMessage("以下文件的数据类型未知或错误\r\n\r\n" + DataUtility.Join(preFileIds, "\r\n"));
                    }
                    else
                    {
                        BIMHelper.ShowMessage(bUpdated ? "成功更新当前DWG图纸中的外部参照" : "更新外部参照失败: " + msg);
                    }
                }

                //返回确认
                this.DialogResult = DialogResult.OK;

                return true;
            }
            catch (Exception e)
            {
                Log.Write(e);
                // The error is shown only after the form has loaded, and showMsg is not consulted
                // here; before loading the error is only logged.
                if (lvFile != null)
                {
                    BIMHelper.ShowMessage("处理外部参照事件时出错: " + e.Message);
                }
                return false;
            }
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            // The form stays open when CheckAndUpdate returns false, so the user can correct the
            // marks and try again.
            if (CheckAndUpdate(true))
            {
                Close();
            }
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void btCompare_Click(object sender, EventArgs e)
        {
            // The menu is sized to the button's width and opened directly below it.
            contextMenuStrip1.AutoSize = false;
            contextMenuStrip1.ShowImageMargin = false;
            contextMenuStrip1.Width = btCompare.Width;
            contextMenuStrip1.Show(btCompare, 0, btCompare.Height);
        }

        private void CmCompareCAD_Click(object sender, EventArgs e)
        {
            CompareDWG(1);
        }

        private void CmCompareTextOnly_Click(object sender, EventArgs e)
        {
            CompareDWG(2);
        }

        private void CompareDWG(int mode)
        {
            TreeListNode node = lvFile.FocusedNode;
            if (node == null)
            {
                return;
            }
            DataRowView rowData = lvFile.GetDataRecordByNode(node) as DataRowView;
            string catalog = rowData["CATALOG"].ToString();
            if (File.Exists(catalog))
            {
                string dwgFile = null;
                BIMFile file = new BIMFile(this.Text);
                using (Progress p = new Progress("正在加载文件"))
                {
                    int fileId = 0;
                    int catalogId = 0;
                    BIMHelper.GetCatalogAndFileID(catalog, ref catalogId, ref fileId);
                    dwgFile = Path.Combine(BIMHelper.TempDirectory, string.Format("upload\\file{0}_downloaded.dwg", fileId));
                    file.DownloadDwgFile(dwgFile, ref fileId);
                }
                if (mode == 1)
                {
                    BIMHelper.CompareCadFile(dwgFile, catalog);
                }
                else if (mode == 2)
                {
                    BIMHelper.CompareTZFile(dwgFile, catalog);
                }
            }
            else
            {
                BIMHelper.ShowMessage("所选择的行无效");
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The components container holds the tooltip and the context menu, so disposing it
            // releases both.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the bottom button panel and the list panel and wires the button and menu click
        /// handlers; the tree itself is added to panelList later in OnLoad.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmExternalRefs));
            panelBottom = new System.Windows.Forms.Panel();
            btCompare = new System.Windows.Forms.Button();
            btCancel = new System.Windows.Forms.Button();
            btOK = new System.Windows.Forms.Button();
            panelList = new System.Windows.Forms.Panel();
            toolTip1 = new System.Windows.Forms.ToolTip(components);
            contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(components);
            toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            panelBottom.SuspendLayout();
            contextMenuStrip1.SuspendLayout();
            SuspendLayout();
            panelBottom.Controls.Add(btCompare);
            panelBottom.Controls.Add(btCancel);
            panelBottom.Controls.Add(btOK);
            panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            panelBottom.ImeMode = System.Windows.Forms.ImeMode.On;
            panelBottom.Location = new System.Drawing.Point(0, 426);
            panelBottom.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            panelBottom.Name = "panelBottom";
            panelBottom.Size = new System.Drawing.Size(816, 70);
            panelBottom.TabIndex = 0;
            btCompare.ImeMode = System.Windows.Forms.ImeMode.On;
            btCompare.Location = new System.Drawing.Point(522, 13);
            btCompare.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            btCompare.Name = "btCompare";
            btCompare.Size = new System.Drawing.Size(112, 39);
            btCompare.TabIndex = 1;
            btCompare.Text = "比对";
            btCompare.UseVisualStyleBackColor = true;
            btCompare.Click += new System.EventHandler(btCompare_Click);
            btCancel.ImeMode = System.Windows.Forms.ImeMode.On;
            btCancel.Location = new System.Drawing.Point(352, 13);
            btCancel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            btCancel.Name = "btCancel";
            btCancel.Size = new System.Drawing.Size(112, 39);
            btCancel.TabIndex = 2;
            btCancel.Text = "取消";
            btCancel.UseVisualStyleBackColor = true;
            btCancel.Click += new System.EventHandler(btCancel_Click);
            btOK.ImeMode = System.Windows.Forms.ImeMode.On;
            btOK.Location = new System.Drawing.Point(182, 13);
            btOK.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            btOK.Name = "btOK";
            btOK.Size = new System.Drawing.Size(112, 39);
            btOK.TabIndex = 0;
            btOK.Text = "确定";
            btOK.UseVisualStyleBackColor = true;
            btOK.Click += new System.EventHandler(btOK_Click);
            panelList.Dock = System.Windows.Forms.DockStyle.Fill;
            panelList.ImeMode = System.Windows.Forms.ImeMode.On;
            panelList.Location = new System.Drawing.Point(0, 0);
            panelList.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            panelList.Name = "panelList";
            panelList.Size = new System.Drawing.Size(816, 426);
            panelList.TabIndex = 2;
            contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(24, 24);
            contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            toolStripMenuItem1,
            toolStripMenuItem2});
            contextMenuStrip1.Name = "contextMenuStrip1";
            contextMenuStrip1.Size = new System.Drawing.Size(156, 64);
            toolStripMenuItem1.Name = "toolStripMenuItem1";
            toolStripMenuItem1.Size = new System.Drawing.Size(155, 30);
            toolStripMenuItem1.Text = "CAD比对";
            toolStripMenuItem1.Click += new System.EventHandler(CmCompareCAD_Click);
            toolStripMenuItem2.Name = "toolStripMenuItem2";
            toolStripMenuItem2.Size = new System.Drawing.Size(155, 30);
            toolStripMenuItem2.Text = "文字比对";
            toolStripMenuItem2.Click += new System.EventHandler(CmCompareTextOnly_Click);
            AutoScaleDimensions = new System.Drawing.SizeF(9f, 18f);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(816, 496);
            Controls.Add(panelList);
            Controls.Add(panelBottom);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            ImeMode = System.Windows.Forms.ImeMode.On;
            Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmExternalRefs";
            Text = "BIMDesigner - 外部参照版本信息";
            panelBottom.ResumeLayout(false);
            contextMenuStrip1.ResumeLayout(false);
            ResumeLayout(false);

        }
    }
}
