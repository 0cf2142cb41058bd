/*
 * Lets the user refresh the drawing numbers held in drawing frames against the numbers returned by
 * the server. Built from an AutoCADKit, the form opens on a file tree; the next-page button reads
 * frame and property rows from each checked .dwg into dsDraws and dsProps. InitForm then fetches
 * the server numbers and lists the frames that need a change. Built from a DataSet, the form goes
 * straight to that grid. The confirm button writes the numbers of the checked rows into each file
 * through cad, and saves the file when IsSaveCad is set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using SYNEVAN.FenraDex;
using SYNEVAN.FenraDex.CADExt;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 更新图号
    /// </summary>
    public partial class FrmUpdateDrawingNos : BaseForm
    {
        /// <summary>
        /// 是否保存图纸到文件
        /// </summary>
        bool IsSaveCad = false;
        /// <summary>
        /// Property rows read from the drawings, looked up by ID; ConfirmGetBtn_Click writes the
        /// new numbers into these rows.
        /// </summary>
        DataSet dsProps;
        /// <summary>
        /// Frame rows carrying Folder_ID, Layout, PROPERTY_ID and DrawingNo; InitForm adds the
        /// check and server columns to the first table and binds it to the grid.
        /// </summary>
        DataSet dsDraws;
        AutoCADKit cad;
        TreeNode rootFile;

        /// <summary>
        /// Keeps frames whose server number differs from the current one, or whose current number
        /// is empty or null; e.g. DrawingNo 'A-01' with TZMLDrawingNo 'A-02' is listed, while two
        /// equal 'A-01' values are hidden.
        /// </summary>
        const string FILTER = "TZMLDrawingNo<>DrawingNo or DrawingNo='' or DrawingNo is null";
        /// <summary>
        /// 先选择图纸，再取图号
        /// </summary>
        public FrmUpdateDrawingNos(AutoCADKit kit)
        {
            InitializeComponent();
            cad = kit;
            rootFile = kit.CurrentNode;
            IsSaveCad = true;
            BIMHelper.InitDataGridView(dgvList);
            TreeNode newSelectedNode;
            BIMHelper.CreateBySelectedNode(treeView1, rootFile, false, true, false, ".dwg", out newSelectedNode);
            // Opens on the tree page; the grid is filled only after the next-page button reads the
            // checked files.
            ShowFileTree(false);
        }

        public FrmUpdateDrawingNos(DataSet dsDrawing)
        {
            InitializeComponent();
            IsSaveCad = false;
            dsProps = null;
            dsDraws = null;
            cad = null;
            rootFile = null;

            IsSaveCad = true;
            // The caller's DataSet is used directly, so InitForm adds columns to it and edits its
            // rows.
            this.dsDraws = dsDrawing;

            colSAVEDRAWINGLIB.Visible = false;
            BIMHelper.InitDataGridView(dgvList);

            // Skips the file tree; InitForm shows the grid at once and, with cad null, hides the
            // page button.
            InitForm();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        void InitForm()
        {
            ShowFileTree(true);

            if (cad == null)
            {
                showNextPageBtn.Visible = false;
            }


            // The check column is bound to NewDrawingNo; the column is added only when it is
            // missing.
            if (!dsDraws.Tables[0].Columns.Contains("NewDrawingNo"))
            {
                dsDraws.Tables[0].Columns.Add("NewDrawingNo", typeof(string));
            }

            List<string> dwgFiles = new List<string>();

            foreach (DataRow dr in dsDraws.Tables[0].Rows)
            {
                // Every row starts checked, so confirming without changes updates every listed
                // frame.
                dr["NewDrawingNo"] = true;
                dwgFiles.Add(dr["Folder_ID"].ToString());

                CadUtility.ResetDrawingNo(dr);
            }

            if (dwgFiles.Count == 0)
            {
                BIMHelper.ShowMessage("没有图框可更新！");
                return;
            }

            //重新获取服务器图纸信息
            dsDraws.Tables[0].Columns.Add("TONGZHIMINLU_ID", typeof(int));
            dsDraws.Tables[0].Columns.Add("TZMLDrawingNo", typeof(string));
            DataSet ds2 = DataUtility.GetDwgDirDrawingList(dwgFiles);
            foreach (DataRow dr in dsDraws.Tables[0].Rows)
            {
                // Matches a server row by file and by ID equal to the frame's PROPERTY_ID; only
                // the first match is used, and an unmatched frame keeps TZMLDrawingNo null.
                DataRow[] dr2 = ds2.Tables[0].Select("Folder_ID=" + dr["Folder_ID"].ToString() + " and ID=" + dr["PROPERTY_ID"]?.ToString());
                if (dr2.Length > 0)
                {
                    dr["TZMLDrawingNo"] = dr2[0]["TZMLDrawingNo"];
                    dr["TONGZHIMINLU_ID"] = Convert.ToInt32(dr2[0]["TONGZHIMINLU_ID"]);
                }
            }


            // Sorts by file ascending, then by layout descending within each file.
            dsDraws.Tables[0].DefaultView.Sort = "Folder_ID,Layout DESC";
            dsDraws.Tables[0].DefaultView.RowFilter = FILTER;
            dgvList.DataSource = dsDraws.Tables[0].DefaultView;

            if (dsDraws.Tables[0].DefaultView.Count > 0)
            {
                this.Text = "更新图号";
            }
            else
            {
                this.Text = "已是最新图号";
            }
        }

        void ShowFileTree(bool flag)
        {
            // A flag of true shows the grid page and false shows the tree; the click handler picks
            // its action from treeView1.Visible, not from the button label.
            showNextPageBtn.Text = flag ? "下一页" : "上一页";
            treeView1.Visible = !flag;
            lbHint.Visible = flag;
            confirmGetBtn.Visible = flag;
            confirmOldBtn.Visible = flag;
            dgvList.Visible = flag;
            if (!flag)
            {
                this.Text = "选择图纸";
            }

        }

        /// <summary>
        /// 确定获取图纸
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowNextPageBtn_Click(object sender, EventArgs e)
        {
            try
            {
                if (treeView1.Visible)
                {
                    List<TreeNode> files = new List<TreeNode>();
                    BIMHelper.GetCheckedFiles(treeView1, null, ref files);
                    if (files.Count == 0)
                    {
                        BIMHelper.ShowMessage("没有选择设计专业，请选择！");
                        treeView1.Focus();
                        return;
                    }

                    // Reset so that the first file's DataSets become the base and the rows of
                    // later files are merged into them.
                    dsDraws = null;
                    BIMFile bimFile = new BIMFile(this.Text);
                    string prjNameDirectory = BIMHelper.ShowProjectTab ? BIMDesignPanel.Instance.PrjNameDirectory : null;

                    foreach (TreeNode node in files)
                    {
                        DataSet dsdrawProps = null;
                        DataSet dsprops = null;
                        string dwgFile = BIMDesignPanel.Instance.GetFilePath(node);
                        // A local copy that is not the latest version is downloaded before its
                        // properties are read.
                        if (!BIMHelper.CheckIsLatestVersion2(node, false))
                        {
                            bimFile.DownloadDwgFile(dwgFile);
                        }
                        CadUtility.GetDwgProperty(false, dwgFile, prjNameDirectory, false, null, null, null, false, out dsdrawProps, out dsprops);

                        if (dsDraws == null)
                        {
                            dsDraws = dsdrawProps;
                            dsProps = dsprops;
                        }
                        else
                        {
                            dsProps.Tables[0].Merge(dsprops.Tables[0]);
                            dsDraws.Tables[0].Merge(dsdrawProps.Tables[0]);
                        }
                    }


                    // If no DataSet was read, the tree page stays shown.
                    if (dsDraws != null)
                    {
                        InitForm();
                    }
                    return;
                }
                else
                {
                    ShowFileTree(false);
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("无法获取设计文件图号信息，" + ex.Message);
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConfirmOldBtn_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// 更新图签图号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConfirmGetBtn_Click(object sender, EventArgs e)
        {
            try
            {
                // Commits a pending check box edit so GetCheckedRows sees the current state.
                dgvList.EndEdit();
                List<DataRow> selectedRows = BIMHelper.GetCheckedRows(dgvList);
                if (selectedRows.Count == 0)
                {
                    BIMHelper.ShowMessage("请选择需要更新图号的图框。");
                    return;
                }

                //按文件分组
                Dictionary<string, List<DataRow>> dicGroupedSrcRows = new Dictionary<string, List<DataRow>>();
                // Groups the rows by Folder_ID so that each file is updated once.
                foreach (DataRow dr in selectedRows)
                {
                    string file = dr["Folder_ID"].ToString();
                    if (!dicGroupedSrcRows.ContainsKey(file))
                    {
                        dicGroupedSrcRows[file] = new List<DataRow>();
                    }

                    dicGroupedSrcRows[file].Add(dr);
                }

                string hintMsg = "正在更新图框属性：";
                // A progress window appears only for more than one file; using accepts null, so
                // the single-file case needs no branch.
                using (Progress progress = dicGroupedSrcRows.Count > 1 ? new Progress(dicGroupedSrcRows.Count, hintMsg) : null)
                {
                    foreach (string file in dicGroupedSrcRows.Keys)
                    {
                        if (progress != null)
                        {
                            progress.Next();
                        }

                        // Clone copies structure without rows, giving per-file sets that hold only
                        // the selected frames and their properties.
                        DataSet dsNewProps = dsProps.Clone();
                        DataSet dsNewDraws = dicGroupedSrcRows[file][0].Table.DataSet.Clone();
                        foreach (DataRow dr in dicGroupedSrcRows[file])
                        {
                            dsNewDraws.Tables[0].ImportRow(dr);

                            DataRow[] drs = dsProps.Tables[0].Select("ID=" + dr["PROPERTY_ID"].ToString());
                            if (drs.Length == 0)
                            {
                                continue;
                            }
                            // Writes the server number into the shared dsProps row before copying
                            // it, so dsProps also holds the new value.
                            drs[0]["DrawingNo"] = dr["TZMLDrawingNo"];

                            dsNewProps.Tables[0].ImportRow(drs[0]);
                        }

                        // A file whose frames found no property rows is neither updated nor saved.
                        if (dsNewProps.Tables[0].Rows.Count > 0)
                        {
                            bool refreshed = false;
                            //更新图框属性
                            cad.UpdateDwgProperty(file, dsNewDraws, dsNewProps, true, ref refreshed, hintMsg);
                            if (IsSaveCad)
                            {
                                CadUtility.Save(file);
                            }
                        }
                    }
                }

                BIMHelper.ShowMessage("已完成图号更新操作。");
                // OK is set only after every file is processed; an exception stops the loop, and
                // the files already handled stay updated.
                this.DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("无法更新图框属性，" + ex.Message);
            }
        }
    }
}
