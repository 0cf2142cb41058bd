/*
 * Shows a confirmation dialog that lists font files flagged in a drawing and asks whether to go on
 * with an action. The constructor relabels and resizes the OK button to match the action text,
 * picks one of two prompts by typeNum, and fills the list. The two buttons only set DialogResult
 * and close, so the caller reads that result to decide whether to continue.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Forms.RNRule
{
    /// <summary>
    /// 导入图纸时提示字体问题
    /// </summary>
    public partial class FrmTextStyleMsg2 : BaseForm
    {
        /// <param name="actionText">操作名称（确定按钮文字）</param>
        /// <param name="typeNum">11：图纸含错误字体；其他：图纸字样设置选项</param>
        /// <param name="dwgFilePath">图纸文件</param>
        /// <param name="files">有问题的字体文件</param>
        public FrmTextStyleMsg2(string actionText, int typeNum, string dwgFilePath, List<string> files)
        {
            InitializeComponent();
            btnOK.Text = actionText;
            // The width never drops below the designer width. It grows to the measured text plus
            // 16 pixels of padding, e.g. text measuring 90 on a 75-wide button gives 106.
            btnOK.Width = Math.Max(btnOK.Width, TextRenderer.MeasureText(actionText, btnOK.Font).Width + 16);
            // Must run after the resize, so the button's right edge stays 6 pixels left of Cancel
            // however wide the button became.
            btnOK.Left = btnCancel.Left - btnOK.Width - 6;
            // Only 11 selects the bad-font prompt; any other value gets the non-conforming-fonts
            // prompt. Both show just the file name, not its folder.
            labTip.Text = typeNum == 11
                ? string.Format("图纸“{0}”含有错误的字体，是否继续{1}？", System.IO.Path.GetFileName(dwgFilePath), actionText)
                : string.Format("图纸“{0}”用到的以下字体不符合要求，是否继续{1}？", System.IO.Path.GetFileName(dwgFilePath), actionText);
            // files must not be null, since foreach on null throws; an empty list leaves the list
            // box empty.
            foreach (string file in files)
                lstFiles.Items.Add(file);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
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
