namespace SYNEVAN.FenraDex.Forms
{
    partial class EZGridViewPanel
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private DevExpress.XtraGrid.GridControl gridControl;
        private DevExpress.XtraGrid.Views.BandedGrid.BandedGridView bandedGridView;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton btnAdd;
        private System.Windows.Forms.ToolStripButton btnDel;
        private System.Windows.Forms.ToolStripButton btnDownload;
        private System.Windows.Forms.ToolStripButton btnSearch;
        private System.Windows.Forms.ToolStripButton btnWorkflow;
        private System.Windows.Forms.ToolStripButton btnEdit;
        private System.Windows.Forms.Panel checkPanel;
        private System.Windows.Forms.Button btnCheckAll;
        private System.Windows.Forms.Button btnCheckCurr;
        private System.Windows.Forms.Button btnReverseCheck;
    }
}
