/*
 * Lets the user pick a replacement SHX font for a text style whose font is missing. The
 * constructor fills the list from the CAD font folders, keeping only files whose big-font flag
 * matches the one requested.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.IO;
using SYNEVAN.FenraDex.Forms;
using SYNEVAN.FenraDex.CADExt;

namespace SYNEVAN.FenraDex.CADExt.Forms
{
    /// <summary>
    /// 为缺少字体的文字样式选择替换的字体文件
    /// </summary>
    public partial class FrmSelectTextStyle : BaseForm
    {
        public FrmSelectTextStyle(string styleName, string fontName, bool isBigFont)
        {
            InitializeComponent();
            labTip.Text = string.Format("文字样式“{0}”的{1}“{2}”不存在，请选择替换的字体：", styleName, isBigFont ? "大字体" : "字体", fontName);
            foreach (string dir in DwgHelper.GetCadFontDirPaths())
            {
                // Folders that do not exist are skipped, so GetFiles is never called on a missing
                // path.
                if (!Directory.Exists(dir))
                    continue;
                foreach (string file in Directory.GetFiles(dir, "*.shx"))
                {
                    // Duplicates are judged by file name alone, so a font found in several folders
                    // is listed once.
                    if (DwgHelper.CheckIsBigFont(file) == isBigFont && !lstFonts.Items.Contains(Path.GetFileName(file)))
                        lstFonts.Items.Add(Path.GetFileName(file));
                }
            }
        }

        /// <summary>
        /// 选择的字体文件
        /// </summary>
        public string GetSelectedSHXName()
        {
            // This is null when nothing is selected. Both getters return the same item, which
            // already matches the requested font kind.
            return lstFonts.SelectedItem as string;
        }

        /// <summary>
        /// 选择的大字体文件
        /// </summary>
        public string GetSelectedBigName()
        {
            return lstFonts.SelectedItem as string;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (lstFonts.SelectedItem == null)
            {
                BIMHelper.ShowMessage(this, "请选择字体！");
                return;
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
