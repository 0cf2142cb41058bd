/*
 * Opens a maximized window whose ActiveX control compares two drawing files, and can delete both
 * files when the window closes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.IO;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 图纸比较：两个版本的图纸交给比较控件
    /// </summary>
    public partial class FrmDwgCompare : BaseForm
    {
        private readonly string m_CompareFile;
        private readonly string m_BaseFile;
        private readonly bool m_AutoDelete;

        /// <summary>
        /// The two-argument form never deletes the files.
        /// </summary>
        public FrmDwgCompare(string compareFile, string baseFile) : this(compareFile, baseFile, false)
        {
        }

        /// <param name="compareFile">比较的版本</param>
        /// <param name="baseFile">基准版本</param>
        /// <param name="autoDelete">关闭窗口时删除这两个（临时）文件</param>
        public FrmDwgCompare(string compareFile, string baseFile, bool autoDelete)
        {
            m_CompareFile = compareFile;
            m_BaseFile = baseFile;
            m_AutoDelete = autoDelete;
            InitializeComponent();
            // The title shows file names only, for example "a.dwg ↔ b.dwg" after the prefix.
            this.Text = "图纸比较：" + Path.GetFileName(compareFile) + " ↔ " + Path.GetFileName(baseFile);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // This runs when the form is first shown, after InitializeComponent has created the
            // control, rather than in the constructor.
            axCompareDWGX.CompareDWGFiles(m_CompareFile, m_BaseFile);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            if (m_AutoDelete)
            {
                // Each file has its own try, so a failure deleting the first still lets the second
                // be deleted. Errors are only logged.
                foreach (string file in new string[] { m_CompareFile, m_BaseFile })
                {
                    try
                    {
                        if (File.Exists(file))
                            File.Delete(file);
                    }
                    catch (Exception ex)
                    {
                        Log.Write(ex);
                    }
                }
            }
        }
    }
}
