/*
 * Hosts one check-point control in designer mode and keeps the open window in the static Instance
 * so other code can reach it. Data loading is handed to the embedded control, with this form
 * passed as its owner.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms.ECheck
{
    /// <summary>
    /// 设计人的批注窗口（同时只有一个）
    /// </summary>
    public partial class FrmDesigner : BaseForm
    {
        /// <summary>
        /// 当前打开的窗口
        /// </summary>
        public static FrmDesigner Instance;

        private readonly UCCheckPoint ucCheckPoint = new UCCheckPoint();

        public FrmDesigner()
        {
            InitializeComponent();
            labWarning.ForeColor = System.Drawing.Color.Red;
            ucCheckPoint.IsDesigner = true;
            ucCheckPoint.Dock = DockStyle.Fill;
            pnlCheckPoint.Controls.Add(ucCheckPoint);
            // Set last, so Instance only points at a fully built window; opening a new window
            // replaces the reference.
            Instance = this;
        }

        /// <summary>
        /// 校审点是否已加载
        /// </summary>
        public bool IsLoad
        {
            get { return ucCheckPoint.IsLoad; }
        }

        public void ShowWarningMessage(bool show)
        {
            labWarning.Visible = show;
        }

        public void LoadData(DataRow wfTask, bool isClosed, string dwgfile, int fileid, string blockName, string filename, string layerName, int realTimeCheckFlag)
        {
            ucCheckPoint.LoadData(this, wfTask, isClosed, dwgfile, fileid, blockName, filename, layerName, realTimeCheckFlag);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Cleared only when it still points here, so closing an older window does not drop a
            // newer one.
            if (Instance == this)
                Instance = null;
            base.OnFormClosed(e);
        }
    }
}
