/*
 * A window filled by an internal Browser control that callers in the same assembly navigate.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 内嵌网页浏览窗口
    /// </summary>
    public partial class FrmWebBrowser : BaseForm
    {
        public FrmWebBrowser()
        {
            InitializeComponent();
            Browser.ScriptErrorsSuppressed = true;
        }

        /// <summary>
        /// Chains to the default constructor, so script errors stay suppressed.
        /// </summary>
        public FrmWebBrowser(string title) : this()
        {
            this.Text = title;
        }
    }
}
