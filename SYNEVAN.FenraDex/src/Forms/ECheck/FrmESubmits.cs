/*
 * Shows a modal dialog in which the user picks submitted check records for a work file, arranged
 * in a three-level tree. The static GetECheckSubmits builds the form and calls LoadData, which
 * fetches rows through CheckService into dsData. It shows the dialog only when at least one row
 * passes the handover filter. OnLoad then runs InitForm, which groups rows first by a folder label
 * and then by a user label, and turns each row into a checkable node tagged with its DataRow. On
 * OK, GetCheckRows gathers the DataRows behind the checked nodes; the static method returns them
 * and appends their CheckHandoverId values to the caller's list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms.ECheck
{
    public partial class FrmESubmits : SYNEVAN.FenraDex.Forms.BaseForm
    {
        /// <summary>
        /// Holds the result of the last LoadData call and is null until then; in that case InitForm
        /// leaves the tree empty. Only Tables[0] is read.
        /// </summary>
        private DataSet dsData;
        /// <summary>
        /// Image keys for the three node levels; InitForm uses the same values as string literals.
        /// </summary>
        private const string rootNode = "Folder";
        private const string userNode = "User";
        private const string checkNode = "Check";
        private const string commentNodeText = "实时批注";

        private int _WorkFileId;
        private int _WorkItemId;
        /// <summary>
        /// Handover id used to narrow the rows. LoadData decides cbShowHistory's visibility only
        /// when this is positive, and GetDataRows filters on DSFCheckHandoverId only when it is
        /// greater than 1.
        /// </summary>
        private int _DesignCheck;

        /// <summary>
        /// _IsDesign turns on the cbAccepted filter and red highlighting of rows with
        /// AnnotationStatus "2". _IsComment is tested only when _IsDesign is false; it drives the
        /// cbUnaccepted filter and magenta highlighting of rows with HonoraryStatus "1".
        /// </summary>
        private bool _IsDesign;
        private bool _IsComment;

        private IContainer components;
        private Panel panel1;
        private Button cancelBtn;
        private Button okBtn;
        private GroupBox gbSubDatas;
        private TreeView treeView1;
        private ImageList imageList1;
        private CheckBox cbAccepted;
        private CheckBox cbUnaccepted;
        private CheckBox cbShowHistory;

        /// <summary>
        /// 窗体加载后
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            // The base load runs first; the tree is then built from whatever LoadData has already
            // put into dsData, so LoadData must be called before the form is shown.
            base.OnLoad(e);

            InitForm();
        }

        /// <summary>
        /// 返回字符串格式，如果日期等于今天，则返回“今天 10:28”，如果年等于今年则返回“MM月dd日 HH:mm”否则返回“yyyy年MM月dd日 HH:mm”
        /// </summary>
        /// <param name="tbModel"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private string GetSubmitTime(DataRow tbModel, string key)
        {
            // An empty or DBNull cell gives null. Callers concatenate that null as an empty
            // string.
            var value = tbModel[key].ToString();
            if (string.IsNullOrEmpty(value))
                return null;

            var time = Convert.ToDateTime(value);

            // "Today" is decided by comparing the date text, so any time on the current calendar
            // date, earlier or later in the day, gets the short form.
            var isToday = DateTime.Now.ToString("yyyy-MM-dd") == time.ToString("yyyy-MM-dd");
            if (isToday)
                return "今天 " + time.ToString("HH:mm");
            else
            {
                // Other dates in the current year drop the year; dates in any other year, past or
                // future, keep it.
                if (time.Year == DateTime.Now.Year)
                    return time.ToString("MM月dd日 HH:mm");
                else
                    return time.ToString("yyyy年MM月dd日 HH:mm");
            }
        }

        /// <summary>
        /// 返回加载数据记录数
        /// </summary>
        /// <returns></returns>
        public int LoadData()
        {
            // Each filter is passed as 0 only when its mode is on and its box is ticked, and as -1
            // otherwise. cbAccepted matters only in design mode, and cbUnaccepted only in comment
            // mode.
            var accepted = _IsDesign && cbAccepted.Checked ? 0 : -1;
            var unaccepted = _IsComment && cbUnaccepted.Checked ? 0 : -1;
            dsData = CheckService.GetECheckSubmits(_WorkFileId, -1, accepted, unaccepted);
            if (_DesignCheck > 0)
            {
                // With no row for the current handover, the history checkbox is hidden. Otherwise
                // it is shown and moved to (126, 15) in the bottom panel.
                var rows = dsData.Tables[0].Select("DSFCheckHandoverId = " + _DesignCheck);

                if (rows.Length == 0)
                {
                    cbShowHistory.Visible = false;
                }
                else
                {
                    cbShowHistory.Visible = true;
                    cbShowHistory.Location = new Point(126, 15);
                }
            }
            // The count is taken after the handover filter in GetDataRows, so it can be smaller
            // than the table. GetECheckSubmits uses it to decide whether to show the dialog at
            // all.
            return GetDataRows().Length;
        }

        /// <summary>
        /// 显示数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbShowHistory_CheckedChanged(object sender, EventArgs e)
        {
            // Rebuilds the tree from the rows already loaded, so only the history filter in
            // GetDataRows changes the result; the accepted and unaccepted filters need a new
            // LoadData.
            InitForm();
        }

        /// <summary>
        /// 初始化窗体
        /// </summary>
        private void InitForm()
        {
            try
            {
                gbSubDatas.Text = "提交内容";

                // The tree is cleared and AfterCheck detached before nodes are built. This way,
                // the Checked values set below for highlighted rows do not cascade into every
                // child already under that folder or user node.
                treeView1.Nodes.Clear();
                treeView1.CheckBoxes = true;
                treeView1.AfterCheck -= treeView1_AfterCheck;

                if (dsData == null)
                    return;

                // Folders, and users within a folder, appear in the order of their first row in
                // GetDataRows, because both lists add a label only the first time it is seen.
                var folders = GetFolderNames();
                foreach (var f in folders)
                {
                    var folderNode = new TreeNode(f);
                    folderNode.ImageKey = "Folder";
                    folderNode.SelectedImageKey = "Folder";
                    treeView1.Nodes.Add(folderNode);

                    var remarks = GetUserNames(f);
                    foreach (var m in remarks)
                    {
                        var userNode = new TreeNode(m);
                        userNode.ImageKey = "User";
                        userNode.SelectedImageKey = "User";
                        folderNode.Nodes.Add(userNode);

                        var checkDatas = GetDataRows(f, m);
                        foreach (var n in checkDatas)
                        {
                            var requestInfo = n["RequestInfo"].ToString();      //提交信息
                            var annotationStatus = n["AnnotationStatus"].ToString();            //审核状态
                            var honoraryStatus = n["HonoraryStatus"].ToString();            //最终校审状态
                            var checkContent = n["CheckContent"].ToString().Trim();

                            // Both times are compared as formatted text, so a receipt in the same
                            // minute as the submission adds nothing. A missing ReceiptTime gives
                            // null, which differs from the submit text: "今天 10:28" becomes "今天
                            // 10:28(签收：)".
                            var createTime = GetSubmitTime(n, "PutForwardTime");
                            var acceptTime = GetSubmitTime(n, "ReceiptTime");
                            if (createTime != acceptTime)
                            {
                                createTime = createTime + "(签收：" + acceptTime + ")";
                            }

                            var showText = createTime;

                            if (!string.IsNullOrEmpty(checkContent))
                            {
                                showText = showText + " " + checkContent;
                            }

                            // A user with exactly one row gets no child node. The row's text and
                            // DataRow go onto the user node itself, so that node is the one
                            // GetCheckRows returns for it.
                            if (checkDatas.Count == 1)
                            {
                                userNode.Text = userNode.Text + " " + showText;
                                userNode.Tag = n;

                                // The folder and user are checked too, but because AfterCheck is
                                // detached this does not check their other children.
                                if (_IsDesign)
                                {
                                    if (annotationStatus == "2")
                                    {
                                        folderNode.Checked = true;
                                        userNode.Checked = true;

                                        folderNode.ForeColor = Color.Red;
                                        userNode.ForeColor = Color.Red;
                                    }
                                }
                                else if (_IsComment)
                                {
                                    if (honoraryStatus == "1")
                                    {
                                        folderNode.Checked = true;
                                        userNode.Checked = true;

                                        folderNode.ForeColor = Color.Magenta;
                                        userNode.ForeColor = Color.Magenta;
                                    }
                                }

                                // This runs after the mode colouring, so gray wins on the row's
                                // own node while the folder keeps its magenta in comment mode.
                                if (honoraryStatus == "1")
                                {
                                    userNode.ForeColor = Color.Gray;
                                }
                            }
                            else
                            {
                                // With several rows, each becomes a checkable child carrying its
                                // DataRow. The user node has no Tag and is skipped by
                                // GetCheckRows.
                                var checkNode = new TreeNode(showText);
                                checkNode.Tag = n;
                                checkNode.ImageKey = "Check";
                                checkNode.SelectedImageKey = "Check";
                                userNode.Nodes.Add(checkNode);

                                if (_IsDesign)
                                {
                                    if (annotationStatus == "2")
                                    {
                                        folderNode.Checked = true;
                                        userNode.Checked = true;
                                        checkNode.Checked = true;

                                        folderNode.ForeColor = Color.Red;
                                        userNode.ForeColor = Color.Red;
                                        checkNode.ForeColor = Color.Red;
                                    }
                                }
                                else if (_IsComment)
                                {
                                    if (honoraryStatus == "1")
                                    {
                                        folderNode.Checked = true;
                                        userNode.Checked = true;
                                        checkNode.Checked = true;

                                        folderNode.ForeColor = Color.Magenta;
                                        userNode.ForeColor = Color.Magenta;
                                        checkNode.ForeColor = Color.Magenta;
                                    }
                                }

                                if (honoraryStatus == "1")
                                {
                                    checkNode.ForeColor = Color.Gray;
                                }
                            }
                        }
                    }
                }

                // Reattaching only now means later user clicks cascade downward, while the initial
                // check state stays exactly as set above.
                treeView1.ExpandAll();
                treeView1.AfterCheck += treeView1_AfterCheck;
            }
            catch(Exception ex)
            {
                // Any failure, such as an unparseable time or Colaxis value, is logged, and the
                // tree is left as far as it was built.
                Log.Write(ex);
            }
        }

        /// <summary>
        /// Unlike cbShowHistory_CheckedChanged, this reloads from CheckService first. The accepted
        /// and unaccepted filters and the history-box visibility are therefore re-evaluated before
        /// the tree is rebuilt.
        /// </summary>
        private void chkShowHistory_CheckedChanged(object sender, EventArgs e)
        {
            LoadData();
            InitForm();
        }

        /// <summary>
        /// Returns the rows whose computed folder and user labels equal the given pair. Both labels
        /// are recomputed for every row, so matching rests on exact string equality with the labels
        /// used to build the tree.
        /// </summary>
        private List<DataRow> GetDataRows(string folder, string remark)
        {
            var checkDatas = new List<DataRow>();

            var dataRows = GetDataRows();

            foreach (DataRow r in dataRows)
            {
                string cFolder = GetFolderNames(r);
                string cRemark = GetUserNames(r);

                if (cFolder.Equals(folder) && cRemark.Equals(remark))
                {
                    checkDatas.Add(r);
                }
            }
            return checkDatas;
        }

        /// <summary>
        /// The user label is Remark, with FullName in parentheses when FullName is non-empty; for
        /// example, Remark "A" and FullName "B" give "A(B)". Rows with equal labels are merged
        /// under one user node.
        /// </summary>
        private string GetUserNames(DataRow r)
        {
            var fullName = r["FullName"].ToString();
            var remark = r["Remark"].ToString();
            if (fullName.Length > 0)
                remark = remark + "(" + fullName + ")";
            return remark;
        }

        /// <summary>
        /// Returns the distinct user labels among the rows in the given folder, in first-occurrence
        /// order.
        /// </summary>
        private List<string> GetUserNames(string folder)
        {
            var remarks = new List<string>();

            DataRow[] dataRows = GetDataRows();

            foreach (DataRow r in dataRows)
            {
                var cFolder = GetFolderNames(r);
                if (cFolder.Equals(folder))
                {
                    var cRemark = GetUserNames(r);
                    if (!remarks.Contains(cRemark))
                        remarks.Add(cRemark);
                }
            }
            return remarks;
        }

        /// <summary>
        /// An empty Colspec gives "未填写专业" with no time, so all such rows share one folder.
        /// Otherwise the label gets the formatted PutForwardTime plus a suffix chosen by Colaxis:
        /// above 20 gives "提交批注", and 20 or less gives "提交自校". Because the time is minute-precision
        /// text, submissions of one Colspec in different minutes form separate folders.
        /// </summary>
        private string GetFolderNames(DataRow r)
        {
            string folder = r["Colspec"].ToString();
            if (string.IsNullOrEmpty(folder))
                folder = "未填写专业";
            else
            {
                // Convert.ToInt32 throws on DBNull or non-numeric text, which ends the tree build
                // through InitForm's catch.
                var n = Convert.ToInt32(r["Colaxis"]);
                if(n > 20)
                    folder = folder + "-" + GetSubmitTime(r, "PutForwardTime") + "提交批注";
                else
                    folder = folder + "-" + GetSubmitTime(r, "PutForwardTime") + "提交自校";
            }

            return folder;
        }

        /// <summary>
        /// 取得数据行
        /// </summary>
        /// <returns></returns>
        private DataRow[] GetDataRows()
        {
            DataRow[] rows;
            // An empty table gives an empty array, so callers never get null here.
            if (dsData.Tables[0].Rows.Count > 0)
            {
                // The handover filter applies only while _DesignCheck exceeds 1 and history is
                // unticked; otherwise every row is copied in table order.
                if (_DesignCheck > 1 && !cbShowHistory.Checked)
                {
                    rows = dsData.Tables[0].Select("DSFCheckHandoverId = " + _DesignCheck);
                }
                else
                {
                    rows = new DataRow[dsData.Tables[0].Rows.Count];
                    dsData.Tables[0].Rows.CopyTo(rows, 0);
                }
            }
            else
                rows = new DataRow[0];

            return rows;
        }

        /// <summary>
        /// Returns the distinct folder labels across the current rows, in first-occurrence order;
        /// this sets the top-level order of the tree.
        /// </summary>
        private List<string> GetFolderNames()
        {

            var folders = new List<string>();

            DataRow[] dataRows = GetDataRows();

            foreach (DataRow r in dataRows)
            {
                var cFolder = GetFolderNames(r);
                if (!folders.Contains(cFolder))
                    folders.Add(cFolder);
            }

            return folders;
        }

        /// <summary>
        /// 获取选择的提交数据
        /// </summary>
        /// <returns></returns>
        public List<DataRow> GetCheckRows()
        {
            var checkRows = new List<DataRow>();
            var checkNodes = new List<TreeNode>();
            // Only nodes tagged with a DataRow count, so folder nodes and multi-row user nodes are
            // ignored. Each row is tagged on exactly one node.
            BIMHelper.GetCheckedNodes(treeView1, null, ref checkNodes);
            foreach (var n in checkNodes)
            {
                if(n.Tag is DataRow)
                    checkRows.Add(n.Tag as DataRow);
            }
            return checkRows;
        }

        /// <summary>
        /// 确定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void okBtn_Click(object sender, EventArgs e)
        {
            try
            {
                var rows = GetCheckRows();
                // With nothing chosen, the dialog stays open after the message, so OK never
                // returns an empty selection.
                if (rows.Count == 0)
                {
                    BIMHelper.ShowMessage("没有选择数据");
                    return;
                }

                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch(Exception ex)
            {
                Log.Write(ex);
                BIMHelper.ShowMessage("产生错误：" + ex.Message);
            }
        }

        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cancelBtn_Click(object sender, EventArgs e)
        {
            // Cancel leaves the static caller with an empty list.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// 选择子节点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void treeView1_AfterCheck(object sender, TreeViewEventArgs e)
        {
            // Setting a child's Checked raises AfterCheck for that child, so the state spreads
            // down the whole subtree; parent nodes are never updated.
            foreach (TreeNode node in e.Node.Nodes)
            {
                node.Checked = e.Node.Checked;
            }
        }

        /// <summary>
        /// 请选择提交的数据
        /// </summary>
        /// <param name="workFileId"></param>
        /// <param name="workitemid"></param>
        /// <param name="isDesign"></param>
        /// <param name="selSubmitIds"></param>
        /// <param name="totalRowCount"></param> 
        /// <returns></returns>
        public static  List<DataRow> GetECheckSubmits(int workFileId, int workitemid,
            bool isDesign, List<string> selSubmitIds, out int totalRowCount)
        {
            // totalRowCount is set before the dialog, so the caller can tell no rows (0) apart
            // from rows with nothing chosen (a positive count and an empty list).
            totalRowCount = 0;
            List<DataRow> rows = null;

            using (var fmSubs = new FrmESubmits(workFileId, workitemid, isDesign))
            {
                // LoadData must run before ShowDialog, because the build triggered by OnLoad reads
                // dsData.
                totalRowCount = fmSubs.LoadData();
                if (totalRowCount > 0)
                {
                    if (fmSubs.ShowDialog() == DialogResult.OK)
                    {
                        rows = fmSubs.GetCheckRows();
                        // The CheckHandoverId of each chosen row is appended to the caller's list,
                        // and existing entries are kept.
                        if (selSubmitIds != null)
                        {
                            foreach (var r in rows)
                            {
                                selSubmitIds.Add(r["CheckHandoverId"].ToString());
                            }
                        }
                    }
                }
            }
            // Cancel, no data, or a dialog closed without OK all end as an empty list, never null.
            if (rows == null)
                rows = new List<DataRow>();
            return rows;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Designer components such as imageList1 are disposed only on the explicit Dispose
            // path, not when called from a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Stores the ids and the mode only. No data is fetched here, so LoadData has to be called
        /// afterwards.
        /// </summary>
        public FrmESubmits(int workFileId, int workItemId, bool isDesign)
        {
            InitializeComponent();
            _WorkFileId = workFileId;
            _WorkItemId = workItemId;
            _IsDesign = isDesign;
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmESubmits));
            this.panel1 = new System.Windows.Forms.Panel();
            this.cbShowHistory = new System.Windows.Forms.CheckBox();
            this.cbUnaccepted = new System.Windows.Forms.CheckBox();
            this.cbAccepted = new System.Windows.Forms.CheckBox();
            this.cancelBtn = new System.Windows.Forms.Button();
            this.okBtn = new System.Windows.Forms.Button();
            this.gbSubDatas = new System.Windows.Forms.GroupBox();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.panel1.SuspendLayout();
            this.gbSubDatas.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.cbShowHistory);
            this.panel1.Controls.Add(this.cbUnaccepted);
            this.panel1.Controls.Add(this.cbAccepted);
            this.panel1.Controls.Add(this.cancelBtn);
            this.panel1.Controls.Add(this.okBtn);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(4, 634);
            this.panel1.Margin = new System.Windows.Forms.Padding(4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(883, 68);
            this.panel1.TabIndex = 7;
            // 
            // cbShowHistory
            // 
            this.cbShowHistory.AutoSize = true;
            this.cbShowHistory.Location = new System.Drawing.Point(350, 22);
            this.cbShowHistory.Margin = new System.Windows.Forms.Padding(4);
            this.cbShowHistory.Name = "cbShowHistory";
            this.cbShowHistory.Size = new System.Drawing.Size(178, 22);
            this.cbShowHistory.TabIndex = 4;
            this.cbShowHistory.Text = "载入全部历史数据";
            this.cbShowHistory.UseVisualStyleBackColor = true;
            this.cbShowHistory.Visible = false;
            // 
            // cbUnaccepted
            // 
            this.cbUnaccepted.AutoSize = true;
            this.cbUnaccepted.Location = new System.Drawing.Point(189, 22);
            this.cbUnaccepted.Margin = new System.Windows.Forms.Padding(4);
            this.cbUnaccepted.Name = "cbUnaccepted";
            this.cbUnaccepted.Size = new System.Drawing.Size(142, 22);
            this.cbUnaccepted.TabIndex = 3;
            this.cbUnaccepted.Text = "只加载未确定的";
            this.cbUnaccepted.UseVisualStyleBackColor = true;
            // 
            // cbAccepted
            // 
            this.cbAccepted.AutoSize = true;
            this.cbAccepted.Location = new System.Drawing.Point(28, 22);
            this.cbAccepted.Margin = new System.Windows.Forms.Padding(4);
            this.cbAccepted.Name = "cbAccepted";
            this.cbAccepted.Size = new System.Drawing.Size(142, 22);
            this.cbAccepted.TabIndex = 2;
            this.cbAccepted.Text = "只加载设计已接受的";
            this.cbAccepted.UseVisualStyleBackColor = true;
            // 
            // cancelBtn
            // 
            this.cancelBtn.Location = new System.Drawing.Point(744, 13);
            this.cancelBtn.Margin = new System.Windows.Forms.Padding(4);
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.Size = new System.Drawing.Size(112, 39);
            this.cancelBtn.TabIndex = 1;
            this.cancelBtn.Text = "取消(&C)";
            this.cancelBtn.UseVisualStyleBackColor = true;
            this.cancelBtn.Click += new System.EventHandler(this.cancelBtn_Click);
            // 
            // okBtn
            // 
            this.okBtn.Location = new System.Drawing.Point(597, 13);
            this.okBtn.Margin = new System.Windows.Forms.Padding(4);
            this.okBtn.Name = "okBtn";
            this.okBtn.Size = new System.Drawing.Size(112, 39);
            this.okBtn.TabIndex = 0;
            this.okBtn.Text = "确认(&O)";
            this.okBtn.UseVisualStyleBackColor = true;
            this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
            // 
            // gbSubDatas
            // 
            this.gbSubDatas.Controls.Add(this.treeView1);
            this.gbSubDatas.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbSubDatas.Location = new System.Drawing.Point(4, 4);
            this.gbSubDatas.Margin = new System.Windows.Forms.Padding(4);
            this.gbSubDatas.Name = "gbSubDatas";
            this.gbSubDatas.Padding = new System.Windows.Forms.Padding(9, 4, 9, 4);
            this.gbSubDatas.Size = new System.Drawing.Size(883, 630);
            this.gbSubDatas.TabIndex = 8;
            this.gbSubDatas.TabStop = false;
            this.gbSubDatas.Text = "提交内容";
            // 
            // treeView1
            // 
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.ImageIndex = 0;
            this.treeView1.ImageList = this.imageList1;
            this.treeView1.Location = new System.Drawing.Point(9, 25);
            this.treeView1.Margin = new System.Windows.Forms.Padding(4);
            this.treeView1.Name = "treeView1";
            this.treeView1.SelectedImageIndex = 0;
            this.treeView1.Size = new System.Drawing.Size(865, 601);
            this.treeView1.TabIndex = 0;
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // FrmESubmits
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(891, 706);
            this.Controls.Add(this.gbSubDatas);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmESubmits";
            this.Padding = new System.Windows.Forms.Padding(4);
            this.Text = "请选择提交明细";
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.gbSubDatas.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
