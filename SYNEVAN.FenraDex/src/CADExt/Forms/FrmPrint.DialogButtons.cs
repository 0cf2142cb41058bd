using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.CADExt.Forms
{
    /// <summary>
    /// 图框图块打图工具
    /// </summary>
    public partial class FrmPrint : BaseForm
    {
        #region 选择需要打印的文件
        /// <summary>
        /// Collects the checked tree nodes, keeps only the ones at the latest version or updated to
        /// it, and splits them into DWG paths and other files. Any drawing with a custom coordinate
        /// system aborts the run unless BIMConfig.AllowUCS is set. Plotting then happens with the
        /// form hidden.
        /// </summary>
        private void btnShowPrintSetting_Click(object sender, EventArgs e)
        {
            BIMHelper.GetCheckedFiles(treeView, null, ref m_Nodes);
            if (m_Nodes.Count == 0)
            {
                BIMHelper.ShowMessage("您还没有选择要打印的文件！");
                treeView.Focus();
                return;
            }

            List<string> dwgfilepaths = new List<string>();
            m_listDWG = new List<TreeNode>();
            List<TreeNode> listOld = new List<TreeNode>();
            if (BIMHelper.IsLocalDiskMode)
            {
                using (Progress progress = new Progress(m_Nodes.Count, "正在获取文件..."))
                {
                    foreach (TreeNode node in m_Nodes)
                    {
                        progress.Next();
                        string fp = bimPanel.GetFilePath(node);
                        // Runs for each selected file in local disk mode, before the version check
                        // and before the path is queued.
                        CadUtility.CheckAndCloseEPFile(fp);
                        var tag = node.Tag as BIMDesignPanel.DesignNodeTag;
                        // Only Ctrldoc catalog nodes get the version check. Every other catalog
                        // type counts as latest.
                        bool islatest = tag.GetCatalogType() == BIMDesignPanel.CatalogPanelType.Ctrldoc ? BIMHelper.CheckIsLatestVersion(node, false) : true;
                        if (islatest)
                        {
                            if (BIMHelper.IsDWGFile(node.Text))
                            {
                                nameNodes[fp] = node;
                                dwgfilepaths.Add(fp);
                            }
                            else
                                m_listDWG.Add(node);
                        }
                        else
                            listOld.Add(node);
                    }
                }
            }
            else
            {
                foreach (TreeNode node in m_Nodes)
                {
                    string fp = bimPanel.GetFilePath(node);
                    if (BIMHelper.IsDWGFile(node.Text))
                    {
                        nameNodes[fp] = node;
                        dwgfilepaths.Add(fp);
                    }
                    else
                        m_listDWG.Add(node);
                }
            }

            // Outdated files go through the batch update dialog. If it returns no nodes, the whole
            // print is abandoned, including files that were already current.
            if (listOld.Count > 0)
            {
                var file = new BIMFile(this.Text);
                var nodes = BIMHelper.ShowAndBatchUpdateFiles(file, listOld);
                if (nodes.Count > 0)
                {
                    foreach (var node in nodes)
                    {
                        string fp = bimPanel.GetFilePath(node);
                        if (BIMHelper.IsDWGFile(node.Text))
                        {
                            nameNodes[fp] = node;
                            dwgfilepaths.Add(fp);
                        }
                        else
                            m_listDWG.Add(node);
                    }
                }
                else
                    return;
            }

            // Only DWG paths are checked here. The first drawing with a custom coordinate system
            // stops the run before the form is hidden.
            if (!BIMConfig.AllowUCS)
            {
                //判断选择的图纸是否包含坐标系
                foreach (string path in dwgfilepaths)
                {
                    if (DwgHelper.CheckIsUCS(path))
                    {
                        BIMHelper.ShowMessage(string.Format("{0} 有自定义坐标系", Path.GetFileName(path)));
                        return;
                    }
                }
            }

            this.DwgFilePaths = new string[dwgfilepaths.Count];
            dwgfilepaths.CopyTo(this.DwgFilePaths, 0);
            try
            {
                // Everything from here on runs inside try/finally, so any return still reshows the
                // form, sets m_Printed to true and turns external reference checking back on.
                Hide();
                m_Printed = false;
                bool useContinuityBlock = false;
                List<long> continuityBlock = null;
                BIMHelper.EnableCheckExtRefFiles(false);
                // With no drawings, only device and conduit files remain, so the settings panel is
                // shown without plotting.
                if (this.DwgFilePaths.Length == 0) //只有设备文件和线管文件
                {
                    ShowPrintSetting(false);
                    return;
                }

                // Only a single drawing is opened to ask about continuity blocks. With several
                // drawings, BatchPrint receives a null block list.
                if (this.DwgFilePaths.Length == 1)
                {
                    string path = this.DwgFilePaths[0];
                    bool open = CadUtility.OpenDocument(path);
                    if (open)
                    {
                        // A stored answer to the print prompt skips the FrmPrintMsg dialog. Its
                        // flag alone decides whether continuity blocks are used.
                        if (CadUtility.s_PrintMsg_Ignore)
                        {
                            useContinuityBlock = (CadUtility.s_PrintMsg_Flag == (int)FrmPrintMsg.PrintMsgType.Continuity);
                        }
                        else
                        {
                            using (var frm = new FrmPrintMsg())
                            {
                                if (frm.ShowDialog() == DialogResult.OK)
                                {
                                    useContinuityBlock = frm.PrintFlag == (int)FrmPrintMsg.PrintMsgType.Continuity;
                                }
                                else
                                {
                                    Show();
                                    return;
                                }
                            }
                        }

                        if (useContinuityBlock)
                        {
                            continuityBlock = null;
                            CadUtility.SelectBlockRefsContinuity(path, ref continuityBlock);
                            // A null list means no continuity blocks were picked, so plotting is
                            // skipped. The finally block still runs.
                            if (continuityBlock == null)
                            {
                                return;
                            }
                        }
                    }
                    else
                        return;
                }



                AddData(continuityBlock, null, null);
                ShowPrintSetting(true);
            }
            finally
            {
                Show();
                Activate();
                m_Printed = true;
                BIMHelper.EnableCheckExtRefFiles(true);
            }
        }

        private void btnReturnToSelection_Click(object sender, EventArgs e)
        {
            m_Printed = false;
            ShowSelectFiles();
        }

        private void btnShowPrintSetting1_Click(object sender, EventArgs e)
        {
            if (DwgFilePaths.Length != 0)
            {
                ShowPrintSetting(false);
                m_Printed = true;
            }
            else
            {
                btnReturnToSelection_Click(sender, e);
            }
        }

        /// <summary>
        /// 按流程的规则检查转图权限
        /// </summary>
        /// <returns>返回true说明可继续</returns>
        private bool Check_PrintRight()
        {
            // The rule is only enforced when more than one workflow owner is recorded. With one or
            // none, printing is always allowed.
            if (m_dicFileOwners.Count > 1)
            {
                string rule = BIMConfig.GetBIMValue("WF_PrintRule");
                if (rule == "all") //按流程实例决定打印权限时，所有流程实例都完成，才能打印
                {
                    // The search starts at int.MaxValue and uses <=, so any entry replaces it. On
                    // ties, the last entry with the lowest count wins.
                    var kv = new KeyValuePair<string, int>("", int.MaxValue);
                    foreach (var item in m_dicFileOwners)
                    {
                        if (item.Value <= kv.Value) //找出完成的最少的流程
                        {
                            kv = item;
                        }
                    }
                    // Rows are sorted by STEP_ID so the message names the earliest step of that
                    // instance. This assumes at least one audit row matches.
                    var rows = m_dsAudit.Tables[0].Select(string.Format("WFINSTANCEID='{0}'", kv.Key), "STEP_ID");
                    BIMHelper.ShowMessage(string.Format("流程实例【{0}】中的审核步骤【{1}】未完成！", rows[0]["WFTITLE"], rows[0]["STEPTITLE"]));
                    return false;
                }
            }
            return true;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                btnOK.Enabled = false;
                if (!Check_PrintRight()) return;
                // Only btnOK counts as a blueprint print. The create-workflow button reuses this
                // handler with onlyyf set to false.
                bool onlyyf = sender == btnOK;
                if ((panControlSettingSOP.Visible || BIMConfig.isSOPValueRequired) && onlyyf) //只有转蓝图时才执行此验证
                {
                    if (!string.IsNullOrEmpty(BatchDwgPrint_SOPDataID))
                    {
                        if (!BIMHelper.CheckSopValues(panControlSettingSOP, BatchDwgPrint_SopChecked == "Y" ? true : false, true))
                        {
                            return;
                        }
                    }
                }
                DataRow wfinstanceRow = null;
                bool bInCreateWfInstance = (sender == btnCreateWFInstance);
                // With no workflow instances, the create-workflow request quietly falls back to a
                // plain print.
                if (m_dsWfInstance == null || m_dsWfInstance.Tables[0].Rows.Count == 0)
                    bInCreateWfInstance = false;
                else if (bInCreateWfInstance)
                {
                    int count = (gvFiles.DataSource as DataView).Count;
                    if (count == 0)
                    {
                        BIMHelper.ShowMessage("您还没有要打印的图纸等文件！");
                        return;
                    }
                    wfinstanceRow = m_dsWfInstance.Tables[0].Rows[0];
                    // With more than one instance, the user must pick one. Cancelling aborts
                    // before any PrintParams are set.
                    if (m_dsWfInstance.Tables[0].Rows.Count > 1)
                    {
                        using (var frm = new FrmSelectWfInstance(m_dsWfInstance))
                        {
                            frm.Text = "创建审核流程";
                            if (frm.ShowDialog() == DialogResult.OK)
                            {
                                wfinstanceRow = frm.GetSelectedRow();
                            }
                            else
                                return;
                        }
                    }
                }
                if (onlyyf) DataUtility.CheckAndGetSubProjectID(m_dsFileOwners);
                PrintParams["OnlyYF"] = onlyyf;
                PrintParams["CreateWFInstance"] = bInCreateWfInstance;
                PrintParams["WFINSTANCERow"] = wfinstanceRow;
                PrintParams["SOPNames"] = BIMHelper.GetSOPNames(panControlSettingSOP);
                PrintParams["SOPValues"] = BIMHelper.GetSOPValues(panControlSettingSOP);
                //加入图号分类码
                PrintParams["SheetClassCode"] = BIMHelper.GetSheetClassCode(panControlSettingSOP);
                PrintParams["Text"] = Text;
                if (AfterPrint != null)
                {
                    // The subscriber reads PrintParams during this call, so every entry must be
                    // filled in beforehand.
                    AfterPrint(this, EventArgs.Empty); //执行赋值给事件处理程序的方法
                }
                DialogResult = DialogResult.OK;
                Close();
            }
            finally
            {
                // Re-enables the button on every exit path, including the early returns.
                btnOK.Enabled = true;
            }
        }
        #endregion

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
#if false // 与 FrmPrint.PlotSettings.cs 的 ShowSelectFiles() 重复，保留那里的公开版本
        /// <summary>
        /// 显示选择文件界面
        /// </summary>
        private void ShowSelectFiles()
        {
            panPrintSetting.Hide();
            gbPreview.Location = panPrintSetting.Location;
            // The preview grows into the space of the hidden settings panel. The 6 is the gap
            // between the two panels, so calling this twice grows the preview twice.
            gbPreview.Height = panPrintSetting.Height + gbPreview.Height + 6;
            rbSelectFile.Checked = true;
        }
#endif

        private void ProcessSOPData(DataSet ds)
        {
            // Adds an int sort key taken from the last dot-separated part of DATA_ID. For example,
            // "1.2.15" gives 15, so 15 sorts after 9 rather than before "1.2.2".
            string sortField = "LEVEL123";
            // A null data set leaves nothing to sort.
            if (ds == null) return;
            if (ds != null && !ds.Tables[0].Columns.Contains(sortField))
            {
                ds.Tables[0].Columns.Add(sortField, typeof(int));
            }

            foreach (DataRow row in ds.Tables[0].Rows)
            {
                string data_id = row["DATA_ID"].ToString();
                if (!string.IsNullOrEmpty(data_id))
                {
                    int val = 0;
                    string[] strs = data_id.Split('.');
                    // A non-numeric last segment leaves the key DBNull, and those rows sort first
                    // in ascending order.
                    if (int.TryParse(strs[strs.Length - 1], out val))
                    {
                        row[sortField] = val;
                    }                        
                }
            }
            ds.Tables[0].DefaultView.Sort = sortField + " ASC";
        }

        private void cbo_SelectedChanged(object sender, EventArgs e)
        {
            // Index 0 and any other index show the latest revisions. Index 1 shows all catalog
            // types except '2' and '3'. Index 2 shows older revisions of catalog type '4'.
            m_Filter = "LATEST_R=1";
            if (cbxFilter.SelectedIndex == 1)
            {
                m_Filter = "CATALOG_TYPE NOT IN('2','3')";
            }
            else if (cbxFilter.SelectedIndex == 2)
            {
                m_Filter = "CATALOG_TYPE='4' and LATEST_R <> 1";
            }

            if (m_dsVersions != null)
            {
                // Filtering the DefaultView leaves the underlying rows untouched, so changing the
                // selection simply replaces the filter.
                m_dsVersions.Tables[0].DefaultView.RowFilter = m_Filter;
            }

        }
        /// <summary>
        /// 点击单元格中的 打开文件 按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void gvFiles_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex != colOpenPath.Index) return;
            // Clicks on the header row report RowIndex -1, which has no bound item.
            if (e.RowIndex < 0)//标题头
            {
                return;
            }
            var drv = gvFiles.Rows[e.RowIndex].DataBoundItem as DataRowView;
            string filepath = drv["OUT_PDFPATH"].ToString();
            if (!string.IsNullOrEmpty(filepath))
            {
                try
                {
                    Process.Start(filepath);
                }
                catch (Exception)
                {
                    // If no program is registered for the extension, this falls back to opening
                    // the containing folder in Explorer.
                    string filetype = Path.GetExtension(filepath);
                    BIMHelper.ShowMessage("未找到用于打开 " + filetype + " 文件的应用程序。");
                    Process.Start(Path.GetDirectoryName(filepath));
                }
            }
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void btn_Close_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
