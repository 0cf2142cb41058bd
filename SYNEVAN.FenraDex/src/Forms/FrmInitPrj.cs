/*
 * Lets the user choose the local initialization folder, starting from the saved path or the
 * default path when none is saved. The folder picker opens on the current text. On OK, a non-empty
 * path is created on disk and stored in config, but only when the form was built with savePath
 * true, as the parameterless constructor does.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 选择项目文件的本地初始化目录
    /// </summary>
    public partial class FrmInitPrj : BaseForm
    {
        /// <summary>
        /// When false, OK only closes with DialogResult.OK and leaves the path in txtInitPath
        /// without creating or storing it.
        /// </summary>
        private readonly bool m_SavePath;

        public FrmInitPrj() : this(true)
        {
        }

        /// <param name="savePath">确定时保存为本机的初始化目录</param>
        public FrmInitPrj(bool savePath)
        {
            InitializeComponent();
            m_SavePath = savePath;
            // The checkbox stays hidden in this form, whichever constructor is used.
            AutoDownload.Visible = false;
            string path = BIMConfig.GetFenraDexInitPath();
            txtInitPath.Text = string.IsNullOrEmpty(path) ? BIMConfig.GetDefaultInitPath() : path;
        }

        private void btnSelectPath_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                dlg.SelectedPath = txtInitPath.Text;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    txtInitPath.Text = dlg.SelectedPath;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            string path = txtInitPath.Text.Trim();
            if (path.Length == 0)
            {
                BIMHelper.ShowMessage(this, "请选择初始化目录！");
                return;
            }
            if (m_SavePath)
            {
                // CreateDirectory also creates missing parent folders and does nothing if the
                // folder exists. It runs before the path is saved, so the stored path exists on
                // disk.
                System.IO.Directory.CreateDirectory(path);
                BIMConfig.SetFenraDexInitPath(path);
            }
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
