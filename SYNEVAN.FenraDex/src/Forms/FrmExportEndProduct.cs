/*
 * Shows a dialog that exports CAD files and their attachments, chosen in a checkbox tree, into a
 * folder the user picks. The constructor builds the tree from the selected node, then
 * PopulateNodes reads the root node's attachment table and shows only the export checkboxes for
 * which it has data. On OK, btnOk_Click checks that some export type is ticked and, depending on
 * chkShopDraw, runs OnExportEndProduct or OnExport. Each export walks the checked nodes, downloads
 * the base drawing when the local copy is not the latest, downloads or copies attachment files,
 * logs the exported file IDs, and either reports the collected failures or opens the output
 * folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

using System.Data;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 导出成品图纸
    /// </summary>
    public class FrmExportEndProduct : BaseForm
    {
        #region Fields

        /// <summary>
        /// Starts null and is refilled by BIMHelper.GetCheckedFiles on each export. The export code
        /// reads Count right after that call, so it relies on that call to assign the list.
        /// </summary>
        private List<TreeNode> checkedNodes;
        private TreeNode currentNode;
        /// <summary>
        /// Assigned through the out parameter of BIMHelper.CreateBySelectedNode in the constructor.
        /// PopulateNodes reads it, and OnExport uses it as the base for each node's relative output
        /// folder.
        /// </summary>
        private TreeNode rootNode;
        /// <summary>
        /// Overwritten by every GetCadFileAffixid call, so after an export it holds the table of
        /// the last node processed rather than the root's.
        /// </summary>
        private DataSet affixDataSet;

        private IContainer components;

        private Panel panel1;

        private Button btnCancel;
        private Button btnOk;
        private CheckBox chkProjectFile;
        private CheckBox chkBaseFile;
        private CheckBox chkShopDraw;
        private CheckBox chkCfgCol;
        private TreeView treeView;
        private CheckBox chkConfig;

        #endregion Fields


        #region Methods


        // Protected Methods (1) 

        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // The base class is disposed on every call, whether or not disposing is true.
            base.Dispose(disposing);
        }

        // Private Methods 

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Cancel closes without exporting and returns Cancel to whoever showed the dialog.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // chkShopDraw is left out of this check. It only chooses which export routine runs, so
            // it cannot be the sole selection.
            if (false == chkBaseFile.Checked &&
                false == chkProjectFile.Checked &&
                false == chkCfgCol.Checked &&
                false == chkConfig.Checked)
            {
                BIMHelper.ShowMessage("请选择导出的类型！");

                return;
            }

            // Both routines share the same checkbox flags. They differ in the folder layout they
            // write and in the log type they record.
            if (chkShopDraw.Checked)
            {
                OnExportEndProduct();
            }
            else
            {
                OnExport();
            }

            // This runs after either export returns, including when it returned early because
            // nothing was checked or the folder dialog was cancelled.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void OnExportEndProduct()
        {
            // Collects the ticked nodes of the tree. An empty result stops here with a message and
            // moves focus back to the tree.
            BIMHelper.GetCheckedFiles(treeView, null, ref checkedNodes);
            if (0 == checkedNodes.Count)
            {
                BIMHelper.ShowMessage("请选择要导出的CAD文件！");
                treeView.Focus();

                return;
            }

            // 选择要导出的目录
            string outPath = null;
            // A cancelled or closed dialog leaves outPath null, so the check below ends the export
            // before any file is touched.
            using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
            {
                folderBrowserDialog.Description = "请选择导出的目录";
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    outPath = folderBrowserDialog.SelectedPath;
                }
            }

            if (string.IsNullOrEmpty(outPath))
            {
                return;
            }

            bool hadProjectFile = false;

            // 错误
            string error = null;
            // 文件操作选项
            BIMFile s = new BIMFile(FileService.ActionCopy);
            // sb gathers one line per failed download and decides at the end between showing
            // errors and opening the folder. logInfo gathers the file IDs for the log.
            StringBuilder sb = new StringBuilder();
            StringBuilder logInfo = new StringBuilder();
            foreach (TreeNode node in checkedNodes)
            {
                var tag = node.Tag as BIMDesignPanel.DesignNodeTag;
                int id = tag.GetFileID();

                // Builds a comma-separated ID list. For checked IDs 12 then 7 the log text becomes
                // "12,7".
                if (logInfo.Length > 0)
                    logInfo.Append(",");
                logInfo.Append(id.ToString());

                string estPath = BIMDesignPanel.Instance.GetFilePath(node);

                //对应的config和cfgcol名称
                string configPath = null;
                string cfgcolPath = null;
                string projectFile = null;
                string ColumnWindDesignPath = null; //柱风荷载效应
                // Fetches this node's attachment table and fills the out paths. These paths only
                // feed the skip test below, because the attachment loop reloads them from each
                // row.
                affixDataSet = DataUtility.GetCadFileAffixid(id,out configPath, out projectFile, out cfgcolPath,out ColumnWindDesignPath, ref error);
                // A node is skipped only when it has none of the three related paths and the base
                // drawing was not requested.
                if (string.IsNullOrEmpty(projectFile) &&
                    string.IsNullOrEmpty(cfgcolPath) &&
                    string.IsNullOrEmpty(ColumnWindDesignPath) &&
                    false == chkBaseFile.Checked)
                {
                    continue;
                }

                //创建目录
                string tempOutPath = outPath;
                // Each node gets its own subfolder named after its tree text, created if missing.
                // An empty node text writes straight into the chosen folder.
                string strChildPath = node.Text;
                if (false == string.IsNullOrEmpty(strChildPath))
                {
                    tempOutPath = Path.Combine(tempOutPath, strChildPath);
                    if (false == Directory.Exists(tempOutPath))
                    {
                        Directory.CreateDirectory(tempOutPath);
                    }
                }

                bool flag = false;

                // DWG图
                {
                    // The remote version found by CheckIsLatestVersion is passed to the download,
                    // so a fresh copy is fetched only when the local file is out of date. A
                    // failure is recorded but the node's attachments are still processed.
                    if (chkBaseFile.Visible && chkBaseFile.Checked)
                    {
                        estPath = BIMDesignPanel.Instance.GetFilePath(node);
                        string fullPath = estPath + BIMProjectHelper.DataFileSuffix;

                        int remotefileversion = -1;
                        if (false == BIMHelper.CheckIsLatestVersion(id, fullPath, ref remotefileversion, false))
                        {
                            string label = DataUtility.DataSourceGuid;
                            using (Progress progress = new Progress(s.DownloadStep, string.Format("正在下载CAD文件{0}", node.Name)))
                            {
                                //下载钢结构设计图    
                                flag = s.DownloadCADProjectFile(progress, id, remotefileversion, estPath, 2, ref error);
                            }

                            if (false == flag)
                            {
                                sb.AppendLine(string.Format("{0}下载CAD文件失败: {1}", node.Text, error));
                            }
                        }
                    }
                }

                // DWG图附件
                for (int i = 1; i < affixDataSet.Tables[0].Rows.Count; ++i)
                {
                    // Rows start at index 1, so row 0 is never treated as an attachment. With 3
                    // rows, only rows 1 and 2 are exported. Rows with an empty file path are
                    // skipped.
                    string filePath = affixDataSet.Tables[0].Rows[i][BIMProjectHelper.AffixFilePath].ToString();

                    // 为空，跳过
                    if (string.IsNullOrEmpty(filePath))
                    {
                        continue;
                    }

                    // These per-row values replace the out parameters from GetCadFileAffixid, so
                    // each attachment uses its own config and project paths.
                    configPath = affixDataSet.Tables[0].Rows[i][BIMHelper.FileAdditional.ConfigFilePath].ToString();
                    projectFile = affixDataSet.Tables[0].Rows[i][BIMHelper.FileAdditional.ProjectFilePath].ToString();

                    // 目录
                    string relativePath = affixDataSet.Tables[0].Rows[i][BIMHelper.FileTable.FilePath].ToString();
                    // Only the folder part of the stored relative path is kept. For a\b\c.dwg,
                    // childPath is a\b, and files for that row land in the node folder under a\b.
                    string childPath = Path.GetDirectoryName(relativePath);

                    if (chkBaseFile.Visible && chkBaseFile.Checked)
                    {
                        // The base drawing is copied once per attachment row, named with the node
                        // text, into that row's subfolder.
                        string calculationFilePath = Path.Combine(Path.Combine(tempOutPath, childPath), node.Text);
                        FileService.CopyFile(estPath, calculationFilePath);
                    }

                    //config配置文件
                    if (chkConfig.Visible && chkConfig.Checked)
                    {
                        // This box exports the row's project-file path, not its config path.
                        if (false == string.IsNullOrEmpty(projectFile))
                        {
                            using (Progress progress = new Progress(s.DownloadStep, "正在下载输入条件(工程设计)"))
                            {
                                // The file keeps its own name under the attachment's directory,
                                // like the other attachment types.
                                string name = FileService.GetFileName(projectFile);
                                string fileName = Path.Combine(Path.Combine(tempOutPath, childPath), name);
                                // Any failure is added to sb with the node name, and the loop
                                // moves on to the next file type.
                                flag = s.DownloadCadFile(progress, projectFile, fileName, ref error);
                                if (flag)
                                {
                                    hadProjectFile = true;
                                }
                                else
                                {
                                    sb.AppendLine(string.Format("{0}下载钢结构设计图附件（输入条件工程设计）失败: {1}", node.Text, error));
                                }
                            }
                        }
                    }

                    //下载钢结构设计图
                    if (chkProjectFile.Visible && chkProjectFile.Checked)
                    {
                        if (false == string.IsNullOrEmpty(filePath))
                        {
                            using (Progress progress = new Progress(s.DownloadStep, "正在下载钢结构设计图"))
                            {
                                //要从路径中获取文件名
                                string name = FileService.GetFileName(filePath);
                                string fileName = Path.Combine(Path.Combine(tempOutPath, childPath), name);
                                flag = s.DownloadCadFile(progress, filePath, fileName, ref error);
                                if (flag)
                                {
                                    hadProjectFile = true;
                                }
                                else
                                {
                                    sb.AppendLine(string.Format("{0}下载钢结构设计图附件（钢结构设计图）失败: {1}", node.Text, error));
                                }
                            }
                        }
                    }

                    //下载config和cfgcol文件
                    if (chkCfgCol.Visible && chkCfgCol.Checked)
                    {
                        // This box exports the row's config path.
                        if (false == string.IsNullOrEmpty(configPath))
                        {
                            using (Progress progress = new Progress(s.DownloadStep, "正在下载配置文件"))
                            {
                                string name = FileService.GetFileName(configPath);
                                // A name that lacks the DocumentType_CW marker gets the
                                // DBColumn_ColumnDesign marker inserted before its extension. With
                                // marker M, b.config is saved as bM.config. A name that already
                                // contains the CW marker keeps its name.
                                if (false == name.Contains(BIMHelper.ToString(BIMProjectDesignLibrary.DocumentType_CW, "")))
                                {
                                    name = Path.GetFileNameWithoutExtension(name) + BIMHelper.ToString(BIMProjectDesignLibrary.DBColumn_ColumnDesign, "") + Path.GetExtension(name);
                                }
                                string fileName = Path.Combine(Path.Combine(tempOutPath, childPath), name);
                                flag = s.DownloadCadFile(progress, configPath, fileName, ref error);
                                if (flag)
                                {
                                    hadProjectFile = true;
                                }
                                else
                                {
                                    sb.AppendLine(string.Format("{0}下载钢结构设计图附件（config配置文件）失败: {1}", node.Text, error));
                                }
                            }
                        }
                    }
                }
            }

            // The exported IDs are logged as ExportEndProduct. The error returned by this call is
            // not checked.
            DataUtility.AddCadLog(CADLogHelper.ExportEndProduct, logInfo.ToString(), ref error);

            // 打开
            if (sb.Length > 0)
            {
                // If any step failed, only the collected messages are shown and the folder is not
                // opened.
                BIMHelper.ShowMessage(sb.ToString());
            }
            else
            {
                // With no failures, Process.Start on a folder path opens it in the shell.
                Process.Start(outPath);
            }
        }
        private void OnExport()
        {
            BIMHelper.GetCheckedFiles(treeView, null, ref checkedNodes);
            if (checkedNodes.Count == 0)
            {
                BIMHelper.ShowMessage("请选择要导出的CAD文件！");
                treeView.Focus();

                return;
            }

            // 选择要导出的目录
            string outPath = null;
            using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
            {
                folderBrowserDialog.Description = "请选择导出的目录";
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    outPath = folderBrowserDialog.SelectedPath;
                }
            }

            if (string.IsNullOrEmpty(outPath))
            {
                return;
            }

            bool hadProjectFile = false;

            // 错误
            string error = null;

            // 文件操作选项
            BIMFile s = new BIMFile(FileService.ActionCopy);
            StringBuilder sb = new StringBuilder();
            StringBuilder logInfo = new StringBuilder();

            foreach (TreeNode node in checkedNodes)
            {
                var tag = node.Tag as BIMDesignPanel.DesignNodeTag;
                int id = tag.GetFileID();

                if (logInfo.Length > 0)
                    logInfo.Append(",");
                logInfo.Append(id.ToString());

                string estPath = BIMDesignPanel.Instance.GetFilePath(node);

                //对应的config和cfgcol名称
                string configPath = null;
                string cfgcolPath = null;
                string projectFile = null;
                string ColumnWindDesignPath = null; //柱风荷载效应

                affixDataSet = DataUtility.GetCadFileAffixid(id, out configPath, out projectFile, out cfgcolPath, out ColumnWindDesignPath, ref error);
                // Unlike the end-product export, a node that has only a project file is skipped
                // here when the base drawing is not requested.
                if (string.IsNullOrEmpty(cfgcolPath) &&
                    string.IsNullOrEmpty(ColumnWindDesignPath) &&
                    false == chkBaseFile.Checked)
                {
                    continue;
                }

                //创建目录
                string tempOutPath = outPath;
                // The subfolder copies the node's path relative to rootNode, so the output mirrors
                // the tree's hierarchy instead of a single level named by node text.
                string strChildPath = BIMHelper.GetRelativePath(rootNode, node);
                if (false == string.IsNullOrEmpty(strChildPath))
                {
                    tempOutPath = Path.Combine(tempOutPath, strChildPath);
                    if (false == Directory.Exists(tempOutPath))
                    {
                        Directory.CreateDirectory(tempOutPath);
                    }
                }

                bool flag = false;

                // 下载DWG图文件
                if (chkBaseFile.Visible && chkBaseFile.Checked)
                {
                    estPath = BIMDesignPanel.Instance.GetFilePath(node);

                    // Keeps the drawing's own file name: for C:\work\a.dwg the target is
                    // tempOutPath\a.dwg.
                    string outFile = Path.Combine(tempOutPath, Path.GetFileNameWithoutExtension(estPath) + Path.GetExtension(estPath));
                    string fullPath = estPath + BIMProjectHelper.DataFileSuffix;

                    int remotefileversion = -1;
                    if (false == BIMHelper.CheckIsLatestVersion(id, fullPath, ref remotefileversion, false))
                    {
                        string label = DataUtility.DataSourceGuid;
                        using (Progress progress = new Progress(s.DownloadStep, string.Format("正在下载CAD文件{0}", node.Name)))
                        {
                            //下载钢结构设计图    
                            flag = s.DownloadCADProjectFile(progress, id, remotefileversion, estPath, 2, ref error);
                        }

                        if (false == flag)
                        {
                            sb.AppendLine(string.Format("{0}下载CAD文件失败: {1}", node.Text, error));
                        }
                    }

                    // The copy overwrites any existing target. It runs whether the file was just
                    // downloaded or was already current, and only if the local file exists.
                    if (File.Exists(estPath))
                    {
                        FileService.CopyFile(estPath, outFile, true);

                        hadProjectFile = true;
                    }
                }

                // 下载DWG图文件附件
                List<string> dwgfilelist = new List<string>();
                // Row 0 is skipped as in the end-product export. dwgfilelist holds the file paths
                // seen for this node, so a path repeated in later rows is exported only once.
                for (int i = 1; i < affixDataSet.Tables[0].Rows.Count; ++i)
                {
                    string filePath = affixDataSet.Tables[0].Rows[i][BIMProjectHelper.AffixFilePath].ToString();

                    // 为空，跳过
                    if (string.IsNullOrEmpty(filePath))
                    {
                        continue;
                    }

                    // 已经下载过的文件，跳过
                    if (dwgfilelist.Contains(filePath))
                    {
                        continue;
                    }
                    else
                    {
                        dwgfilelist.Add(filePath);
                    }

                    configPath = affixDataSet.Tables[0].Rows[i][BIMHelper.FileAdditional.ConfigFilePath].ToString();

                    projectFile = affixDataSet.Tables[0].Rows[i][BIMHelper.FileAdditional.ProjectFilePath].ToString();

                    if (chkConfig.Visible && chkConfig.Checked)
                    {
                        if (false == string.IsNullOrEmpty(projectFile))
                        {
                            using (Progress progress = new Progress(s.DownloadStep, "正在下载输入条件(工程设计)"))
                            {
                                string name = FileService.GetFileName(projectFile);
                                // Attachments here go flat into the node's folder, without the
                                // per-row subfolder the end-product export builds.
                                string fileName = Path.Combine(tempOutPath, name);
                                flag = s.DownloadCadFile(progress, projectFile, fileName, ref error);
                                if (flag)
                                {
                                    hadProjectFile = true;
                                }
                                else
                                {
                                    sb.AppendLine(string.Format("{0}下载钢结构设计图附件（输入条件工程设计）失败: {1}", node.Text, error));
                                }
                            }
                        }
                    }

                    //下载钢结构设计图
                    if (chkProjectFile.Visible && chkProjectFile.Checked)
                    {
                        if (false == string.IsNullOrEmpty(filePath))
                        {
                            using (Progress progress = new Progress(s.DownloadStep, "正在下载钢结构设计图"))
                            {
                                //要从路径中获取文件名
                                string name = FileService.GetFileName(filePath);
                                //下载文件
                                string fileName = Path.Combine(tempOutPath, name);
                                flag = s.DownloadCadFile(progress, filePath, fileName, ref error);
                                if (flag)
                                {
                                    hadProjectFile = true;
                                }
                                else
                                {
                                    sb.AppendLine(string.Format("{0}下载钢结构设计图附件（钢结构设计图）失败: {1}", node.Text, error));
                                }
                            }
                        }
                    }

                    //下载config和cfgcol文件
                    if (chkCfgCol.Visible && chkCfgCol.Checked)
                    {
                        if (false == string.IsNullOrEmpty(configPath))
                        {
                            using (Progress progress = new Progress(s.DownloadStep, "正在下载配置文件"))
                            {
                                string name = FileService.GetFileName(configPath);
                                // Applies the same CW/column-design renaming as the end-product
                                // export, then writes into the node folder.
                                if (false == name.Contains(BIMHelper.ToString(BIMProjectDesignLibrary.DocumentType_CW, "")))
                                {
                                    name = Path.GetFileNameWithoutExtension(name) + BIMHelper.ToString(BIMProjectDesignLibrary.DBColumn_ColumnDesign, "") + Path.GetExtension(name);
                                }

                                string fileName = Path.Combine(tempOutPath, name);
                                flag = s.DownloadCadFile(progress, configPath, fileName, ref error);
                                if (flag)
                                {
                                    hadProjectFile = true;
                                }
                                else
                                {
                                    sb.AppendLine(string.Format("{0}下载钢结构设计图附件（config配置文件）失败: {1}", node.Text, error));
                                }
                            }
                        }
                    }
                }
            }

            // Logged as ExportProject, which separates this export from the end-product one in the
            // log.
            DataUtility.AddCadLog(CADLogHelper.ExportProject, logInfo.ToString(), ref error);

            // 打开
            if (sb.Length > 0)
            {
                BIMHelper.ShowMessage(sb.ToString());
            }
            else
            {
                Process.Start(outPath);
            }
        }

        private void PopulateNodes()
        {
            // With no root node, nothing is queried and only the base-file checkbox stays visible.
            if (rootNode != null)
            {
                var tag = rootNode.Tag as BIMDesignPanel.DesignNodeTag;
                int id = tag.GetFileID();
                // A non-positive ID is treated as having no server record, so the optional
                // checkboxes stay hidden.
                if (id <= 0)
                {
                    return;
                }

                string configPath;
                string projectFile;
                string cfgcolPath;
                string ColumnWindDesignPath;
                string error = null;
                affixDataSet = DataUtility.GetCadFileAffixid(id, out configPath, out projectFile, out cfgcolPath, out ColumnWindDesignPath, ref error);

                // Every condition below needs more than one row, because the exports read
                // attachments only from row 1 onward.
                int rows = affixDataSet.Tables[0].Rows.Count;

                // Each optional box is shown only when the root's matching path is non-empty.
                // chkShopDraw additionally needs the ShopDraw column in the table. Hidden boxes
                // never trigger downloads, because each export checks Visible as well as Checked.
                chkConfig.Visible = (rows > 1) && (false == string.IsNullOrEmpty(projectFile));
                //导出样式文件
                chkProjectFile.Visible = (rows > 1) && (false == string.IsNullOrEmpty(cfgcolPath));
                //导出图库及标题栏
                chkCfgCol.Visible = (rows > 1) && (false == string.IsNullOrEmpty(ColumnWindDesignPath));
                //发放成品图纸
                chkShopDraw.Visible = (rows > 1) && (false == string.IsNullOrEmpty(cfgcolPath) && affixDataSet.Tables[0].Columns.Contains(BIMProjectHelper.ShopDrawColumn));
            }
        }


        /// <summary>
        /// The order matters: InitializeComponent creates treeView before the tree is filled, and
        /// PopulateNodes needs rootNode, which CreateBySelectedNode sets.
        /// </summary>
        public FrmExportEndProduct(TreeNode selectedNode)
        {
            InitializeComponent();
            currentNode = selectedNode;
            BIMHelper.CreateBySelectedNode(treeView, selectedNode, false, true, false, null, out rootNode);
            PopulateNodes();
        }

        /// <summary>
        /// Only chkBaseFile starts visible and checked. The other four checkboxes start hidden and
        /// unchecked until PopulateNodes shows them.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmExportEndProduct));
            this.panel1 = new Panel();
            this.chkConfig = new CheckBox();
            this.chkShopDraw = new CheckBox();
            this.chkCfgCol = new CheckBox();
            this.chkProjectFile = new CheckBox();
            this.chkBaseFile = new CheckBox();
            this.btnCancel = new Button();
            this.btnOk = new Button();
            this.treeView = new TreeView();
            this.panel1.SuspendLayout();
            this.SuspendLayout();

            this.panel1.Controls.Add(this.chkConfig);
            this.panel1.Controls.Add(this.chkShopDraw);
            this.panel1.Controls.Add(this.chkCfgCol);
            this.panel1.Controls.Add(this.chkProjectFile);
            this.panel1.Controls.Add(this.chkBaseFile);
            this.panel1.Controls.Add(this.btnCancel);
            this.panel1.Controls.Add(this.btnOk);
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Location = new Point(4, 472);
            this.panel1.Margin = new Padding(4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(1033, 80);
            this.panel1.TabIndex = 1;

            this.chkConfig.AutoSize = true;
            this.chkConfig.Location = new Point(171, 26);
            this.chkConfig.Margin = new Padding(4);
            this.chkConfig.Name = "chkConfig";
            this.chkConfig.Size = new Size(142, 22);
            this.chkConfig.TabIndex = 1;
            this.chkConfig.Text = "配置文件(*.config)";
            this.chkConfig.UseVisualStyleBackColor = true;
            this.chkConfig.Visible = false;

            this.chkShopDraw.AutoSize = true;
            this.chkShopDraw.Location = new Point(621, 26);
            this.chkShopDraw.Margin = new Padding(4);
            this.chkShopDraw.Name = "chkShopDraw";
            this.chkShopDraw.Size = new Size(160, 22);
            this.chkShopDraw.TabIndex = 4;
            this.chkShopDraw.Text = "发放成品图纸(*.dwg)";
            this.chkShopDraw.UseVisualStyleBackColor = true;
            this.chkShopDraw.Visible = false;

            this.chkCfgCol.AutoSize = true;
            this.chkCfgCol.Location = new Point(471, 26);
            this.chkCfgCol.Margin = new Padding(4);
            this.chkCfgCol.Name = "chkCfgCol";
            this.chkCfgCol.Size = new Size(142, 22);
            this.chkCfgCol.TabIndex = 3;
            this.chkCfgCol.Text = "图库(*.cfgcol)";
            this.chkCfgCol.UseVisualStyleBackColor = true;
            this.chkCfgCol.Visible = false;

            this.chkProjectFile.AutoSize = true;
            this.chkProjectFile.Location = new Point(321, 26);
            this.chkProjectFile.Margin = new Padding(4);
            this.chkProjectFile.Name = "chkProjectFile";
            this.chkProjectFile.Size = new Size(142, 22);
            this.chkProjectFile.TabIndex = 2;
            this.chkProjectFile.Text = "样式文件(*.pdf)";
            this.chkProjectFile.UseVisualStyleBackColor = true;
            this.chkProjectFile.Visible = false;

            this.chkBaseFile.AutoSize = true;
            this.chkBaseFile.Checked = true;
            this.chkBaseFile.CheckState = CheckState.Checked;
            this.chkBaseFile.Location = new Point(21, 27);
            this.chkBaseFile.Margin = new Padding(4);
            this.chkBaseFile.Name = "chkBaseFile";
            this.chkBaseFile.Size = new Size(142, 22);
            this.chkBaseFile.TabIndex = 0;
            this.chkBaseFile.Text = "CAD文件(*.dwg)";
            this.chkBaseFile.UseVisualStyleBackColor = true;

            this.btnCancel.Location = new Point(916, 20);
            this.btnCancel.Margin = new Padding(4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(112, 39);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += this.btnCancel_Click;

            this.btnOk.Location = new Point(794, 21);
            this.btnOk.Margin = new Padding(4);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(112, 39);
            this.btnOk.TabIndex = 5;
            this.btnOk.Text = "确定";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += this.btnOk_Click;

            this.treeView.CheckBoxes = true;
            this.treeView.Dock = DockStyle.Fill;
            this.treeView.ImeMode = ImeMode.On;
            this.treeView.Location = new Point(4, 4);
            this.treeView.Margin = new Padding(4);
            this.treeView.Name = "treeView";
            this.treeView.Size = new Size(1033, 468);
            this.treeView.TabIndex = 3;

            this.AutoScaleDimensions = new SizeF(9f, 18f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1041, 556);
            this.Controls.Add(this.treeView);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Margin = new Padding(6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmExportEndDesign";
            this.Padding = new Padding(4);
            this.Text = "导出图纸";

            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion Methods
    }
}
