/*
 * A two-tab form for managing signature and seal files on the server. On the first tab, picking a
 * user node in ucUserDept1 fills listView1 with that user's stored files; the context menu saves a
 * file locally or clears a default, and the lower panel uploads a new signature or seal for that
 * user. The second tab edits a seal dictionary table held in m_Ds and bound to dataGridView1,
 * where rows get generated codes, images and certificates are uploaded through an in-cell button,
 * and the whole table is saved in one call. The chosen user is carried between handlers by
 * m_SelectNode and txtUserName.Tag. Every seal handler first checks that m_Ds is not null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 上传签名图片
    /// </summary>
    public class FrmUploadSign : BaseForm
    {
        /// <summary>
        /// 当前选择的单位或部门
        /// </summary>
        TreeNode m_SelectNode;

        /// <summary>
        /// 印章前缀
        /// </summary>
        const string s_uploadFlash = "Seal_";

        /// <summary>
        /// 数据集
        /// </summary>
        DataSet m_Ds;
        
        /// <summary>
        /// Container owning non-control components such as contextMenuStrip1; Dispose releases it.
        /// </summary>
        private IContainer components = null;
        private Button btnCancel;
        private Button btnOk;
        private Label label1;
        private TextBox txtUserName;
        private Label label2;
        private TextBox t_FilePath;
        private Button btnBrowse;
        private Panel panel1;
        private Panel panel2;
        private Panel panel4;
        private ListView listView1;
        private ColumnHeader col1;
        private ColumnHeader col2;
        private ColumnHeader col3;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem miUploadFile;
        private ToolStripMenuItem miUnselectSign;
        private UCUserDept ucUserDept1;
        private RadioButton rbNormal;
        private RadioButton rbSpec;
        private Label label3;
        private ComboBox cmbSpecList;
        private ColumnHeader colCreateTime;
        private ColumnHeader colCreateUser;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private Splitter splitter1;
        private TabPage tabPage2;
        private ToolStrip toolStrip1;
        private ToolStripButton btnCreate;
        private ToolStripButton btnDelete;
        private ToolStripButton btnSubmit;
        private DataGridView dataGridView1;
        private ColumnHeader colFileName;
        private Button btnSelectSealFile;
        private TextBox t_CertPasswd;
        private Label label5;
        private TextBox t_FilePath2;
        private Label label4;
        private DataGridViewTextBoxColumn SealCode;
        private DataGridViewTextBoxColumn SealFileName;
        private DataGridViewTextBoxColumn SealFile;
        private DataGridViewTextBoxColumn SealCertFile;
        private DataGridViewTextBoxColumn SealCertPasswd;
        private DataGridViewCheckBoxColumn IsDefault;
        private ColumnHeader colCertFileName;

        /// <summary>
        /// 构造函数
        /// </summary>
        public FrmUploadSign()
        {
            // These resets repeat the field defaults; InitializeComponent then creates every
            // control and a new components container.
            m_SelectNode = null;
            m_Ds = null;
            components = null;
            InitializeComponent();

            // Subscribed after InitializeComponent because ucUserDept1 only exists once that
            // method has run.
            ucUserDept1.AfterSelect += UcUserDept_AfterSelect;
        }

        /// <summary>
        /// 单位或部门节点选择事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UcUserDept_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Nodes without a Tag are ignored, so m_SelectNode, txtUserName and the list keep
            // showing the previously chosen user.
            if (e.Node.Tag == null)
                return;

            // Kept so that upload and default-clearing can refresh this same list afterwards, and
            // so downloads can use the node text in the suggested file name.
            m_SelectNode = e.Node;

            // The Tag is later read back as the user id by btnOk_Click and miUnselectSign_Click;
            // txtUserName is read-only, so this handler is the only place it gets set.
            txtUserName.Tag = e.Node.Tag;
            txtUserName.Text = e.Node.Text;

            string message = null;

            using (DataSet ds1 = DataUtility.GetUserSignData(e.Node.Tag.ToString(), ref message))
            {
                listView1.BeginUpdate();
                listView1.Items.Clear();
                int i = 1;
                foreach (DataRow dr in ds1.Tables[0].Rows)
                {
                    ListViewItem item = null;
                    // Type "1" is shown as a signature and any other value as a seal.
                    string type = dr["Type"].ToString() == "1" ? "签名" : "印章";
                    string isdefault = dr["IsDefault"].ToString() == "True" ? "是" : "否";
                    // Whether the certificate column exists is decided once by InitUIView; the
                    // item gets six or seven sub-items to match the current column set.
                    if (!listView1.Columns.Contains(colCertFileName))
                    {
                        item = new ListViewItem(new string[] { e.Node.Text, dr["FileName"].ToString(), type,
                            isdefault, dr["CreateTime"].ToString(), dr["CreateUser"].ToString() });
                    }
                    else
                    {
                        item = new ListViewItem(new string[] { e.Node.Text, dr["FileName"].ToString(), type,
                            isdefault, dr["CreateTime"].ToString(), dr["CreateUser"].ToString(), dr["CertFileName"].ToString() });
                    }
                    // Name holds the row ID, which miUnselectSign_Click parses as an integer.
                    item.Name = dr["ID"].ToString();
                    // The full DataRow travels with the item so the context menu handlers can read
                    // Type, FileName and DocId.
                    item.Tag = dr;
                    listView1.Items.Add(item);
                    // i is incremented before the parity test, so the first item is tested with 2
                    // and gets the Info background, the second with 3 and does not; odd-positioned
                    // rows are striped.
                    i++;
                    if (i > 1)
                    {
                        if (i % 2 == 0)
                        {
                            item.BackColor = SystemColors.Info;
                        }
                    }
                }
                listView1.EndUpdate();
            }
        }

        /// <summary>
        /// 窗口加载
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);

            // InitUIView runs first so the column set that UcUserDept_AfterSelect checks is fixed
            // before any user can be picked from the tree.
            InitUIView();

            InitSpecs();

            ucUserDept1.LoadData();

            // The seal tab is loaded last and independently; a null result only leaves that grid
            // unbound.
            InitSealsDicView();
        }
        /// <summary>
        /// 初始化界面显示
        /// </summary>
        private void InitUIView()
        {
            // Certificate controls and the certificate column start hidden or removed, and are
            // only brought back by the configuration flags below.
            this.t_FilePath2.Visible = false;
            this.label4.Visible = false;

            this.btnSelectSealFile.Visible = false;
            this.label5.Visible = false;
            this.t_CertPasswd.Visible = false;
            this.listView1.Columns.Remove(colCertFileName);

            this.SealCertFile.Visible = false;
            this.SealCertPasswd.Visible = false;

            Dictionary<string, object> dic = PluginService.GetSignCertConfig();

            if (dic != null)
            {
                // The flag must be present and its text must equal "true" exactly; any other value
                // keeps the certificate inputs hidden.
                if (dic.ContainsKey("ENABLE_SIGN_IMG") && dic["ENABLE_SIGN_IMG"].ToString() == "true")
                {
                    this.btnSelectSealFile.Visible = true;
                    this.label5.Visible = true;
                    this.label4.Visible = true;
                    this.t_CertPasswd.Visible = true;
                    this.t_FilePath2.Visible = true;
                    this.listView1.Columns.Add(colCertFileName);
                }

                // A separate flag controls only the certificate and password columns of the seal
                // grid.
                if (dic.ContainsKey("ENABLE_SEAL_IMG") && dic["ENABLE_SEAL_IMG"].ToString() == "true")
                {
                    this.SealCertFile.Visible = true;
                    this.SealCertPasswd.Visible = true;
                }
            }
        }
        /// <summary>
        /// 初始化特殊使用者列表
        /// </summary>
        private void InitSpecs()
        {
            DataSet ds = DataUtility.GetSpecNames();

            // The blank first entry lets a seal upload name no special user; when the query
            // returns no rows the combo stays empty.
            if (ds.Tables[0].Rows.Count > 0)
            {
                this.cmbSpecList.Items.Add(string.Empty);
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    string certName = dr["name"].ToString();
                    cmbSpecList.Items.Add(certName);
                }
            }
        }

        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void miUploadFile_Click(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count == 0)
            {
                BIMHelper.ShowMessage("请先选择一个签名/印章！");
                return;
            }

            // The BIMFile key selects the server-side handler; the same object supplies the
            // download step for the progress display.
            BIMFile file = new BIMFile("CADHALM.IDS.AccountHelper");
            DataRow dr = listView1.SelectedItems[0].Tag as DataRow;
            string itype = dr["Type"].ToString();
            // The FileName column is used both as the extension in the dialog filter and inside
            // the suggested file name.
            string fileExt = dr["FileName"].ToString();

            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                // Type "2" is labelled a seal here and any other value a signature, for the dialog
                // title and filter text.
                string fileType = itype == "2" ? "印章" : "签名";
                dialog.Title = "另存为" + fileType;
                dialog.Filter = fileType + "文件|*" + fileExt;
                dialog.FileName = m_SelectNode.Text + "_" + dr["FileName"].ToString() + fileExt;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    bool success = false;
                    string message = null;
                    string docId = dr["DocId"].ToString();
                    using (Progress progress = new Progress(file.DownloadStep, "下载签名图片"))
                    {
                        // Runs synchronously inside the using block, so the progress display
                        // closes before any result message appears.
                        success = file.DownloadCadFile(progress, docId, dialog.FileName, ref message);
                    }
                    if (success)
                    {
                        DialogResult result = BIMHelper.ShowQuestion("下载成功！\r\n是否打开文件所在目录？");
                        if (result == DialogResult.Yes)
                        {
                            // Starting a process on a directory path opens it in the shell's file
                            // browser.
                            System.Diagnostics.Process.Start(System.IO.Path.GetDirectoryName(dialog.FileName));
                        }
                    }
                    else
                    {
                        BIMHelper.ShowMessage("下载失败！错误信息：" + message);
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// 取消默认签名/印章
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void miUnselectSign_Click(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count == 0)
            {
                BIMHelper.ShowMessage("请先选择一个签名/印章！");
                return;
            }
            else
            {
                ListViewItem item = listView1.SelectedItems[0];
                DataRow dr = item.Tag as DataRow;
                string type = dr["Type"].ToString();
                // The prompt wording follows the same Type rule as the list: "1" is a signature,
                // anything else a seal.
                DialogResult result = BIMHelper.ShowQuestion("是否确定将该用户的默认" + (type == "1" ? "签名" : "印章") + "取消？");
                if (result == DialogResult.Yes)
                {
                    string docId = dr["DocId"].ToString();
                    string userId = txtUserName.Tag.ToString();
                    // The value passed as the type argument is the row ID stored in item.Name by
                    // UcUserDept_AfterSelect, not the Type column.
                    int iType = Convert.ToInt32(item.Name);
                    string message = null;
                    bool success = DataUtility.SetSignFileToDefault(userId, iType, type, docId, ref message);
                    if (success)
                    {
                        BIMHelper.ShowMessage("设置成功！");
                        // Re-runs the selection handler on the stored node to reload the list from
                        // the server and show the changed default state.
                        UcUserDept_AfterSelect(ucUserDept1, new TreeViewEventArgs(m_SelectNode));
                    }
                    else
                    {
                        BIMHelper.ShowMessage("设置失败！错误信息：" + message);
                    }
                }
            }
        }
        /// <summary>
        /// 选择文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = "请选择文件";
                // Filter entries are image and certificate types; the file is accepted only if
                // CheckSignDwgFile approves it for the chosen kind, 1 for signature and 2 for
                // seal.
                dialog.Filter = "img文件(*.eig)|*.eig|jpg文件(*.jpg)|*.jpg|pfx文件(*.pfx)|*.pfx";
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    bool success = CADExt.DwgHelper.CheckSignDwgFile(this.rbNormal.Checked ? 1 : 2, dialog.FileName);
                    if (success)
                    {
                        // On a failed check the path box keeps its previous content.
                        t_FilePath.Text = dialog.FileName;
                    }
                }
            }
        }
        /// <summary>
        /// 确定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, EventArgs e)
        {
            // The checked radio button's caption is used in messages and as the suffix of the
            // BIMFile key below.
            string radioStr = this.rbNormal.Checked ? this.rbNormal.Text : this.rbSpec.Text;
            // A non-empty user name means UcUserDept_AfterSelect has run, so txtUserName.Tag and
            // m_SelectNode are set for the steps that follow.
            if (txtUserName.Text.Trim() == string.Empty)
            {
                BIMHelper.ShowMessage("请选择用户！");
                txtUserName.Focus();
                return;
            }
            else if (t_FilePath.Text.Trim() == string.Empty)
            {
                BIMHelper.ShowMessage("请选择要上传的" + radioStr + "文件的服务器路径！");
                txtUserName.Focus();
                return;
            }
            else if (this.t_CertPasswd.Text.Trim() != string.Empty && this.t_FilePath2.Text.Trim() == string.Empty)
            {
                BIMHelper.ShowMessage("请输入印章的证书密码！");
                this.t_FilePath2.Focus();
                return;
            }
            else
            {
                // Disabled for the duration of the synchronous upload and re-enabled after either
                // outcome, including a caught exception.
                btnOk.Enabled = false;
                string message = null;
                string docId = DataUtility.DataSourceGuid;
                string filepath = t_FilePath.Text.Trim();
                string filepath2 = this.t_FilePath2.Text.Trim();
                string passwd = this.t_CertPasswd.Text.Trim();
                string userId = txtUserName.Tag.ToString();
                // 2 marks a seal upload and 1 a signature; the special-user text is sent along in
                // both cases, and is blank when nothing was chosen.
                int iType = this.rbSpec.Checked ? 2 : 1;

                BIMFile file = new BIMFile("CADHALM.IDS.AccountHelper." + radioStr);

                // With background upload off, UploadCadSignFile finishes before the result is
                // checked.
                file.BackgroundUpload = false;

                bool success = true;

                try
                {
                    using (Progress progress = new Progress(file.UploadStep, "上传" + radioStr + "文件"))
                    {
                        success = file.UploadCadSignFile(progress, userId, filepath, iType, this.cmbSpecList.Text.Trim(), passwd, filepath2, ref message);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception is logged and turned into a failure whose message is shown to
                    // the user below.
                    Log.Write(ex);
                    message = ex.Message;
                    success = false;
                }

                if (success)
                {
                    // On success the message filled in by the upload is shown as the server
                    // address of the image.
                    BIMHelper.ShowMessage("操作成功！查看印章图片的服务器地址为：" + message);

                    UcUserDept_AfterSelect(ucUserDept1, new TreeViewEventArgs(m_SelectNode));
                }
                else
                {
                    BIMHelper.ShowMessage("操作失败！错误信息：" + message);
                }

                btnOk.Enabled = true;
            }
        }
        /// <summary>
        /// 取消
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }
        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbNormal_CheckedChanged(object sender, EventArgs e)
        {
            // Wired to rbSpec.CheckedChanged, which fires both when rbSpec is checked and when it
            // is cleared, so the combo is enabled only while the seal option is on.
            this.cmbSpecList.Enabled = this.rbSpec.Checked;
        }

        /// <summary>
        /// 初始化印章字典
        /// </summary>
        private void InitSealsDicView()
        {
            // The toolbar is hidden in the designer and only appears once this tab's data is being
            // set up.
            this.toolStrip1.Show();
            BIMHelper.InitDataGridView(dataGridView1);
            m_Ds = DataUtility.GetSealsDic();
            // When loading fails m_Ds stays null and the grid stays unbound, which makes the
            // create, delete, upload and save handlers return at once.
            if (m_Ds == null)
            {
                return;
            }
            // Binding to the table itself means rows added or removed in m_Ds show up in the grid
            // directly.
            this.dataGridView1.DataSource = m_Ds.Tables[0];
        }
        /// <summary>
        /// 新建印章字典
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCreate_Click(object sender, EventArgs e)
        {
            if (m_Ds == null)
            {
                return;
            }

            // Codes start with the "Seal_" prefix; base-version builds put the upper-cased
            // organisation id and an underscore in front, for example "ABC_Seal_".
            string code = s_uploadFlash;
            if (BIMConfig.IsFenraDexBaseVersion)
            {
                code = WebService.s_Orguid.ToUpper() + "_" + code;
            }

            DataRow row = m_Ds.Tables[0].NewRow();

            // For example, with existing codes "Seal_3" and "Seal_7" the new row gets "Seal_8";
            // the row is only local until saved.
            row["SealCode"] = code + GetMaxCode().ToString();
            m_Ds.Tables[0].Rows.Add(row);
        }
        /// <summary>
        /// 删除印章字典
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (m_Ds == null)
            {
                return;
            }
            if (dataGridView1.SelectedRows.Count == 0)
            {
                return;
            }
            // The server entry is deleted first by its code and then the row is removed from the
            // local table, so a later bulk save no longer includes it.
            if (BIMHelper.ShowQuestion("确定删除选择的项") == DialogResult.Yes)
            {
                DataRowView row = dataGridView1.SelectedRows[0].DataBoundItem as DataRowView;
                DataUtility.DeleteSealDic(row["SealCode"].ToString());
                m_Ds.Tables[0].Rows.Remove(row.Row);
            }
        }

        /// <summary>
        /// 获取最大的印章编码
        /// </summary>
        /// <returns></returns>
        private int GetMaxCode()
        {
            if (m_Ds == null)
            {
                // With no table the numbering starts at 1.
                return 1;
            }
            int maxCode = 0;
            foreach (DataRow row in m_Ds.Tables[0].Rows)
            {
                string code = row["SealCode"].ToString();

                // Codes equal to or shorter than the prefix cannot carry a number and are skipped.
                if (code.Length > s_uploadFlash.Length)
                {
                    if (code.Contains(s_uploadFlash))
                    {
                        // The number is read after the last "Seal_", so prefixed codes count too:
                        // "ABC_Seal_12" yields 12.
                        string num = code.Substring(code.LastIndexOf(s_uploadFlash) + s_uploadFlash.Length);
                        int value = 0;
                        // A suffix that is not a whole number parses as 0 and never raises the
                        // maximum.
                        int.TryParse(num, out value);
                        if (value > maxCode)
                        {
                            maxCode = value;
                        }
                    }
                }
            }
            // Returns one past the highest number found, so a table with no numbered codes also
            // gives 1.
            return maxCode + 1;
        }
        /// <summary>
        /// 上传印章
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSubmit_Click(object sender, EventArgs e)
        {
            if (m_Ds == null)
            {
                return;
            }
            if (dataGridView1.SelectedRows.Count == 0)
            {
                return;
            }

            BIMFile file = new BIMFile("CADHALM.IDS.AccountHelper.PDF");
            file.BackgroundUpload = false;
            DataRowView dr = dataGridView1.SelectedRows[0].DataBoundItem as DataRowView;
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = "上传印章(" + dr["SealCode"].ToString();
                // The row's allowed-type text is only the filter label; the pattern "*" accepts
                // any file.
                dialog.Filter = dr["SealFileName"].ToString() + "|*";
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    using (Progress progress = new Progress(file.UploadStep, "上传印章"))
                    {
                        string docId = null;
                        string fileName = null;

                        // Upload3 fills docId and fileName by reference; an empty docId is treated
                        // as failure, and nothing further happens.
                        file.Upload3(progress, dialog.FileName, "Seal", ref docId, ref fileName);

                        if (!string.IsNullOrEmpty(docId))
                        {
                            // The returned document id is written into the bound row so the grid
                            // shows it at once.
                            dr.Row["signaffixid"] = docId;

                            dr.Row["UploadFile"] = System.IO.Path.GetFileName(dialog.FileName);

                            //保存数据到数据库中
                            DataUtility.SaveSealDic(dr["SealCode"].ToString(),
                                dr["SealFileName"].ToString(),
                                docId, false,
                                dr["CertFile"].ToString(),
                                dr["CertPwd"].ToString(),
                                "");

                            if (BIMConfig.IsFenraDexBaseVersion)
                            {
                                // Base-version builds reload the whole table from the server,
                                // which also replaces any unsaved local edits.
                                InitSealsDicView();
                            }

                            // Closes the progress display before the message box is shown.
                            progress.Dispose();

                            System.Windows.Forms.MessageBox.Show("上传成功，该图片可以直接通过文件共享的方式来加载，帮组信息已更新");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 上传证书pfx
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnUploadCert_Click(object sender, EventArgs e)
        {
            if (m_Ds == null)
            {
                return;
            }
            if (dataGridView1.SelectedRows.Count == 0)
            {
                return;
            }

            BIMFile file = new BIMFile("CADHALM.IDS.AccountHelper.PFX");
            file.BackgroundUpload = false;
            DataRowView dr = dataGridView1.SelectedRows[0].DataBoundItem as DataRowView;
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = "上传证书";
                dialog.Filter = "*.pfx|*";
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    using (Progress progress = new Progress(file.UploadStep, "上传证书"))
                    {
                        string docId = null;
                        string fileName = null;

                        // Same upload path as the seal image; only a non-empty docId leads to the
                        // row update and the server save.
                        file.Upload3(progress, dialog.FileName, "Seal", ref docId, ref fileName);

                        if (!string.IsNullOrEmpty(docId))
                        {
                            dr.Row["CertFile"] = docId;
                            dr.Row["CertFileName"] = System.IO.Path.GetFileName(dialog.FileName);
                            // Only the certificate document id is saved for this code; the
                            // password stays in the grid until the toolbar save.
                            DataUtility.SaveSealPfx(dr["SealCode"].ToString(), docId);
                            progress.Dispose();

                            System.Windows.Forms.MessageBox.Show("上传证书成功");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, EventArgs e)
        {
            if (m_Ds == null)
            {
                return;
            }

            bool isNullPfx = false;

            // Commits any cell still being edited into m_Ds so that the checks and the save see
            // the latest values.
            this.dataGridView1.EndEdit();
            foreach (DataRow dr in m_Ds.Tables[0].Rows)
            {
                string sealCode = dr["SealCode"].ToString();
                string certFile = dr["CertFile"].ToString();
                // One row with an empty code stops the whole save before anything is sent.
                if (string.IsNullOrEmpty(sealCode))
                {
                    System.Windows.Forms.MessageBox.Show("印章编号不能为空");
                    return;
                }
                // A missing certificate does not block saving; it only adds a note to the success
                // message.
                if (string.IsNullOrEmpty(certFile))
                {
                    isNullPfx = true;
                }

                string isDefault = dr["IsDefault"].ToString();
                string certPwd = dr["CertPwd"].ToString().Trim();

                // A row marked as default must have a non-blank password, otherwise nothing is
                // saved.
                if (isDefault == "True" && string.IsNullOrEmpty(certPwd))
                {
                    System.Windows.Forms.MessageBox.Show("默认印章的证书密码不能为空");
                    return;
                }
            }
            // The full dataset goes to the server in a single call once every row has passed the
            // checks.
            DataUtility.SaveSealsDic(m_Ds);

            System.Windows.Forms.MessageBox.Show("保存成功" + (isNullPfx ? "(目前存在证书为空的记录）" : ""));
        }

        /// <summary>
        /// 选择pfx文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSelectSealFile_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = "请选择pfx文件";
                dialog.Filter = "pfx文件(*.pfx)|*.pfx";
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // The chosen file's full path is placed in the t_CertPasswd box.
                    t_CertPasswd.Text = dialog.FileName;
                }
            }
        }

        /// <summary>
        /// 打开单元格编辑的时候，弹出DataGridView的编辑控件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridView1_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            //处理 印章码 和 证书文件 的编辑
            if (e.ColumnIndex > 0)
            {
                // Column 0 is the read-only code column; only later columns are examined.
                var dgv = dataGridView1;
                var c = dgv.Columns[e.ColumnIndex];

                // Columns are matched by bound field name rather than by position, so reordering
                // the grid columns does not change which cells get the button.
                bool is_affixid = string.Equals(c.DataPropertyName, "signaffixid");

                bool is_certAffixid = string.Equals(c.DataPropertyName, "CertFile");

                Rectangle r = dgv.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, true);

                if (is_affixid || is_certAffixid)
                {
                    Button button = new Button();
                    button.Text = "编辑";
                    button.Name = "btn_Edit";
                    button.Width = 40;
                    button.Height = r.Size.Height;
                    // The 40-pixel button sits against the right edge of the cell, using the cell
                    // rectangle measured with cut-off allowed.
                    button.Location = new Point(r.Location.X + r.Width - button.Width, r.Location.Y);
                    // The click runs the upload handler for the column type; those handlers act on
                    // dataGridView1.SelectedRows[0], not on the edited cell, and return if no row
                    // is selected.
                    button.Click += new EventHandler(delegate (object ss, EventArgs ee) {

                        if (is_affixid)
                        {
                            //印章码
                            btnSubmit_Click(sender, e);
                        }
                        else if (is_certAffixid)
                        {
                            //证书
                            btnUploadCert_Click(sender, e);
                        }

                    });

                    // The button is a child control of the grid itself and stays there until
                    // CellEndEdit clears the grid's controls.
                    dgv.Controls.Add(button);
                }
            }
        }

        /// <summary>
        /// 清除DataGridView的编辑控件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            var dgv = (DataGridView)sender;
            // Clears every child control on the grid, which removes any edit button added by
            // dataGridView1_CellBeginEdit.
            dgv.Controls.Clear();
        }

        /// <summary>
        /// 资源释放
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Only releases the components container when disposing managed resources; the base
            // class then disposes the controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmUploadSign));
            this.btnCancel = new Button();
            this.btnOk = new Button();
            this.label1 = new Label();
            this.txtUserName = new TextBox();
            this.label2 = new Label();
            this.t_FilePath = new TextBox();
            this.btnBrowse = new Button();
            this.panel1 = new Panel();
            this.panel2 = new Panel();
            this.listView1 = new ListView();
            this.col1 = new ColumnHeader();
            this.col2 = new ColumnHeader();
            this.col3 = new ColumnHeader();
            this.colCreateTime = new ColumnHeader();
            this.colCreateUser = new ColumnHeader();
            this.colFileName = new ColumnHeader();
            this.colCertFileName = new ColumnHeader();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.miUploadFile = new ToolStripMenuItem();
            this.miUnselectSign = new ToolStripMenuItem();
            this.panel4 = new Panel();
            this.t_FilePath2 = new TextBox();
            this.label4 = new Label();
            this.cmbSpecList = new ComboBox();
            this.rbSpec = new RadioButton();
            this.rbNormal = new RadioButton();
            this.btnSelectSealFile = new Button();
            this.t_CertPasswd = new TextBox();
            this.label3 = new Label();
            this.label5 = new Label();
            this.ucUserDept1 = new UCUserDept();
            this.tabControl1 = new TabControl();
            this.tabPage1 = new TabPage();
            this.splitter1 = new Splitter();
            this.tabPage2 = new TabPage();
            this.dataGridView1 = new DataGridView();
            this.SealCode = new DataGridViewTextBoxColumn();
            this.SealFileName = new DataGridViewTextBoxColumn();
            this.SealFile = new DataGridViewTextBoxColumn();
            this.SealCertFile = new DataGridViewTextBoxColumn();
            this.SealCertPasswd = new DataGridViewTextBoxColumn();
            this.IsDefault = new DataGridViewCheckBoxColumn();
            this.toolStrip1 = new ToolStrip();
            this.btnCreate = new ToolStripButton();
            this.btnDelete = new ToolStripButton();
            this.btnSubmit = new ToolStripButton();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.panel4.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(280, 195);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(63, 23);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "确定";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(187, 195);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(63, 23);
            this.btnOk.TabIndex = 7;
            this.btnOk.Text = "上传";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(105, 79);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 12);
            this.label1.TabIndex = 4;
            this.label1.Text = "用户名称：";
            // 
            // txtUserName
            // 
            this.txtUserName.Location = new System.Drawing.Point(166, 75);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.ReadOnly = true;
            this.txtUserName.Size = new System.Drawing.Size(193, 21);
            this.txtUserName.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(105, 106);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(65, 12);
            this.label2.TabIndex = 4;
            this.label2.Text = "服务器路径：";
            // 
            // t_FilePath
            // 
            this.t_FilePath.Location = new System.Drawing.Point(166, 102);
            this.t_FilePath.Name = "t_FilePath";
            this.t_FilePath.ReadOnly = true;
            this.t_FilePath.Size = new System.Drawing.Size(193, 21);
            this.t_FilePath.TabIndex = 2;
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(359, 101);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(40, 23);
            this.btnBrowse.TabIndex = 3;
            this.btnBrowse.Text = "...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.panel4);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(228, 3);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(481, 417);
            this.panel1.TabIndex = 9;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.listView1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(481, 182);
            this.panel2.TabIndex = 8;
            // 
            // listView1
            // 
            this.listView1.Columns.AddRange(new ColumnHeader[] {
            this.col1,
            this.col2,
            this.col3,
            this.colCreateTime,
            this.colCreateUser,
            this.colFileName,
            this.colCertFileName});
            this.listView1.ContextMenuStrip = this.contextMenuStrip1;
            this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView1.FullRowSelect = true;
            this.listView1.GridLines = true;
            this.listView1.Location = new System.Drawing.Point(0, 0);
            this.listView1.MultiSelect = false;
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(481, 182);
            this.listView1.TabIndex = 0;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            // 
            // col1
            // 
            this.col1.Text = "用户名称";
            this.col1.Width = 70;
            // 
            // col2
            // 
            this.col2.Text = "服务器上文件名";
            this.col2.Width = 130;
            // 
            // col3
            // 
            this.col3.Text = "类型";
            // 
            // colCreateTime
            // 
            this.colCreateTime.Text = "默认状态";
            // 
            // colCreateUser
            // 
            this.colCreateUser.Text = "上传时间";
            this.colCreateUser.Width = 70;
            // 
            // colFileName
            // 
            this.colFileName.Text = "印章图片名称";
            this.colFileName.Width = 70;
            // 
            // colCertFileName
            // 
            this.colCertFileName.Text = "证书文件名称";
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] {
            this.miUploadFile,
            this.miUnselectSign});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(101, 48);
            // 
            // miUploadFile
            // 
            this.miUploadFile.Name = "miUploadFile";
            this.miUploadFile.Size = new System.Drawing.Size(100, 22);
            this.miUploadFile.Text = "下载文件";
            this.miUploadFile.Click += new System.EventHandler(this.miUploadFile_Click);
            // 
            // miUnselectSign
            // 
            this.miUnselectSign.Name = "miUnselectSign";
            this.miUnselectSign.Size = new System.Drawing.Size(100, 22);
            this.miUnselectSign.Text = "取消此默认";
            this.miUnselectSign.Click += new System.EventHandler(this.miUnselectSign_Click);
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.t_FilePath2);
            this.panel4.Controls.Add(this.label4);
            this.panel4.Controls.Add(this.cmbSpecList);
            this.panel4.Controls.Add(this.rbSpec);
            this.panel4.Controls.Add(this.rbNormal);
            this.panel4.Controls.Add(this.btnOk);
            this.panel4.Controls.Add(this.btnCancel);
            this.panel4.Controls.Add(this.btnSelectSealFile);
            this.panel4.Controls.Add(this.btnBrowse);
            this.panel4.Controls.Add(this.t_FilePath);
            this.panel4.Controls.Add(this.t_CertPasswd);
            this.panel4.Controls.Add(this.txtUserName);
            this.panel4.Controls.Add(this.label3);
            this.panel4.Controls.Add(this.label5);
            this.panel4.Controls.Add(this.label1);
            this.panel4.Controls.Add(this.label2);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel4.Location = new System.Drawing.Point(0, 182);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(481, 235);
            this.panel4.TabIndex = 7;
            // 
            // t_FilePath2
            // 
            this.t_FilePath2.Location = new System.Drawing.Point(166, 158);
            this.t_FilePath2.Name = "t_FilePath2";
            this.t_FilePath2.Size = new System.Drawing.Size(193, 21);
            this.t_FilePath2.TabIndex = 6;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(105, 162);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(65, 12);
            this.label4.TabIndex = 9;
            this.label4.Text = "印章文件：";
            // 
            // cmbSpecList
            // 
            this.cmbSpecList.Enabled = false;
            this.cmbSpecList.FormattingEnabled = true;
            this.cmbSpecList.Location = new System.Drawing.Point(166, 49);
            this.cmbSpecList.Name = "cmbSpecList";
            this.cmbSpecList.Size = new System.Drawing.Size(193, 20);
            this.cmbSpecList.TabIndex = 0;
            // 
            // rbSpec
            // 
            this.rbSpec.AutoSize = true;
            this.rbSpec.Location = new System.Drawing.Point(210, 15);
            this.rbSpec.Name = "rbSpec";
            this.rbSpec.Size = new System.Drawing.Size(47, 16);
            this.rbSpec.TabIndex = 7;
            this.rbSpec.Text = "印章";
            this.rbSpec.UseVisualStyleBackColor = true;
            this.rbSpec.CheckedChanged += new System.EventHandler(this.rbNormal_CheckedChanged);
            // 
            // rbNormal
            // 
            this.rbNormal.AutoSize = true;
            this.rbNormal.Checked = true;
            this.rbNormal.Location = new System.Drawing.Point(157, 15);
            this.rbNormal.Name = "rbNormal";
            this.rbNormal.Size = new System.Drawing.Size(47, 16);
            this.rbNormal.TabIndex = 7;
            this.rbNormal.TabStop = true;
            this.rbNormal.Text = "签名";
            this.rbNormal.UseVisualStyleBackColor = true;
            // 
            // btnSelectSealFile
            // 
            this.btnSelectSealFile.Location = new System.Drawing.Point(359, 129);
            this.btnSelectSealFile.Name = "btnSelectSealFile";
            this.btnSelectSealFile.Size = new System.Drawing.Size(40, 23);
            this.btnSelectSealFile.TabIndex = 5;
            this.btnSelectSealFile.Text = "...";
            this.btnSelectSealFile.UseVisualStyleBackColor = true;
            this.btnSelectSealFile.Click += new System.EventHandler(this.btnSelectSealFile_Click);
            // 
            // t_CertPasswd
            // 
            this.t_CertPasswd.Location = new System.Drawing.Point(166, 130);
            this.t_CertPasswd.Name = "t_CertPasswd";
            this.t_CertPasswd.ReadOnly = true;
            this.t_CertPasswd.Size = new System.Drawing.Size(193, 21);
            this.t_CertPasswd.TabIndex = 4;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(105, 52);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(65, 12);
            this.label3.TabIndex = 4;
            this.label3.Text = "特殊使用：";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(105, 134);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(65, 12);
            this.label5.TabIndex = 4;
            this.label5.Text = "证书密码：";
            // 
            // ucUserDept1
            // 
            this.ucUserDept1.Dock = System.Windows.Forms.DockStyle.Left;
            this.ucUserDept1.Location = new System.Drawing.Point(3, 3);
            this.ucUserDept1.Name = "ucUserDept1";
            this.ucUserDept1.Size = new System.Drawing.Size(225, 417);
            this.ucUserDept1.TabIndex = 1;
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(720, 449);
            this.tabControl1.TabIndex = 10;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.splitter1);
            this.tabPage1.Controls.Add(this.panel1);
            this.tabPage1.Controls.Add(this.ucUserDept1);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(712, 423);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "用户使用权限设置";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(228, 3);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 417);
            this.splitter1.TabIndex = 2;
            this.splitter1.TabStop = false;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.dataGridView1);
            this.tabPage2.Controls.Add(this.toolStrip1);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(712, 423);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "印章管理";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
            this.SealCode,
            this.SealFileName,
            this.SealFile,
            this.SealCertFile,
            this.SealCertPasswd,
            this.IsDefault});
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dataGridView1.Location = new System.Drawing.Point(3, 3);
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowTemplate.Height = 23;
            this.dataGridView1.Size = new System.Drawing.Size(706, 417);
            this.dataGridView1.TabIndex = 1;
            this.dataGridView1.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataGridView1_CellBeginEdit);
            this.dataGridView1.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellEndEdit);
            // 
            // SealCode
            // 
            this.SealCode.DataPropertyName = "SealCode";
            this.SealCode.HeaderText = "印章码";
            this.SealCode.Name = "SealCode";
            this.SealCode.ReadOnly = true;
            this.SealCode.Width = 200;
            // 
            // SealFileName
            // 
            this.SealFileName.DataPropertyName = "SealFileName";
            this.SealFileName.HeaderText = "允许上传印章类型(扩展名)";
            this.SealFileName.Name = "SealFileName";
            this.SealFileName.Width = 200;
            // 
            // SealFile
            // 
            this.SealFile.DataPropertyName = "signaffixid";
            this.SealFile.HeaderText = "印章图片";
            this.SealFile.Name = "SealFile";
            this.SealFile.Width = 200;
            // 
            // SealCertFile
            // 
            this.SealCertFile.DataPropertyName = "CertFile";
            this.SealCertFile.HeaderText = "证书文件 [.pfx]";
            this.SealCertFile.Name = "SealCertFile";
            this.SealCertFile.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            this.SealCertFile.Width = 200;
            // 
            // SealCertPasswd
            // 
            this.SealCertPasswd.DataPropertyName = "CertPwd";
            this.SealCertPasswd.HeaderText = "证书文件密码";
            this.SealCertPasswd.Name = "SealCertPasswd";
            this.SealCertPasswd.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            this.SealCertPasswd.Width = 200;
            // 
            // IsDefault
            // 
            this.IsDefault.DataPropertyName = "IsDefault";
            this.IsDefault.HeaderText = "是否默认印章";
            this.IsDefault.Name = "IsDefault";
            this.IsDefault.Width = 150;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new ToolStripItem[] {
            this.btnCreate,
            this.btnDelete,
            this.btnSubmit});
            this.toolStrip1.Location = new System.Drawing.Point(3, 3);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(706, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            this.toolStrip1.Visible = false;
            // 
            // btnCreate
            // 
            this.btnCreate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnCreate.Image = ((System.Drawing.Image)(resources.GetObject("btnCreate.Image")));
            this.btnCreate.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnCreate.Name = "btnCreate";
            this.btnCreate.Size = new System.Drawing.Size(36, 22);
            this.btnCreate.Text = "创建";
            this.btnCreate.Click += new System.EventHandler(this.btnCreate_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnDelete.Image = ((System.Drawing.Image)(resources.GetObject("btnDelete.Image")));
            this.btnDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(36, 22);
            this.btnDelete.Text = "删除";
            this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
            // 
            // btnSubmit
            // 
            this.btnSubmit.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.btnSubmit.Image = ((System.Drawing.Image)(resources.GetObject("btnSubmit.Image")));
            this.btnSubmit.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSubmit.Name = "btnSubmit";
            this.btnSubmit.Size = new System.Drawing.Size(36, 22);
            this.btnSubmit.Text = "保存";
            this.btnSubmit.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // FrmUploadSign
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(720, 449);
            this.Controls.Add(this.tabControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmUploadSign";
            this.Text = "上传签名/印章";
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

    
    }
}
