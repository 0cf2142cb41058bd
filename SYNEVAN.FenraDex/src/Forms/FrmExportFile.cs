/*
 * Shows a modal dialog that collects an export file name, a destination folder and whether, and
 * how, the export is bound to the current file. The folder is restored from BIMSetting when the
 * form is built and saved again whenever one is picked in the folder browser. Callers read
 * FileName, SelectedPath, BindXrefs and InsertBind after the dialog closes. They can call
 * HideBindSetting to drop the binding options, which forces BindXrefs to false.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;


namespace SYNEVAN.FenraDex.Forms
{
	public class FrmExportFile : BaseForm
	{
		public FrmExportFile()
		{
			// Key under which the chosen export folder is saved and reloaded; it must be set
			// before LoadSetting runs.
			settingName = eViSJiNx9KChZRRPBD.eqXmHMg8VVPy3nYeAo.ePpgcRiyL(179708);
			components = null;
			InitializeComponent();
			// The designer checks checkBox1 before its CheckedChanged handler is attached, so this
			// call brings the radio buttons' visibility in line with that initial state.
			checkBox1_CheckedChanged((object)null, (EventArgs)null);
			// Runs after InitializeComponent so txtSelectDir exists; it restores the last saved
			// folder.
			LoadSetting();
		}

		public string FileName
		{
			get
			{
				// The trimmed name is passed through BIMHelper.CheckDirectoryName before callers
				// get it.
				return BIMHelper.CheckDirectoryName(txtFileName.Text.Trim());
			}
			set
			{
				txtFileName.Text = value;
			}
		}

		public string SelectedPath
		{
			get
			{
				// The box is read-only and hides its text editor, so this value comes only from
				// the saved setting, the folder browser or the setter.
				return txtSelectDir.Text.Trim();
			}
			set
			{
				txtSelectDir.Text = value;
			}
		}

		/// <summary>
		/// True selects insert binding; false means the in-place button is checked. It only matters
		/// when BindXrefs is true.
		/// </summary>
		public bool InsertBind
		{
			get
			{
				return radioButton1.Checked;
			}
		}

		private void buttonCannel_Click(object sender, EventArgs e)
		{
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
			Close();
		}

		public bool BindXrefs
		{
			get
			{
				// checkBox1 starts checked, so binding is on unless the user unchecks it or
				// HideBindSetting runs.
				return checkBox1.Checked;
			}
		}

		private void LoadSetting()
		{
			string setting = BIMSetting.GetSetting(settingName);
			// With no saved folder the box stays empty, and OK then refuses to close until a
			// folder is picked.
			if (!string.IsNullOrEmpty(setting))
			{
				txtSelectDir.Text = setting;
			}
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// Only the folder is checked here. An empty file name still closes the dialog with OK.
			if (string.IsNullOrEmpty(SelectedPath))
			{
				BIMHelper.ShowMessage("未设置导出路径");
			}
			else
			{
				DialogResult = System.Windows.Forms.DialogResult.OK;
				Close();
			}
		}

		private void txtSelectDir_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			using (FolderBrowserDialog folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog())
			{
				// Opens the browser at the folder already shown, if any.
				if (!string.IsNullOrEmpty(txtSelectDir.Text))
				{
					folderBrowserDialog.SelectedPath = txtSelectDir.Text;
				}
				if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					// The folder is saved as soon as it is picked, even if the dialog is later
					// cancelled.
					BIMSetting.SetSetting(settingName, folderBrowserDialog.SelectedPath);
					txtSelectDir.Text = folderBrowserDialog.SelectedPath;
				}
			}
		}

		private void checkBox1_CheckedChanged(object sender, EventArgs e)
		{
			// Hiding the radio buttons keeps their checked state, so InsertBind keeps the last
			// choice. topBindRadioBtn starts checked, so InsertBind defaults to false.
			topBindRadioBtn.Visible = checkBox1.Checked;
			radioButton1.Visible = checkBox1.Checked;
		}

		public void HideBindSetting()
		{
			// Unchecking makes BindXrefs return false, so callers skip binding whenever this panel
			// is hidden.
			checkBox1.Hide();
			checkBox1.Checked = false;
			topBindRadioBtn.Hide();
			radioButton1.Hide();
		}

		/// <summary>
		///Clean up any resources being used.
		/// </summary>
		/// <filterpriority>2</filterpriority>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The OK button uses the text "导出" and Cancel uses "取消". The folder button is the single
		/// glyph button on txtSelectDir.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(SYNEVAN.FenraDex.Forms.FrmExportFile));
			panel1 = new System.Windows.Forms.Panel();
			btnOK = new System.Windows.Forms.Button();
			btnCancel = new System.Windows.Forms.Button();
			label1 = new System.Windows.Forms.Label();
			label2 = new System.Windows.Forms.Label();
			txtFileName = new System.Windows.Forms.TextBox();
			txtSelectDir = new DevExpress.XtraEditors.ButtonEdit();
			checkBox1 = new System.Windows.Forms.CheckBox();
			topBindRadioBtn = new System.Windows.Forms.RadioButton();
			radioButton1 = new System.Windows.Forms.RadioButton();
			panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)txtSelectDir.Properties).BeginInit();
			base.SuspendLayout();
			panel1.Controls.Add(btnOK);
			panel1.Controls.Add(btnCancel);
			panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			panel1.Location = new System.Drawing.Point(0, 164);
			panel1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			panel1.Name = "panel1";
			panel1.Size = new System.Drawing.Size(561, 62);
			panel1.TabIndex = 1;
			btnOK.Anchor = System.Windows.Forms.AnchorStyles.None;
			btnOK.Location = new System.Drawing.Point(310, 10);
			btnOK.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			btnOK.Name = "btnOK";
			btnOK.Size = new System.Drawing.Size(90, 39);
			btnOK.TabIndex = 0;
			btnOK.Text = "导出";
			btnOK.UseVisualStyleBackColor = true;
			btnOK.Click += new System.EventHandler(buttonOK_Click);
			btnCancel.Anchor = System.Windows.Forms.AnchorStyles.None;
			btnCancel.Location = new System.Drawing.Point(166, 10);
			btnCancel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			btnCancel.Name = "btnCancel";
			btnCancel.Size = new System.Drawing.Size(90, 39);
			btnCancel.TabIndex = 0;
			btnCancel.Text = "取消";
			btnCancel.UseVisualStyleBackColor = true;
			btnCancel.Click += new System.EventHandler(buttonCannel_Click);
			label1.AutoSize = true;
			label1.Location = new System.Drawing.Point(45, 30);
			label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(80, 18);
			label1.TabIndex = 2;
			label1.Text = "导出文件名";
			label2.AutoSize = true;
			label2.Location = new System.Drawing.Point(45, 80);
			label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(98, 18);
			label2.TabIndex = 2;
			label2.Text = "保存路径(&S):";
			txtFileName.Location = new System.Drawing.Point(148, 24);
			txtFileName.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			txtFileName.Name = "txtFileName";
			txtFileName.Size = new System.Drawing.Size(340, 28);
			txtFileName.TabIndex = 3;
			txtSelectDir.EditValue = "";
			txtSelectDir.Label = "";
			txtSelectDir.LabelControl.Location = new System.Drawing.Point(218, 114);
			txtSelectDir.LabelControl.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			txtSelectDir.LabelControl.Name = "";
			txtSelectDir.LabelControl.Size = new System.Drawing.Size(0, 22);
			txtSelectDir.LabelControl.TabIndex = 3;
			txtSelectDir.Location = new System.Drawing.Point(148, 74);
			txtSelectDir.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			txtSelectDir.Name = "txtSelectDir";
			txtSelectDir.Properties.Appearance.BackColor = System.Drawing.Color.White;
			txtSelectDir.Properties.Appearance.Options.UseBackColor = true;
			txtSelectDir.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[1]
			{
				new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "选择路径", -1, true, true, false, DevExpress.Utils.HorzAlignment.Center, null)
			});
			txtSelectDir.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
			txtSelectDir.Properties.LookAndFeel.UseWindowsXPTheme = true;
			txtSelectDir.Properties.ReadOnly = true;
			txtSelectDir.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
			txtSelectDir.Size = new System.Drawing.Size(342, 31);
			txtSelectDir.TabIndex = 8;
			txtSelectDir.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(txtSelectDir_ButtonClick);
			checkBox1.AutoSize = true;
			checkBox1.Checked = true;
			checkBox1.CheckState = System.Windows.Forms.CheckState.Checked;
			checkBox1.Location = new System.Drawing.Point(148, 124);
			checkBox1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			checkBox1.Name = "checkBox1";
			checkBox1.Size = new System.Drawing.Size(160, 22);
			checkBox1.TabIndex = 9;
			checkBox1.Text = "绑定到当前文件(&B)";
			checkBox1.UseVisualStyleBackColor = true;
			checkBox1.CheckedChanged += new System.EventHandler(checkBox1_CheckedChanged);
			topBindRadioBtn.AutoSize = true;
			topBindRadioBtn.Checked = true;
			topBindRadioBtn.Location = new System.Drawing.Point(320, 123);
			topBindRadioBtn.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			topBindRadioBtn.Name = "topBindRadioBtn";
			topBindRadioBtn.Size = new System.Drawing.Size(69, 22);
			topBindRadioBtn.TabIndex = 10;
			topBindRadioBtn.TabStop = true;
			topBindRadioBtn.Text = "原位";
			topBindRadioBtn.UseVisualStyleBackColor = true;
			topBindRadioBtn.Visible = false;
			radioButton1.AutoSize = true;
			radioButton1.Location = new System.Drawing.Point(399, 123);
			radioButton1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
			radioButton1.Name = "radioButton1";
			radioButton1.Size = new System.Drawing.Size(69, 22);
			radioButton1.TabIndex = 11;
			radioButton1.Text = "插入";
			radioButton1.UseVisualStyleBackColor = true;
			radioButton1.Visible = false;
			base.AutoScaleDimensions = new System.Drawing.SizeF(9f, 18f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(561, 226);
			base.Controls.Add(radioButton1);
			base.Controls.Add(topBindRadioBtn);
			base.Controls.Add(checkBox1);
			base.Controls.Add(txtSelectDir);
			base.Controls.Add(txtFileName);
			base.Controls.Add(label2);
			base.Controls.Add(label1);
			base.Controls.Add(panel1);
			base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			base.Icon = (System.Drawing.Icon)componentResourceManager.GetObject("$this.Icon");
			base.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = "FrmExportFileName";
			base.Text = "导出文件";
			panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)txtSelectDir.Properties).EndInit();
			base.ResumeLayout(false);
			PerformLayout();
		}

		/// <summary>
		/// Set in the constructor and used both to read and to write the saved folder.
		/// </summary>
		private string settingName;

		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.Panel panel1;

		private System.Windows.Forms.Button btnOK;

		private System.Windows.Forms.Button btnCancel;

		private System.Windows.Forms.Label label1;

		private System.Windows.Forms.Label label2;

		private System.Windows.Forms.TextBox txtFileName;

		/// <summary>
		/// Internal rather than private, so other code in the assembly can reach this editor.
		/// </summary>
		internal DevExpress.XtraEditors.ButtonEdit txtSelectDir;

		private System.Windows.Forms.CheckBox checkBox1;

		private System.Windows.Forms.RadioButton topBindRadioBtn;

		private System.Windows.Forms.RadioButton radioButton1;
	}
}
