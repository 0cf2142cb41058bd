/*
 * Shows the stored printer templates in a list and returns the one the user picks. On load, each
 * row of the first table from DataUtility.GetPrinterSettings becomes one list item. OK, or a
 * double-click on the list, stores the selected item's first-column text and closes with
 * DialogResult.OK. Cancel closes with DialogResult.Cancel, so callers should read
 * SelectedTemplateName only after an OK result.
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
    /// 选择打印机
    /// </summary>
    public class FrmSelectPrinter : BaseForm
    {
        public FrmSelectPrinter()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 选中的打印机模板名称
        /// </summary>
        public string SelectedTemplateName
        {
            // Stays null on this instance until OK succeeds with a row selected.
            get { return _selectedTemplateName; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            string defaultPrinter = null;
            string defaultPrinterTemplateName = BIMSetting.GetSetting(BIMSetting.PROP_PRINTER);
            // The using block disposes the DataSet once the list view holds copies of its values
            // as strings.
            using (DataSet ds = DataUtility.GetPrinterSettings(ref defaultPrinter))
            {
                // Clearing first means the list holds only the rows from this read.
                this._lvPrinter.Items.Clear();
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    // The value order must match columns _ch1 to _ch5. The first value,
                    // Description, becomes item.Text, which the OK handler returns as the template
                    // name.
                    this._lvPrinter.Items.Add(new ListViewItem(new string[]
                    {
                        row["Description"].ToString(),
                        row["PrinterName"].ToString(),
                        row["PaperSize"].ToString(),
                        row["Orientation"].ToString(),
                        row["PrintRange"].ToString(),
                    }));
                }
            }
        }

        private void _lvPrinter_DoubleClick(object sender, EventArgs e)
        {
            // The null arguments are harmless because the OK handler never reads sender or e.
            _btnOk_Click(null, null);
        }

        private void _btnOk_Click(object sender, EventArgs e)
        {
            // When nothing is selected, the message appears and the dialog stays open with its
            // result unchanged.
            if (_lvPrinter.SelectedItems.Count == 0)
            {
                BIMHelper.ShowMessage("请先选择一台打印机.");
            }
            else
            {
                ListViewItem selectedItem = _lvPrinter.SelectedItems[0];
                _selectedTemplateName = selectedItem.Text;
                base.DialogResult = DialogResult.OK;
                base.Close();
            }
        }

        private void _btnCancel_Click(object sender, EventArgs e)
        {
            base.DialogResult = DialogResult.Cancel;
            base.Close();
        }

        private string _selectedTemplateName;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager
                resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSelectPrinter));
            this._pnlButton = new System.Windows.Forms.Panel();
            this._btnCancel = new System.Windows.Forms.Button();
            this._btnOk = new System.Windows.Forms.Button();
            this._pnlWorkspace = new System.Windows.Forms.Panel();
            this._lvPrinter = new System.Windows.Forms.ListView();
            this._ch1 = new System.Windows.Forms.ColumnHeader();
            this._ch2 = new System.Windows.Forms.ColumnHeader();
            this._ch3 = new System.Windows.Forms.ColumnHeader();
            this._ch4 = new System.Windows.Forms.ColumnHeader();
            this._ch5 = new System.Windows.Forms.ColumnHeader();
            this._pnlButton.SuspendLayout();
            this._pnlWorkspace.SuspendLayout();
            this.SuspendLayout();
            // 
            // _pnlButton
            // 
            this._pnlButton.Controls.Add(this._btnCancel);
            this._pnlButton.Controls.Add(this._btnOk);
            this._pnlButton.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._pnlButton.ImeMode = System.Windows.Forms.ImeMode.On;
            this._pnlButton.Location = new System.Drawing.Point(4, 277);
            this._pnlButton.Margin = new System.Windows.Forms.Padding(4);
            this._pnlButton.Name = "_pnlButton";
            this._pnlButton.Size = new System.Drawing.Size(571, 63);
            this._pnlButton.TabIndex = 0;
            // 
            // _btnCancel
            // 
            this._btnCancel.ImeMode = System.Windows.Forms.ImeMode.On;
            this._btnCancel.Location = new System.Drawing.Point(318, 14);
            this._btnCancel.Margin = new System.Windows.Forms.Padding(4);
            this._btnCancel.Name = "_btnCancel";
            this._btnCancel.Size = new System.Drawing.Size(112, 39);
            this._btnCancel.TabIndex = 0;
            this._btnCancel.Text = "取消";
            this._btnCancel.UseVisualStyleBackColor = true;
            this._btnCancel.Click += new System.EventHandler(this._btnCancel_Click);
            // 
            // _btnOk
            // 
            this._btnOk.ImeMode = System.Windows.Forms.ImeMode.On;
            this._btnOk.Location = new System.Drawing.Point(150, 14);
            this._btnOk.Margin = new System.Windows.Forms.Padding(4);
            this._btnOk.Name = "_btnOk";
            this._btnOk.Size = new System.Drawing.Size(112, 39);
            this._btnOk.TabIndex = 0;
            this._btnOk.Text = "确定";
            this._btnOk.UseVisualStyleBackColor = true;
            this._btnOk.Click += new System.EventHandler(this._btnOk_Click);
            // 
            // _pnlWorkspace
            // 
            this._pnlWorkspace.Controls.Add(this._lvPrinter);
            this._pnlWorkspace.Dock = System.Windows.Forms.DockStyle.Fill;
            this._pnlWorkspace.ImeMode = System.Windows.Forms.ImeMode.On;
            this._pnlWorkspace.Location = new System.Drawing.Point(4, 4);
            this._pnlWorkspace.Margin = new System.Windows.Forms.Padding(4);
            this._pnlWorkspace.Name = "_pnlWorkspace";
            this._pnlWorkspace.Size = new System.Drawing.Size(571, 273);
            this._pnlWorkspace.TabIndex = 1;
            // 
            // _lvPrinter
            // 
            this._lvPrinter.Columns.AddRange(new System.Windows.Forms.ColumnHeader[]
            {
                this._ch1,
                this._ch2,
                this._ch3,
                this._ch4,
                this._ch5
            });
            this._lvPrinter.Dock = System.Windows.Forms.DockStyle.Fill;
            this._lvPrinter.FullRowSelect = true;
            this._lvPrinter.GridLines = true;
            this._lvPrinter.HideSelection = false;
            this._lvPrinter.ImeMode = System.Windows.Forms.ImeMode.On;
            this._lvPrinter.Location = new System.Drawing.Point(0, 0);
            this._lvPrinter.Margin = new System.Windows.Forms.Padding(4);
            this._lvPrinter.Name = "_lvPrinter";
            this._lvPrinter.Size = new System.Drawing.Size(571, 273);
            this._lvPrinter.TabIndex = 0;
            this._lvPrinter.UseCompatibleStateImageBehavior = false;
            this._lvPrinter.View = System.Windows.Forms.View.Details;
            this._lvPrinter.DoubleClick += new System.EventHandler(this._lvPrinter_DoubleClick);
            // 
            // _ch1
            // 
            this._ch1.Text = "描述";
            this._ch1.Width = 100;
            // 
            // _ch2
            // 
            this._ch2.Text = "打印机名称";
            this._ch2.Width = 120;
            // 
            // _ch3
            // 
            this._ch3.Text = "图纸尺寸";
            this._ch3.Width = 100;
            // 
            // _ch4
            // 
            this._ch4.Text = "图纸方向";
            this._ch4.Width = 100;
            // 
            // _ch5
            // 
            this._ch5.Text = "打印范围";
            this._ch5.Width = 100;
            // 
            // FrmSelectPrinter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(579, 344);
            this.Controls.Add(this._pnlWorkspace);
            this.Controls.Add(this._pnlButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));
            this.ImeMode = System.Windows.Forms.ImeMode.On;
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmSelectPrinter";
            this.Padding = new System.Windows.Forms.Padding(4);
            this.Text = "请选择打印机";
            this._pnlButton.ResumeLayout(false);
            this._pnlWorkspace.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private IContainer components;

        private System.Windows.Forms.Panel _pnlButton;
        private System.Windows.Forms.Panel _pnlWorkspace;
        private System.Windows.Forms.Button _btnCancel;
        private System.Windows.Forms.Button _btnOk;
        private System.Windows.Forms.ListView _lvPrinter;
        private System.Windows.Forms.ColumnHeader _ch1;
        private System.Windows.Forms.ColumnHeader _ch2;
        private System.Windows.Forms.ColumnHeader _ch3;
        private System.Windows.Forms.ColumnHeader _ch4;
        private System.Windows.Forms.ColumnHeader _ch5;

        #endregion
    }
}
