/*
 * Lists, in a three-column details view, every .shx file found directly in each directory returned
 * by DwgHelper.GetCadFontDirPaths, with its file name, whether DwgHelper.CheckIsBigFont accepts
 * it, and its directory; the button only cancels and closes.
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
    /// 字体库：CAD字体目录中的字体文件
    /// </summary>
    public partial class FrmZTK : BaseForm
    {
        public FrmZTK()
        {
            InitializeComponent();
            lvFonts.Columns.Add("字体文件", 200);
            lvFonts.Columns.Add("类型", 80);
            lvFonts.Columns.Add("目录", 300);
            foreach (string dir in DwgHelper.GetCadFontDirPaths())
            {
                // A missing directory is skipped, so it adds no rows instead of throwing from
                // Directory.GetFiles.
                if (!Directory.Exists(dir))
                    continue;
                // Only the top level is searched, and a directory returned twice lists its files
                // twice.
                foreach (string file in Directory.GetFiles(dir, "*.shx"))
                {
                    ListViewItem item = new ListViewItem(Path.GetFileName(file));
                    item.SubItems.Add(DwgHelper.CheckIsBigFont(file) ? "大字体" : "字体");
                    item.SubItems.Add(dir);
                    lvFonts.Items.Add(item);
                }
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
