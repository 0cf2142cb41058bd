using System;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AutoCAD.Interop.Common;

using AutocadSystem = Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Runtime;
using AcadApplication = Autodesk.AutoCAD.ApplicationServices.Application;
using System.IO;
using System.ComponentModel;
using System.Runtime.Remoting;
using System.Web.UI;

using ErrorStatus = Autodesk.AutoCAD.Runtime.ErrorStatus;
using DevExpress.XtraEditors;
using SYNEVAN.Core;
using System.Drawing.Drawing2D;
using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    public partial class BIMDesignPanel : System.Windows.Forms.UserControl
    {
        static BIMDesignPanel()
        {
            s_Instance = null;
            ddj = new object();
            ddp = new object();
            ddr = null;
        }

        private void OnRefreshRequested(object sender, EventArgs e)
        {
            dhz();
        }
        private void _vbForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            dds.Dispose();
            // Cleared after disposal so the disposed object is not reached through this field
            // again.
            dds = null;
        }
        /// <summary>
        /// Child nodes are built only when a node is about to expand, so large catalogues need not
        /// be loaded up front. Exceptions are logged rather than rethrown, so a failing load leaves
        /// the node as it was instead of raising an error out of the tree's event.
        /// </summary>
        private void CatalogTreeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            try
            {
                CreateChildCatalogTreeView(e.Node, e, false, false, false, true, e.Action);
            }
            catch (System.Exception ex)
            {
                Log.Write(ex);
            }
        }
        #region 自动生成代码
        /// <summary>
        /// Image keys and indexes set here are referenced by tree nodes, so reordering them changes
        /// node icons.
        /// </summary>
        private void InitializeComponent()
        {
            this.ddz = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BIMDesignPanel));
            this.CatalogTreeView = new System.Windows.Forms.TreeView();
            this.deb = new System.Windows.Forms.ImageList(this.ddz);
            this.den = new System.Windows.Forms.ImageList(this.ddz);
            this.dea = new System.Windows.Forms.ContextMenuStrip(this.ddz);
            this.FileContextMenu = new System.Windows.Forms.ContextMenuStrip(this.ddz);
            this.dec = new System.Windows.Forms.ContextMenuStrip(this.ddz);
            this.dee = new System.Windows.Forms.ToolStripMenuItem();
            this.der = new System.Windows.Forms.ToolStripSeparator();
            this.def = new System.Windows.Forms.ToolStripMenuItem();
            this.ded = new System.Windows.Forms.ContextMenuStrip(this.ddz);
            this.deg = new System.Windows.Forms.ToolStripMenuItem();
            this.deh = new System.Windows.Forms.ToolStripMenuItem();
            this.dej = new System.Windows.Forms.ToolStripSeparator();
            this.dei = new System.Windows.Forms.ToolStripMenuItem();
            this.dek = new System.Windows.Forms.ContextMenuStrip(this.ddz);
            this.del = new System.Windows.Forms.ToolStripMenuItem();
            this.dem = new System.Windows.Forms.ContextMenuStrip(this.ddz);
            this.dex = new System.Windows.Forms.ToolStripMenuItem();
            this.det = new System.Windows.Forms.ToolStripMenuItem();
            this.dey = new System.Windows.Forms.ToolStripSeparator();
            this.deq = new System.Windows.Forms.ToolStripMenuItem();
            this.dew = new System.Windows.Forms.ToolStripMenuItem();
            this.dez = new System.Windows.Forms.ToolStripSeparator();
            this.des = new System.Windows.Forms.ToolStripMenuItem();
            this.deo = new System.Windows.Forms.ToolTip(this.ddz);
            this.dep = new System.Windows.Forms.ImageList(this.ddz);
            this.deu = new System.Windows.Forms.ToolTip(this.ddz);
            this.PrjName = new DevExpress.XtraEditors.ButtonEdit();
            this.dev = new System.Windows.Forms.Panel();
            this.dff = new System.Windows.Forms.Panel();
            this.dfh = new System.Windows.Forms.Panel();
            this.dfk = new System.Windows.Forms.LinkLabel();
            this.dfj = new System.Windows.Forms.ProgressBar();
            this.dfg = new System.Windows.Forms.LinkLabel();
            this.dfa = new System.Windows.Forms.LinkLabel();
            this.dfb = new System.Windows.Forms.ContextMenuStrip(this.ddz);
            this.dfc = new System.Windows.Forms.ToolStripMenuItem();
            this.dfd = new System.Windows.Forms.ToolStripMenuItem();
            this.dfe = new System.Windows.Forms.ToolStripMenuItem();
            this.dfi = new System.Windows.Forms.ToolTip(this.ddz);
            this.dec.SuspendLayout();
            this.ded.SuspendLayout();
            this.dek.SuspendLayout();
            this.dem.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.PrjName.Properties)).BeginInit();
            this.dev.SuspendLayout();
            this.dff.SuspendLayout();
            this.dfh.SuspendLayout();
            this.dfb.SuspendLayout();
            this.SuspendLayout();
            // 
            // CatalogTreeView
            // 
            this.CatalogTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CatalogTreeView.ImageKey = "Closed.ico";
            this.CatalogTreeView.ImageList = this.deb;
            this.CatalogTreeView.Location = new System.Drawing.Point(0, 31);
            this.CatalogTreeView.Margin = new System.Windows.Forms.Padding(4);
            this.CatalogTreeView.Name = "CatalogTreeView";
            this.CatalogTreeView.SelectedImageIndex = 0;
            this.CatalogTreeView.ShowNodeToolTips = true;
            this.CatalogTreeView.Size = new System.Drawing.Size(450, 448);
            this.CatalogTreeView.StateImageList = this.den;
            this.CatalogTreeView.TabIndex = 0;
            // 
            // deb
            // 
            this.deb.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ImageList.ImageStream")));
            this.deb.TransparentColor = System.Drawing.Color.Empty;
            this.deb.Images.SetKeyName(0, "Closed.ico");
            this.deb.Images.SetKeyName(1, "Open.ico");
            this.deb.Images.SetKeyName(2, "Folder2.ico");
            this.deb.Images.SetKeyName(3, "File.ico");
            this.deb.Images.SetKeyName(4, "CatalogTree2.ico");
            // 
            // den
            // 
            this.den.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("FileStateImageList.ImageStream")));
            this.den.TransparentColor = System.Drawing.Color.Transparent;
            this.den.Images.SetKeyName(0, "");
            this.den.Images.SetKeyName(1, "cache.ico");
            this.den.Images.SetKeyName(2, "closeCache.ico");
            this.den.Images.SetKeyName(3, "NewCache.ico");
            this.den.Images.SetKeyName(4, "NewFile.ico");
            this.den.Images.SetKeyName(5, "choosedFile.ico");
            this.den.Images.SetKeyName(6, "opened.ico");
            // 
            // dea
            // 
            this.dea.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.dea.Name = "CreateTreeContextMenu";
            this.dea.Size = new System.Drawing.Size(61, 4);
            this.dea.Opening += new System.ComponentModel.CancelEventHandler(this.dil);
            // 
            // FileContextMenu
            // 
            this.FileContextMenu.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.FileContextMenu.Name = "FileContextMenu";
            this.FileContextMenu.ShowCheckMargin = true;
            this.FileContextMenu.ShowImageMargin = false;
            this.FileContextMenu.ShowItemToolTips = false;
            this.FileContextMenu.Size = new System.Drawing.Size(61, 4);
            this.FileContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.dij);
            // 
            // dec
            // 
            this.dec.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.dec.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.dee,
            this.der,
            this.def});
            this.dec.Name = "DirectoryContextMenuStrip";
            this.dec.ShowItemToolTips = false;
            this.dec.Size = new System.Drawing.Size(117, 70);
            // 
            // dee
            // 
            this.dee.Name = "RefreshDirectoryMenuItem";
            this.dee.Size = new System.Drawing.Size(116, 30);
            this.dee.Text = "刷新";
            this.dee.Click += new System.EventHandler(this.dha);
            // 
            // der
            // 
            this.der.Name = "s1";
            this.der.Size = new System.Drawing.Size(113, 6);
            // 
            // def
            // 
            this.def.Name = "DeleteDirectoryMenuItem";
            this.def.Size = new System.Drawing.Size(116, 30);
            this.def.Text = "删除";
            this.def.Click += new System.EventHandler(this.dhe);
            // 
            // ded
            // 
            this.ded.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.ded.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deg,
            this.deh,
            this.dej,
            this.dei});
            this.ded.Name = "contextMenuStrip1";
            this.ded.ShowCheckMargin = true;
            this.ded.ShowImageMargin = false;
            this.ded.ShowItemToolTips = false;
            this.ded.Size = new System.Drawing.Size(117, 100);
            // 
            // deg
            // 
            this.deg.Name = "NewDirectoryMenuItem";
            this.deg.Size = new System.Drawing.Size(116, 30);
            this.deg.Text = "新建";
            this.deg.Click += new System.EventHandler(this.dhc);
            // 
            // deh
            // 
            this.deh.Name = "RenameDirectoryMenuItem";
            this.deh.Size = new System.Drawing.Size(116, 30);
            this.deh.Text = "重命名";
            this.deh.Click += new System.EventHandler(this.dhf);
            // 
            // dej
            // 
            this.dej.Name = "toolStripSeparator5";
            this.dej.Size = new System.Drawing.Size(113, 6);
            // 
            // dei
            // 
            this.dei.Name = "DirectoryPropertyMenuItem";
            this.dei.Size = new System.Drawing.Size(116, 30);
            this.dei.Text = "属性";
            this.dei.Click += new System.EventHandler(this.dhd);
            // 
            // dek
            // 
            this.dek.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.dek.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.del});
            this.dek.Name = "FileContextMenu";
            this.dek.ShowItemToolTips = false;
            this.dek.Size = new System.Drawing.Size(117, 34);
            // 
            // del
            // 
            this.del.Name = "DelteFileMenuItem";
            this.del.Size = new System.Drawing.Size(116, 30);
            this.del.Text = "删除";
            this.del.Click += new System.EventHandler(this.dgz);
            // 
            // dem
            // 
            this.dem.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.dem.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.dex,
            this.det,
            this.dey,
            this.deq,
            this.dew,
            this.dez,
            this.des});
            this.dem.Name = "contextMenuStrip1";
            this.dem.Size = new System.Drawing.Size(207, 166);
            this.dem.Opening += new System.ComponentModel.CancelEventHandler(this.dhl);
            // 
            // dex
            // 
            this.dex.Name = "ExportFileMenuItem";
            this.dex.Size = new System.Drawing.Size(206, 30);
            this.dex.Text = "导出所选";
            this.dex.Click += new System.EventHandler(this.djc);
            // 
            // det
            // 
            this.det.Name = "DeleteSelectionsMenuItem";
            this.det.Size = new System.Drawing.Size(206, 30);
            this.det.Text = "删除所选";
            this.det.Click += new System.EventHandler(this.dho);
            // 
            // dey
            // 
            this.dey.Name = "toolStripSeparator1";
            this.dey.Size = new System.Drawing.Size(203, 6);
            // 
            // deq
            // 
            this.deq.Name = "PasteDirectoryMenuItem";
            this.deq.Size = new System.Drawing.Size(206, 30);
            this.deq.Text = "粘贴";
            this.deq.Click += new System.EventHandler(this.dhi);
            // 
            // dew
            // 
            this.dew.Name = "MergeFileMenuItem";
            this.dew.Size = new System.Drawing.Size(206, 30);
            this.dew.Text = "合并文件";
            this.dew.Click += new System.EventHandler(this.dhk);
            // 
            // dez
            // 
            this.dez.Name = "toolStripSeparator2";
            this.dez.Size = new System.Drawing.Size(203, 6);
            // 
            // des
            // 
            this.des.Name = "CopyDirectoryMenuItem";
            this.des.Size = new System.Drawing.Size(206, 30);
            this.des.Text = "复制";
            this.des.Click += new System.EventHandler(this.dhn);
            // 
            // deo
            // 
            this.deo.UseAnimation = false;
            this.deo.UseFading = false;
            // 
            // dep
            // 
            this.dep.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("CheckBoxImageList.ImageStream")));
            this.dep.TransparentColor = System.Drawing.Color.Transparent;
            this.dep.Images.SetKeyName(0, "checknull.ICO");
            this.dep.Images.SetKeyName(1, "notcheckdged1.ico");
            this.dep.Images.SetKeyName(2, "notcheckdged2.ico");
            this.dep.Images.SetKeyName(3, "notcheckdged3.ico");
            this.dep.Images.SetKeyName(4, "checUpdated.ico");
            this.dep.Images.SetKeyName(5, "not0checkdged.ico");
            this.dep.Images.SetKeyName(6, "not1checkdged.ico");
            this.dep.Images.SetKeyName(7, "not2checkdged.ico");
            this.dep.Images.SetKeyName(8, "not3checkdged.ico");
            this.dep.Images.SetKeyName(9, "not4checkdged.ico");
            this.dep.Images.SetKeyName(10, "not5checkdged.ico");
            this.dep.Images.SetKeyName(11, "not6checkdged.ico");
            this.dep.Images.SetKeyName(12, "not7checkdged.ico");
            this.dep.Images.SetKeyName(13, "not8checkdged.ico");
            this.dep.Images.SetKeyName(14, "not9checkdged.ico");
            this.dep.Images.SetKeyName(15, "checked0.ico");
            this.dep.Images.SetKeyName(16, "checked1.ico");
            this.dep.Images.SetKeyName(17, "checked2.ico");
            this.dep.Images.SetKeyName(18, "checked3.ico");
            this.dep.Images.SetKeyName(19, "checked4.ico");
            this.dep.Images.SetKeyName(20, "checked5.ico");
            // 
            // PrjName
            // 
            this.PrjName.Dock = System.Windows.Forms.DockStyle.Top;
            this.PrjName.Label = "";
            this.PrjName.LabelControl.Location = new System.Drawing.Point(-2, 2);
            this.PrjName.LabelControl.Margin = new System.Windows.Forms.Padding(4);
            this.PrjName.LabelControl.Name = "";
            this.PrjName.LabelControl.Size = new System.Drawing.Size(0, 22);
            this.PrjName.LabelControl.TabIndex = 3;
            this.PrjName.Location = new System.Drawing.Point(0, 0);
            this.PrjName.Margin = new System.Windows.Forms.Padding(4);
            this.PrjName.Name = "txtItemName";
            this.PrjName.Properties.Appearance.BackColor = System.Drawing.Color.White;
            this.PrjName.Properties.Appearance.Options.UseBackColor = true;
            this.PrjName.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, DevExpress.Utils.HorzAlignment.Center, null)});
            this.PrjName.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.PrjName.Properties.LookAndFeel.UseWindowsXPTheme = true;
            this.PrjName.Properties.NullText = "项目";
            this.PrjName.Properties.ReadOnly = true;
            this.PrjName.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.PrjName.Size = new System.Drawing.Size(450, 31);
            this.PrjName.TabIndex = 7;
            this.PrjName.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.diq);
            this.PrjName.TextChanged += new System.EventHandler(this.dip);
            // 
            // dev
            // 
            this.dev.Controls.Add(this.dff);
            this.dev.Controls.Add(this.dfa);
            this.dev.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.dev.Location = new System.Drawing.Point(0, 479);
            this.dev.Margin = new System.Windows.Forms.Padding(4);
            this.dev.Name = "panel1";
            this.dev.Padding = new System.Windows.Forms.Padding(2);
            this.dev.Size = new System.Drawing.Size(450, 45);
            this.dev.TabIndex = 8;
            // 
            // dff
            // 
            this.dff.Controls.Add(this.dfh);
            this.dff.Controls.Add(this.dfg);
            this.dff.Dock = System.Windows.Forms.DockStyle.Left;
            this.dff.Location = new System.Drawing.Point(2, 2);
            this.dff.Margin = new System.Windows.Forms.Padding(4);
            this.dff.Name = "panel3";
            this.dff.Padding = new System.Windows.Forms.Padding(2);
            this.dff.Size = new System.Drawing.Size(195, 41);
            this.dff.TabIndex = 4;
            // 
            // dfh
            // 
            this.dfh.Controls.Add(this.dfk);
            this.dfh.Controls.Add(this.dfj);
            this.dfh.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dfh.Location = new System.Drawing.Point(86, 2);
            this.dfh.Margin = new System.Windows.Forms.Padding(4);
            this.dfh.Name = "panel4";
            this.dfh.Padding = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.dfh.Size = new System.Drawing.Size(107, 37);
            this.dfh.TabIndex = 3;
            this.dfh.Visible = false;
            // 
            // dfk
            // 
            this.dfk.Cursor = System.Windows.Forms.Cursors.Hand;
            this.dfk.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dfk.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.dfk.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.dfk.LinkColor = System.Drawing.SystemColors.WindowText;
            this.dfk.Location = new System.Drawing.Point(0, 12);
            this.dfk.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.dfk.Name = "linkLabel1";
            this.dfk.Size = new System.Drawing.Size(107, 25);
            this.dfk.TabIndex = 3;
            this.dfk.TabStop = true;
            this.dfk.Tag = "";
            this.dfk.Text = "正在计算...";
            this.dfk.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // dfj
            // 
            this.dfj.Cursor = System.Windows.Forms.Cursors.Hand;
            this.dfj.Dock = System.Windows.Forms.DockStyle.Top;
            this.dfj.Location = new System.Drawing.Point(0, 3);
            this.dfj.Margin = new System.Windows.Forms.Padding(0);
            this.dfj.MarqueeAnimationSpeed = 20;
            this.dfj.MaximumSize = new System.Drawing.Size(150, 15);
            this.dfj.Name = "progressBar";
            this.dfj.Size = new System.Drawing.Size(107, 9);
            this.dfj.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.dfj.TabIndex = 0;
            this.dfj.Click += new System.EventHandler(this.djt);
            // 
            // dfg
            // 
            this.dfg.Cursor = System.Windows.Forms.Cursors.Hand;
            this.dfg.Dock = System.Windows.Forms.DockStyle.Left;
            this.dfg.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.dfg.Location = new System.Drawing.Point(2, 2);
            this.dfg.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.dfg.Name = "linkLabel3";
            this.dfg.Size = new System.Drawing.Size(84, 37);
            this.dfg.TabIndex = 2;
            this.dfg.TabStop = true;
            this.dfg.Text = "进度条";
            this.dfg.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.dfg.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.djr);
            this.dfg.MouseEnter += new System.EventHandler(this.djv);
            // 
            // dfa
            // 
            this.dfa.ContextMenuStrip = this.dfb;
            this.dfa.Dock = System.Windows.Forms.DockStyle.Right;
            this.dfa.LinkBehavior = System.Windows.Forms.LinkBehavior.NeverUnderline;
            this.dfa.LinkColor = System.Drawing.Color.Blue;
            this.dfa.Location = new System.Drawing.Point(404, 2);
            this.dfa.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.dfa.Name = "linkLabel4";
            this.dfa.Size = new System.Drawing.Size(44, 41);
            this.dfa.TabIndex = 3;
            this.dfa.TabStop = true;
            this.dfa.Text = "···";
            this.dfa.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.dfa.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.djm);
            // 
            // dfb
            // 
            this.dfb.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.dfb.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.dfc,
            this.dfd,
            this.dfe});
            this.dfb.Name = "contextMenuStrip2";
            this.dfb.ShowCheckMargin = true;
            this.dfb.ShowImageMargin = false;
            this.dfb.Size = new System.Drawing.Size(171, 94);
            this.dfb.Opening += new System.ComponentModel.CancelEventHandler(this.djn);
            // 
            // dfc
            // 
            this.dfc.Name = "RefreshCatalogMenuItem";
            this.dfc.Size = new System.Drawing.Size(170, 30);
            this.dfc.Text = "刷新";
            this.dfc.Click += new System.EventHandler(this.djo);
            // 
            // dfd
            // 
            this.dfd.Name = "NewDirMenuItem";
            this.dfd.Size = new System.Drawing.Size(170, 30);
            this.dfd.Text = "新建文件夹";
            this.dfd.Click += new System.EventHandler(this.djp);
            // 
            // dfe
            // 
            this.dfe.Name = "NewFileMenuItem";
            this.dfe.Size = new System.Drawing.Size(170, 30);
            this.dfe.Text = "新建图纸";
            this.dfe.Click += new System.EventHandler(this.djq);
            // 
            // BIMDesignPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.CatalogTreeView);
            this.Controls.Add(this.PrjName);
            this.Controls.Add(this.dev);
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "BIMDesignPanel";
            this.Size = new System.Drawing.Size(450, 524);
            this.dec.ResumeLayout(false);
            this.ded.ResumeLayout(false);
            this.dek.ResumeLayout(false);
            this.dem.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.PrjName.Properties)).EndInit();
            this.dev.ResumeLayout(false);
            this.dff.ResumeLayout(false);
            this.dfh.ResumeLayout(false);
            this.dfb.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
