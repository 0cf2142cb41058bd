using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace SYNEVAN.FenraDex.Forms
{
    partial class UCLayerTemplate
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnSaveTemp = new System.Windows.Forms.Button();
            this.btnNewTemp = new System.Windows.Forms.Button();
            this.cbTemps = new System.Windows.Forms.ComboBox();
            this.cbTempTypes = new System.Windows.Forms.ComboBox();
            this.lblLayerTemp = new System.Windows.Forms.Label();
            this.lblLayerTemptype = new System.Windows.Forms.Label();
            this.tbFilter = new System.Windows.Forms.TextBox();
            this.labelFilter = new System.Windows.Forms.Label();
            this.pnlLayerTemp = new System.Windows.Forms.Panel();
            this.pnlFilter = new System.Windows.Forms.Panel();
            this.pnlLayerTemp.SuspendLayout();
            this.pnlFilter.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnSaveTemp
            // 
            this.btnSaveTemp.Enabled = false;
            this.btnSaveTemp.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnSaveTemp.Location = new System.Drawing.Point(228, 36);
            this.btnSaveTemp.Name = "btnSaveTemp";
            this.btnSaveTemp.Size = new System.Drawing.Size(75, 23);
            this.btnSaveTemp.TabIndex = 5;
            this.btnSaveTemp.Text = "删除模板";
            this.btnSaveTemp.UseVisualStyleBackColor = true;
            this.btnSaveTemp.Click += new System.EventHandler(this.btnSaveTemp_Click);
            // 
            // btnNewTemp
            // 
            this.btnNewTemp.ImeMode = System.Windows.Forms.ImeMode.On;
            this.btnNewTemp.Location = new System.Drawing.Point(228, 5);
            this.btnNewTemp.Name = "btnNewTemp";
            this.btnNewTemp.Size = new System.Drawing.Size(75, 23);
            this.btnNewTemp.TabIndex = 5;
            this.btnNewTemp.Text = "新建模板";
            this.btnNewTemp.UseVisualStyleBackColor = true;
            this.btnNewTemp.Click += new System.EventHandler(this.btnNewTemp_Click);
            // 
            // cbTemps
            // 
            this.cbTemps.FormattingEnabled = true;
            this.cbTemps.ImeMode = System.Windows.Forms.ImeMode.On;
            this.cbTemps.Location = new System.Drawing.Point(78, 37);
            this.cbTemps.Name = "cbTemps";
            this.cbTemps.Size = new System.Drawing.Size(144, 20);
            this.cbTemps.TabIndex = 4;
            this.cbTemps.SelectedIndexChanged += new System.EventHandler(this.cbTemps_SelectedIndexChanged);
            // 
            // cbTempTypes
            // 
            this.cbTempTypes.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTempTypes.FormattingEnabled = true;
            this.cbTempTypes.ImeMode = System.Windows.Forms.ImeMode.On;
            this.cbTempTypes.Items.AddRange(new object[] {
            "工程",
            "个人"});
            this.cbTempTypes.Location = new System.Drawing.Point(78, 7);
            this.cbTempTypes.Name = "cbTempTypes";
            this.cbTempTypes.Size = new System.Drawing.Size(144, 20);
            this.cbTempTypes.TabIndex = 4;
            // 
            // lblLayerTemp
            // 
            this.lblLayerTemp.AutoSize = true;
            this.lblLayerTemp.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblLayerTemp.Location = new System.Drawing.Point(12, 40);
            this.lblLayerTemp.Name = "lblLayerTemp";
            this.lblLayerTemp.Size = new System.Drawing.Size(65, 12);
            this.lblLayerTemp.TabIndex = 3;
            this.lblLayerTemp.Text = "图层模板：";
            // 
            // lblLayerTemptype
            // 
            this.lblLayerTemptype.AutoSize = true;
            this.lblLayerTemptype.ImeMode = System.Windows.Forms.ImeMode.On;
            this.lblLayerTemptype.Location = new System.Drawing.Point(12, 10);
            this.lblLayerTemptype.Name = "lblLayerTemptype";
            this.lblLayerTemptype.Size = new System.Drawing.Size(65, 12);
            this.lblLayerTemptype.TabIndex = 3;
            this.lblLayerTemptype.Text = "模板类型：";
            // 
            // tbFilter
            // 
            this.tbFilter.ForeColor = System.Drawing.SystemColors.WindowFrame;
            this.tbFilter.ImeMode = System.Windows.Forms.ImeMode.On;
            this.tbFilter.Location = new System.Drawing.Point(77, 11);
            this.tbFilter.Name = "tbFilter";
            this.tbFilter.Size = new System.Drawing.Size(225, 21);
            this.tbFilter.TabIndex = 1;
            this.tbFilter.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbFilter_KeyDown);
            this.tbFilter.Leave += new System.EventHandler(this.tbFilter_Leave);
            this.tbFilter.Enter += new System.EventHandler(this.tbFilter_Enter);
            // 
            // labelFilter
            // 
            this.labelFilter.AutoSize = true;
            this.labelFilter.ImeMode = System.Windows.Forms.ImeMode.On;
            this.labelFilter.Location = new System.Drawing.Point(11, 14);
            this.labelFilter.Name = "labelFilter";
            this.labelFilter.Size = new System.Drawing.Size(65, 12);
            this.labelFilter.TabIndex = 0;
            this.labelFilter.Text = "图层过滤：";
            // 
            // pnlLayerTemp
            // 
            this.pnlLayerTemp.Controls.Add(this.btnSaveTemp);
            this.pnlLayerTemp.Controls.Add(this.btnNewTemp);
            this.pnlLayerTemp.Controls.Add(this.cbTemps);
            this.pnlLayerTemp.Controls.Add(this.cbTempTypes);
            this.pnlLayerTemp.Controls.Add(this.lblLayerTemp);
            this.pnlLayerTemp.Controls.Add(this.lblLayerTemptype);
            this.pnlLayerTemp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayerTemp.Location = new System.Drawing.Point(0, 37);
            this.pnlLayerTemp.Name = "pnlLayerTemp";
            this.pnlLayerTemp.Size = new System.Drawing.Size(320, 88);
            this.pnlLayerTemp.TabIndex = 6;
            // 
            // pnlFilter
            // 
            this.pnlFilter.Controls.Add(this.labelFilter);
            this.pnlFilter.Controls.Add(this.tbFilter);
            this.pnlFilter.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlFilter.Location = new System.Drawing.Point(0, 0);
            this.pnlFilter.Name = "pnlFilter";
            this.pnlFilter.Size = new System.Drawing.Size(320, 37);
            this.pnlFilter.TabIndex = 7;
            // 
            // UCLayerTemplate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlLayerTemp);
            this.Controls.Add(this.pnlFilter);
            this.Name = "UCLayerTemplate";
            this.Size = new System.Drawing.Size(320, 125);
            this.pnlLayerTemp.ResumeLayout(false);
            this.pnlLayerTemp.PerformLayout();
            this.pnlFilter.ResumeLayout(false);
            this.pnlFilter.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private Button btnSaveTemp;
        private Button btnNewTemp;
        private ComboBox cbTemps;
        private ComboBox cbTempTypes;
        private Label lblLayerTemp;
        private Label lblLayerTemptype;
        private TextBox tbFilter;
        private Label labelFilter;
        private Panel pnlLayerTemp;
        private Panel pnlFilter;

    }
}
