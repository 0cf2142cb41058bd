/*
 * A dialog for entering SOP values against a catalog tree node. The caller passes the node and SOP
 * settings to the constructor, then calls LoadData, which has BIMHelper build the input grid
 * inside pnl_content. After the dialog closes with OK, GetSOPValues and GetSheetClassCode read the
 * entered data back from that same panel. OK validates the panel before closing, and Cancel closes
 * with no checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using SYNEVAN.ColleagueUI.GeneratePlanFrame;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 选择SOP分类页面
    /// </summary>
    public class FrmSelectSop : BaseForm
    {
        private string _SOPDATAID;
        private string _SOPCHECKED;
        private string _MYNODETYPE;
        private string _FLOW_DATAID;
        private TreeNode _CATALOGNODE;
        private IContainer components;
        private Panel pnl_foot;
        private Button btn_cancel;
        private Button btn_ok;
        private Panel pnl_content;

        public FrmSelectSop(TreeNode catalogNode, string sopdataid, string sopchecked, string mynodetype, string flow_dataid)
        {
            this.InitializeComponent();
            //
            this._SOPDATAID = null;
            this._SOPCHECKED = null;
            this._MYNODETYPE = null;
            this._FLOW_DATAID = null;
            this._CATALOGNODE = null;
            //
            this._SOPDATAID = sopdataid;
            this._SOPCHECKED = sopchecked;
            this._MYNODETYPE = mynodetype;
            this._CATALOGNODE = catalogNode;
            this._FLOW_DATAID = flow_dataid;
        }

        public bool LoadData()
        {
            int eStageID = BIMHelper.GetTaskId(_CATALOGNODE);
            // The node's Tag must be a DesignNodeTag, since the cast result is dereferenced on the
            // next line without a null check.
            var dNodeTag = this._CATALOGNODE.Tag as BIMDesignPanel.DesignNodeTag;
            //初始化VGrid
            int eRet = BIMHelper.InitSOPVGrid(this._SOPDATAID, dNodeTag.GetCatalogID(), this.pnl_content, eStageID, true, this._MYNODETYPE, this._SOPCHECKED == LangItem.YES, this._FLOW_DATAID, false);
            // A zero grid result, an SOP not already checked, and SopRequired together trigger an
            // automatic OK. The method returns false when that closes the dialog with OK, telling
            // the caller not to show it, and true otherwise.
            if (eRet == 0 && this._SOPCHECKED != LangItem.YES && BIMConfig.SopRequired)
            {
                //要求必填SOP信息则自动关闭
                this._SOPCHECKED = LangItem.NO;
                // The sender and event arguments are unused by the handler, so null is passed for
                // both.
                this.btn_ok_Click(null, null);
                return this.DialogResult != DialogResult.OK;
            }
            else
                return true;
        }

        public List<string> GetSOPValues()
        {
            return BIMHelper.GetSOPValues(this.pnl_content, false);
        }

        public string GetSheetClassCode()
        {
            return BIMHelper.GetSheetClassCode(this.pnl_content);
        }

        private void btn_ok_Click(object sender, EventArgs e)
        {
            // Validation is stricter when the SOP is marked YES. If it fails, the dialog stays
            // open and DialogResult keeps its current value.
            if (!BIMHelper.CheckSopValues(this.pnl_content, this._SOPCHECKED == LangItem.YES, true))
            {
                return;
            }

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btn_cancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on explicit disposal, not during finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSelectSop));
            this.pnl_foot = new System.Windows.Forms.Panel();
            this.btn_cancel = new System.Windows.Forms.Button();
            this.btn_ok = new System.Windows.Forms.Button();
            this.pnl_content = new System.Windows.Forms.Panel();
            this.pnl_foot.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnl_foot
            // 
            this.pnl_foot.Controls.Add(this.btn_cancel);
            this.pnl_foot.Controls.Add(this.btn_ok);
            this.pnl_foot.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnl_foot.Location = new System.Drawing.Point(0, 496);
            this.pnl_foot.Margin = new System.Windows.Forms.Padding(4);
            this.pnl_foot.Name = "pnl_foot";
            this.pnl_foot.Size = new System.Drawing.Size(1041, 60);
            this.pnl_foot.TabIndex = 0;
            // 
            // btn_cancel
            // 
            this.btn_cancel.Location = new System.Drawing.Point(573, 12);
            this.btn_cancel.Margin = new System.Windows.Forms.Padding(4);
            this.btn_cancel.Name = "btn_cancel";
            this.btn_cancel.Size = new System.Drawing.Size(112, 39);
            this.btn_cancel.TabIndex = 1;
            this.btn_cancel.Text = "取消";
            this.btn_cancel.UseVisualStyleBackColor = true;
            this.btn_cancel.Click += new System.EventHandler(this.btn_cancel_Click);
            // 
            // btn_ok
            // 
            this.btn_ok.Location = new System.Drawing.Point(369, 12);
            this.btn_ok.Margin = new System.Windows.Forms.Padding(4);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new System.Drawing.Size(112, 39);
            this.btn_ok.TabIndex = 0;
            this.btn_ok.Text = "确定";
            this.btn_ok.UseVisualStyleBackColor = true;
            this.btn_ok.Click += new System.EventHandler(this.btn_ok_Click);
            // 
            // pnl_content
            // 
            this.pnl_content.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnl_content.Location = new System.Drawing.Point(0, 0);
            this.pnl_content.Margin = new System.Windows.Forms.Padding(4);
            this.pnl_content.Name = "pnl_content";
            this.pnl_content.Padding = new System.Windows.Forms.Padding(4);
            this.pnl_content.Size = new System.Drawing.Size(1041, 496);
            this.pnl_content.TabIndex = 1;
            // 
            // FrmSelectSop
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1041, 556);
            this.Controls.Add(this.pnl_content);
            this.Controls.Add(this.pnl_foot);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.Name = "FrmSelectSop";
            this.Text = "选择工序文件分类";
            this.pnl_foot.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
