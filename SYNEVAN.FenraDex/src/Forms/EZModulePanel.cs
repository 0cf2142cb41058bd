/*
 * Hosts one view for a module. The id overload looks up the module record, stores the id and
 * passes the first row to the DataRow overload. That overload clears the current children and
 * picks one child panel: disk-architecture modules first, then the TreeView display mode, then a
 * non-empty GridXml. Errors are logged and shown in a message instead of being thrown.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    public class EZModulePanel : UserControl
    {
        /// <summary>
        /// Set only by the id overload; loading a DataRow directly leaves it as it was.
        /// </summary>
        private string _moduleid;
        /// <summary>
        /// Replaced on each load with a non-null row, even when the load later fails.
        /// </summary>
        private DataRow _moduleinfo;
        private IContainer components = null;
        public EZModulePanel()
        {
            InitializeComponent();
            _moduleid = null;
            _moduleinfo = null;
        }
        /// <summary>
        /// If the lookup returns no rows, only the stored id changes and the current view stays on
        /// screen.
        /// </summary>
        public void LoadData(bool setprjvalues, string moduleid)
        {
            try
            {
                this.Refresh();
                this._moduleid = moduleid;
                DataSet ds = DataUtility.GetModuleInfo(moduleid);
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // When several rows match, only the first is used.
                    this._moduleinfo = ds.Tables[0].Rows[0];
                    LoadData(setprjvalues, this._moduleinfo);
                }
            }
            catch (Exception err)
            {
                Log.Write(err);
                BIMHelper.ShowMessage("加载模块失败：" + err.Message);
            }
        }
        /// <summary>
        /// A null row is ignored without a message, so the existing view remains.
        /// </summary>
        public void LoadData(bool setprjvalues, DataRow moduleinfo)
        {
            if (moduleinfo != null)
            {
                try
                {
                    this.Refresh();
                    this._moduleinfo = moduleinfo;
                    // Runs backwards so RemoveAt(i) never shifts a control that is still to be
                    // visited. Each removed view is disposed to release its window handle.
                    for (int i = this.Controls.Count - 1; i >= 0; i--)
                    {
                        Control oldView = this.Controls[i];
                        this.Controls.RemoveAt(i);
                        oldView.Dispose();
                    }
                    // A DBNull value gives an empty string, which fails the TreeView test and
                    // falls through to the GridXml check.
                    string displaymode = this._moduleinfo["DisplayMode"].ToString();
                    // Checked before DisplayMode, so a disk module set to TreeView still gets the
                    // disk panel, which never receives setprjvalues.
                    if (DiskService.IsDiskArchModule(moduleinfo))
                    {
                        EZDiskArchPanel diskArchPanel = new EZDiskArchPanel();
                        diskArchPanel.Dock = DockStyle.Fill;
                        // Each load adds a new docked child; earlier views are removed and
                        // disposed above, so only one view is shown in this panel.
                        this.Controls.Add(diskArchPanel);
                        BIMProjectPanel.SetBIMPanelBackColor(diskArchPanel);
                        diskArchPanel.Refresh();
                        diskArchPanel.LoadData(_moduleinfo);
                    }
                    else if (displaymode.Equals("TreeView", StringComparison.OrdinalIgnoreCase))
                    {
                        EZTreeViewPanel treeViewPanel = new EZTreeViewPanel();
                        treeViewPanel.Dock = DockStyle.Fill;
                        this.Controls.Add(treeViewPanel);
                        BIMProjectPanel.SetBIMPanelBackColor(treeViewPanel);
                        treeViewPanel.Refresh();
                        treeViewPanel.SetPrjValues = setprjvalues;
                        treeViewPanel.LoadData(this._moduleinfo);
                    }
                    else if (moduleinfo["GridXml"].ToString().Trim().Length > 0)
                    {
                        EZGridViewPanel gridViewPanel = new EZGridViewPanel();
                        gridViewPanel.Dock = DockStyle.Fill;
                        this.Controls.Add(gridViewPanel);
                        BIMProjectPanel.SetBIMPanelBackColor(gridViewPanel);
                        gridViewPanel.Refresh();
                        gridViewPanel.SetPrjValues = setprjvalues;
                        gridViewPanel.LoadData(this._moduleinfo);
                    }
                }
                catch (Exception err)
                {
                    Log.Write(err);
                    BIMHelper.ShowMessage("加载模块失败：" + err.Message);
                }
            }
        }
        /// <summary>
        /// Child views added by LoadData are disposed by the base call along with the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "EZModulePanel";
            this.Size = new Size(242, 408);
            this.ResumeLayout(false);
        }
    }
}
