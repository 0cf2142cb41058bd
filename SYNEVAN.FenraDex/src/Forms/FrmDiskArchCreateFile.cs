/*
 * A modal dialog lets the user pick a template from a bound DataTable and name the new file. The
 * caller calls InitTemplates before showing it, then reads TemplateAffixID and NewFileName once
 * DialogResult is OK. Each template selection pre-fills the file name from that template's display
 * text. OK closes the dialog only when a template is selected and the name is not blank.
 */
#region Using Directives

using System;
using System.Windows.Forms;
using System.Data;
using System.IO;

#endregion

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 列设计_出盘档案_新建文档
    /// </summary>
    public class FrmDiskArchCreateFile : BaseForm
    {
        private System.ComponentModel.IContainer components = null;
        private Button btnOK;
        private Button btnCancel;
        private Label lblTemplate;
        private Label lblNewFileName;
        private ComboBox cmbTemplates;
        private TextBox txtNewFileName;

        /// <summary>
        /// 构造
        /// </summary>
        public FrmDiskArchCreateFile()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 初始化模板信息
        /// </summary>
        /// <param name="templates">整理后的模板信息，列含桩信息的模板列表</param>
        /// <param name="valueField">值字段</param>
        /// <param name="textField">显示文字字段</param>
        public void InitTemplates(DataTable templates, string valueField, string textField)
        {
            //-给表单赋值
            cmbTemplates.ValueMember = valueField;
            cmbTemplates.DisplayMember = textField;
            cmbTemplates.DataSource = templates.DefaultView;
            // The handler is attached after the DataSource is set, so the selection change caused
            // by binding does not run it.
            cmbTemplates.SelectedIndexChanged += cmbTemplates_SelectedIndexChanged;
            // The handler is called directly to fill the name from the first row selected by
            // binding.
            cmbTemplates_SelectedIndexChanged(null,null);
        }

        private void cmbTemplates_SelectedIndexChanged(object sender, EventArgs e)
        {
            string tempfilen = null;
            DataRowView drv = cmbTemplates.SelectedItem as DataRowView;
            if (drv != null)
            {
                // The display text is treated as a file name, so "Plan.docx" becomes "Plan". With
                // no selected row, the text box is cleared.
                tempfilen= Path.GetFileNameWithoutExtension(drv[cmbTemplates.DisplayMember].ToString());
            }
            txtNewFileName.Text = tempfilen;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when the list is empty or nothing is chosen.
            if (cmbTemplates.SelectedIndex<0)
            {
                BIMHelper.ShowMessage("请选择一个模板！");
                return;
            }
            // The name is trimmed, as NewFileName does, so a name of only spaces counts as empty.
            if (txtNewFileName.Text.Trim().Length==0)
            {
                BIMHelper.ShowMessage("请输入文件名！");
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        #region 公开

        /// <summary>
        /// 需要创建的模板id
        /// </summary>
        public string TemplateAffixID
        {
            // Meant to be read after OK, which guarantees a selected row.
            get { return cmbTemplates.SelectedValue.ToString(); }
        }

        /// <summary>
        /// 新建文件名
        /// </summary>
        public string NewFileName
        {
            get { return txtNewFileName.Text.Trim(); }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmDiskArchCreateFile));
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.lblTemplate = new Label();
            this.lblNewFileName = new Label();
            this.cmbTemplates = new ComboBox();
            this.txtNewFileName = new TextBox();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(200, 172);
            this.btnOK.Margin = new Padding(4, 4, 4, 4);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(112, 39);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(359, 172);
            this.btnCancel.Margin = new Padding(4, 4, 4, 4);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(112, 39);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // lblTemplate
            // 
            this.lblTemplate.AutoSize = true;
            this.lblTemplate.Location = new System.Drawing.Point(40, 50);
            this.lblTemplate.Margin = new Padding(4, 0, 4, 0);
            this.lblTemplate.Name = "lblTemplate";
            this.lblTemplate.Size = new System.Drawing.Size(98, 18);
            this.lblTemplate.TabIndex = 2;
            this.lblTemplate.Text = "选择模板：";
            // 
            // lblNewFileName
            // 
            this.lblNewFileName.AutoSize = true;
            this.lblNewFileName.Location = new System.Drawing.Point(40, 102);
            this.lblNewFileName.Margin = new Padding(4, 0, 4, 0);
            this.lblNewFileName.Name = "lblNewFileName";
            this.lblNewFileName.Size = new System.Drawing.Size(98, 18);
            this.lblNewFileName.TabIndex = 2;
            this.lblNewFileName.Text = "新文件名：";
            // 
            // cmbTemplates
            // 
            this.cmbTemplates.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbTemplates.FormattingEnabled = true;
            this.cmbTemplates.Location = new System.Drawing.Point(147, 45);
            this.cmbTemplates.Margin = new Padding(4, 4, 4, 4);
            this.cmbTemplates.Name = "cmbTemplates";
            this.cmbTemplates.Size = new System.Drawing.Size(324, 26);
            this.cmbTemplates.TabIndex = 3;
            // 
            // txtNewFileName
            // 
            this.txtNewFileName.Location = new System.Drawing.Point(147, 98);
            this.txtNewFileName.Margin = new Padding(4, 4, 4, 4);
            this.txtNewFileName.Name = "txtNewFileName";
            this.txtNewFileName.Size = new System.Drawing.Size(324, 28);
            this.txtNewFileName.TabIndex = 4;
            // 
            // FrmDiskArchCreateFile
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(508, 244);
            this.Controls.Add(this.txtNewFileName);
            this.Controls.Add(this.cmbTemplates);
            this.Controls.Add(this.lblNewFileName);
            this.Controls.Add(this.lblTemplate);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new Padding(6, 6, 6, 6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmDiskArchCreateFile";
            this.Text = "新建文档";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
