/*
 * Shows a borderless progress window with a message label, a progress bar, a hidden counter label
 * and a cancel link, all built in code by InitControls from the constructor. The window has no
 * title bar, so a single click on the form, the message or the bar sends a system move command
 * that drags it. The cancel link asks for confirmation. On OK it sets IsCancel on the Progress
 * passed to the constructor, disables itself and changes the message. Code holding the same
 * Progress must poll IsCancel to actually stop. On load and on show the form repaints itself at
 * once.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    public class FrmProgress : Form
    {
        #region Win32 API Methods
        /// <summary>
        /// ReleaseCapture drops the mouse capture that the click gave the control, so the system
        /// command sent next can take over the drag.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool ReleaseCapture();
        [DllImport("user32.dll")]
        static extern bool SendMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);
        /// <summary>
        /// WM_SYSCOMMAND with SC_MOVE plus HTCAPTION, 0xF010 + 0x0002 = 0xF012, is the common Win32
        /// way to make a press on a client area behave like a press on a title bar.
        /// </summary>
        const int WM_SYSCOMMAND = 0x0112;
        const int SC_MOVE = 0xF010;
        const int HTCAPTION = 0x0002;
        #endregion

        /// <summary>
        /// Must not be null: the cancel handler reads IsCancel from it without a check.
        /// </summary>
        private Progress _progress;
        private System.ComponentModel.IContainer components = null;
        public Label labMessage;
        public LinkLabel linkCancel;
        private Panel panel1;
        internal Label labPercentage;
        internal ProgressBar progressControl;

        public FrmProgress(Progress p)
        {
            _progress = null;
            components = null;
            InitControls();

            _progress = p;
        }

        void control_MouseDown(object sender, MouseEventArgs e)
        {
            // The second click of a double click reports Clicks of 2 and does not send another
            // move command.
            if (e.Clicks == 1)
            {
                ReleaseCapture();
                SendMessage(this.Handle, WM_SYSCOMMAND, SC_MOVE + HTCAPTION, 0);
            }
        }

        /// <summary>
        /// 获取进度条对象
        /// </summary>
        public Progress Progress { get { return _progress; } }

        /// <summary>
        /// 提示文字与进度条：Progress 通过这两个名称更新窗体
        /// </summary>
        public Label LabelProcess { get { return labMessage; } }
        public ProgressBar ProgressControl { get { return progressControl; } }

        #region Event Handle Methods

        //取消进度条操作
        private void linkCancel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            //IsCancel为true时表示已经停止了进度条，不需要再次询问用户
            if (_progress.IsCancel)
            {
                return;
            }
            // The prompt and the waiting message both reuse the link text, so changing
            // linkCancel.Text changes both of them.
            DialogResult result = MessageBox.Show("是否取消" + linkCancel.Text + "?", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (result == DialogResult.OK)
            {
                // Only the flag is set here. The work stops when the code holding this Progress
                // next reads IsCancel, which is why the message asks the user to wait rather than
                // saying it has stopped.
                _progress.IsCancel = true;
                // Disabling the link blocks further clicks while the cancel is pending.
                linkCancel.Enabled = false;
                labMessage.Text = "正在" + linkCancel.Text + "，请等待……";
            }
        }
        #endregion

        #region Overrider
        /// <summary>
        /// 解决窗口重绘的问题
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            // base.OnLoad runs first so Load handlers see the form before ResetGarbledControls is
            // applied to it.
            base.OnLoad(e);
            //解决控件重绘问题
            BaseForm.ResetGarbledControls(this);
            // Refresh invalidates and repaints immediately rather than waiting for the next paint
            // message.
            this.Refresh();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            BIMHelper.SetForegroundWindow(this.Handle);
            this.Refresh();
        }

        /// <summary>
        /// 重写释放系统资源的函数
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // In this class components is only ever null, so the check skips it and base.Dispose
            // releases the controls added to the form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region 窗体组件设计

        /// <summary>
        /// 初始化组件
        /// </summary>
        private void InitControls()
        {
            #region 窗体组件初始化
            // Layout is suspended on the panel and the form while the controls are configured, and
            // resumed at the end so positions are computed once.
            progressControl = new ProgressBar();
            labMessage = new Label();
            linkCancel = new LinkLabel();
            panel1 = new Panel();
            labPercentage = new Label();
            panel1.SuspendLayout();
            SuspendLayout();
            //
            // progressControl
            //
            progressControl.Cursor = Cursors.Default;
            progressControl.ImeMode = ImeMode.On;
            progressControl.Location = new Point(10, 46);
            progressControl.Margin = new Padding(4);
            progressControl.Name = "progressControl";
            progressControl.Size = new Size(261, 15);
            progressControl.TabIndex = 0;
            // The bar, the message label and the form itself share control_MouseDown. The link and
            // the counter label do not subscribe, so clicks on them keep their own behaviour.
            progressControl.MouseDown += new MouseEventHandler(control_MouseDown);

            //
            // labMessage
            //
            labMessage.Cursor = Cursors.Default;
            // Docked to the top of the panel and 45 high, with its text aligned bottom centre, so
            // the message sits just above the bar at y 46.
            labMessage.Dock = DockStyle.Top;
            labMessage.Font = new Font("宋体", 9F);
            labMessage.ImeMode = ImeMode.On;
            labMessage.Location = new Point(0, 0);
            labMessage.Margin = new Padding(4, 0, 4, 0);
            labMessage.Name = "labMessage";
            labMessage.Size = new Size(283, 45);
            labMessage.TabIndex = 1;
            labMessage.Text = "正在处理，请等待……\r\n";
            labMessage.TextAlign = ContentAlignment.BottomCenter;
            labMessage.MouseDown += new MouseEventHandler(control_MouseDown);

            //
            // linkCancel
            //
            linkCancel.AutoSize = true;
            linkCancel.ImeMode = ImeMode.On;
            linkCancel.Location = new Point(108, 64);
            linkCancel.Margin = new Padding(4, 0, 4, 0);
            linkCancel.Name = "linkCancel";
            linkCancel.Size = new Size(44, 18);
            linkCancel.TabIndex = 3;
            linkCancel.TabStop = true;
            linkCancel.Text = "取消操作";
            linkCancel.LinkClicked += new LinkLabelLinkClickedEventHandler(linkCancel_LinkClicked);

            //
            // panel1
            //
            panel1.BorderStyle = BorderStyle.FixedSingle;
            panel1.Controls.Add(labPercentage);
            panel1.Controls.Add(labMessage);
            panel1.Controls.Add(linkCancel);
            panel1.Controls.Add(progressControl);
            // The panel fills the 285 by 93 client area and draws the single-line border that the
            // borderless form itself lacks.
            panel1.Dock = DockStyle.Fill;
            panel1.Location = new Point(0, 0);
            panel1.Margin = new Padding(4);
            panel1.Name = "panel1";
            panel1.Size = new Size(285, 93);
            panel1.TabIndex = 4;
            //
            // labPercentage
            //
            labPercentage.AutoSize = true;
            labPercentage.BackColor = System.Drawing.SystemColors.Control;
            labPercentage.Location = new System.Drawing.Point(114, 64);
            labPercentage.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            labPercentage.Name = "labPercentage";
            labPercentage.Size = new System.Drawing.Size(26, 18);
            labPercentage.TabIndex = 4;
            labPercentage.Text = "1/1";
            labPercentage.Visible = false;
            //
            // FrmProgress
            //
            AutoScaleDimensions = new SizeF(9F, 18F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(285, 93);
            Controls.Add(panel1);
            // With no border or caption the form has no title bar to drag, which is why the mouse
            // handler sends the move command.
            FormBorderStyle = FormBorderStyle.None;
            Margin = new Padding(4);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FrmProgress";
            ShowInTaskbar = false;
            MouseDown += new MouseEventHandler(control_MouseDown);
            // ResumeLayout(false) followed by PerformLayout applies the pending layout once, after
            // all controls are in place.
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);
            #endregion
        }
        #endregion
    }
}
