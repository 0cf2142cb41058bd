/*
 * Shows a dialog for one file picked in a design tree: its name, specialty, CAD version, size,
 * path, stored attributes and plot status. When the file's catalog qualifies, it also adds a tab
 * of linked drawings that loads lazily. The constructor fills the labels and attribute list first,
 * then builds that extra tab when the tree root's tag or the file's parent tag reports catalog
 * type 1. The tab's grid creates its columns at once but loads its data only on a later tab
 * change. The two buttons open the file's folder or close the form.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Commands;

namespace SYNEVAN.FenraDex.Forms
{
    public partial class FrmFileAttribute : BaseForm
    {
        public FrmFileAttribute(int fileID, TreeNode fileNode)
        {
            // This must run first, because both calls below write into designer-created controls
            // such as lbLoadDate, txtError and listViewResult.
            InitializeComponent();
            // If the attribute query returns null, this shows a message and returns early, but
            // CreateUI still runs afterwards.
            UpdateFileAttributes(fileID, fileNode);
            CreateUI(fileID, fileNode);
        }
        /// <summary>
        /// 创建界面内容
        /// </summary>
        private void CreateUI(int fileID, TreeNode fileNode)
        {
            // A null root means no extra tab is added.
            TreeNode root = BIMDesignPanel.Instance.GetRootNode(fileNode);
            if (root != null)
            {
                BIMDesignPanel.DesignNodeTag parentTag = fileNode.Parent.Tag as BIMDesignPanel.DesignNodeTag;
                BIMDesignPanel.DesignNodeTag tag = root.Tag as BIMDesignPanel.DesignNodeTag;
                if (tag.GetCatalogType() == 1 || parentTag.GetCatalogType() == 1)
                {
                    string toSpec = null;
                    string specName = null;
                    // Both out values are copied unchanged into every merged history row, as
                    // __TO_SPEC and __SPEC_NAME.
                    BIMHelper.GetFileNodeSpecName(fileNode, out specName, out toSpec);
                    TabPage historyVersion = new TabPage();
                    historyVersion.Text = "";
                    tabControl.TabPages.Add(historyVersion);
                    GlobalParams globalParams = new GlobalParams();
                    globalParams.Add("fileid", fileID);
                    EZGridViewPanel ezGrid = new EZGridViewPanel
                    {
                        DataID = "TECH_Linkage_File",
                        IsReadOnly = true,
                        MultiCheck = false,
                        SetPrjValues = true,
                        ShowToolBar = false,
                        ShowCheckedColumn = false,
                        GlobalParams = globalParams.Table,
                    };
                    ezGrid.DevGridView.OptionsView.ShowFooter = false;
                    ezGrid.DevGridView.OptionsView.ShowAutoFilterRow = true;
                    ezGrid.Dock = DockStyle.Fill;
                    historyVersion.Controls.Add(ezGrid);
                    // Columns are built now so the empty grid has its layout, while rows are
                    // fetched only inside the SelectedIndexChanged handler below.
                    ezGrid.CreateGridColumns();
                    
                    // The handler stays attached for the form's lifetime, so it fires on every tab
                    // switch, including a switch back to the first tab. The null DataSource check
                    // is what limits the load and merge to the first pass, before LoadData has
                    // filled DataSource.
                    this.tabControl.SelectedIndexChanged += delegate (object s, EventArgs e)
                    {
                        if (ezGrid.DataSource == null)
                        {
                            ezGrid.LoadData(false);
                            ezGrid.DevGridView.BeginUpdate();
                            // The column is added only if the loaded table lacks it, because each
                            // merged row below writes __TO_SPEC.
                            if (!ezGrid.DataSource.Tables[0].Columns.Contains("__TO_SPEC"))
                            {
                                ezGrid.DataSource.Tables[0].Columns.Add("__TO_SPEC");
                            }
                            try
                            {
                                DataSet ds = DataUtility.GetFileHistoryVersion2(fileID);
                                foreach (DataRow dr in ds.Tables[0].Rows)
                                {
                                    // A history row is skipped when any grid row already has __pid
                                    // equal to its _ID. For example, history _ID 57 is added only
                                    // if Select("__pid=57") finds nothing. The new row then takes
                                    // its __pid from the history row's own _pid.
                                    DataRow[] drs = ezGrid.DataSource.Tables[0].Select("__pid=" + dr["_ID"].ToString());
                                    if (drs.Length == 0)
                                    {
                                        DataRow row = ezGrid.DataSource.Tables[0].NewRow();
                                        row["FILENAME"] = dr["FILENAME"];
                                        row["FILEPATH"] = dr["FILEPATH"];
                                        row["_STATE"] = dr["_STATE"];
                                        row["_ID"] = dr["_ID"];
                                        row["__TO_SPEC"] = toSpec;
                                        row["__SPEC_NAME"] = specName;
                                        row["ROW_MODE"] = "2";
                                        row["__pid"] = dr["_pid"];
                                        row["__islink"] = "0";
                                        ezGrid.DataSource.Tables[0].Rows.Add(row);
                                    }
                                }
                                // The sort is set on DefaultView, so merged rows appear among the
                                // loaded ones in file-name order rather than at the end.
                                ezGrid.DataSource.Tables[0].DefaultView.Sort = "FILENAME ASC";
                                ezGrid.DevGridView.EndUpdate();
                            }
                            catch (Exception ex)
                            {
                                // Failures are logged and shown to the user but not rethrown, so
                                // the dialog stays open.
                                Log.Write(ex);
                                BIMHelper.ShowMessage("处理串图数据遇到问题：" + ex.Message);
                            }
                        }
                    };
                }
            }
        }
        /// <summary>
        /// 更新文件属性
        /// </summary>
        private void UpdateFileAttributes(int fileID, TreeNode fileNode)
        {
            string errorMsg = null;
            string specName = null;
            string errorInfo = null;
            // The tree node text is used only as a fallback, and is replaced by FILENAME when a
            // data row exists.
            string name = fileNode.Text;
            string filePath = BIMDesignPanel.Instance.GetFilePath(fileNode);
            using (DataSet ds = DataUtility.GetFileData(fileID))
            {
                BIMSession session = BIMSession.Create();
                if (ds.Tables[0].Rows.Count > 0)
                {
                    DataRow row = ds.Tables[0].Rows[0];
                    name = row["FILENAME"].ToString();
                    specName = row["SPEC_NAME"].ToString();
                    errorInfo = row["_ERRORCOUNT"].ToString();
                }
                else
                {
                    // With no data row, the specialty label shows a mapping-failure text and the
                    // error box is set to null.
                    specName = "所属专业映射失败";
                }
                // The label names do not match their roles. lbLoadDate sits beside the file-name
                // caption, and txtName sits beside the specialty caption.
                lbLoadDate.Text = name;
                txtName.Text = specName;
                txtError.Text = errorInfo;
                lbCadVersion.Text = session.GetCADVersion(filePath);
                FileInfo fi = new FileInfo(filePath);
                // A size is shown only if the file exists on disk; otherwise a not-found text
                // appears.
                lbFileSzie.Text = fi.Exists ? FileService.GetDisplaySize(fi.Length) : "文件物理不存在！";
                lbFilePath.Text = filePath;
                // The path label has a fixed size, so the tooltip keeps the full path readable
                // when it is cut off.
                this.toolTip.SetToolTip(lbFilePath, filePath);
            }
            // A REVISION value of exactly "2" enables the drawing-type rows that are appended
            // after the stored attributes.
            bool isShowDrawType = (BIMConfig.GetBIMValue("REVISION") == "2");
            //显示文件当前属性值
            using (DataSet ds = DataUtility.GetFileAttributes(fileID, ref errorMsg))
            {
                if (ds == null)
                {
                    BIMHelper.ShowMessage("该文件没有属性表，未处理的原因是：" + errorMsg);
                    // Returning here also skips the drawing-type and plot-status rows.
                    return;
                }
                string key = null;
                string value = null;
                listViewResult.Items.Clear();
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    key = row["ATTR_NAME"].ToString();
                    value = row["ATTR_VALUE"].ToString();
                    listViewResult.Items.Add(new ListViewItem(new string[] { key, value }));
                }
            }
            //添加新属性
            if (isShowDrawType)
            {
                DataRow row = DataUtility.GetFileRow(fileID);
                // Rows are added only when the file row has a __DrawType column; the second row's
                // caption comes from the draw type itself.
                if (row.Table.Columns.Contains("__DrawType"))
                {
                    string drawType = row["__DrawType"].ToString();
                    listViewResult.Items.Add(new ListViewItem(new string[] { "图纸类型", BIMHelper.GetDrawTypeText(drawType) }));
                    listViewResult.Items.Add(new ListViewItem(new string[] { BIMHelper.GetDrawRemarkTitle(drawType), row["__DrawRemark"].ToString() }));
                }
            }
            //显示检测区信息
            if (BIMDesignPanel.Instance.IsCheckAreaFile(filePath))
            {
                List<string> success = new List<string>();
                List<string> error = new List<string>();
                List<string> noLayout = new List<string>();
                // The three lists are filled by reference. Each non-empty list then becomes a
                // single row that joins its layout names.
                UpdatePlotStatus.GetPlotStatusInfo(fileID, ref success, ref error, ref noLayout);
                //成功出图的布局
                if (success != null && success.Count > 0)
                {
                    this.listViewResult.Items.Add(new ListViewItem(new string[] { "出图成功的布局", DataUtility.Join(success) }));
                }
                if (error != null && error.Count > 0)
                {
                    this.listViewResult.Items.Add(new ListViewItem(new string[] { "出图失败的布局", DataUtility.Join(error) }));
                }
                if (noLayout != null && noLayout.Count > 0)
                {
                    this.listViewResult.Items.Add(new ListViewItem(new string[] { "未检查布局", DataUtility.Join(noLayout) }));
                }
            }
        }
        /// <summary>
        /// 打开文件路径
        /// </summary>
        private void btnOpen_Click(object sender, EventArgs e)
        {
            // The folder is taken from the displayed label text and passed to
            // BIMHelper.CreateDirectory before Process.Start opens it through the shell.
            string path = Path.GetDirectoryName(lbFilePath.Text);
            BIMHelper.CreateDirectory(path);
            System.Diagnostics.Process.Start(path);
        }
        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void btnClose_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }
    }
}
