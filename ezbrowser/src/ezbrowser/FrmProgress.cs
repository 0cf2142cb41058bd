/*
 * A small borderless dialog that is always on top, with a caption label and a progress bar inside
 * a single-bordered panel that fills the form. It has no control box and no taskbar entry, and it
 * opens centred on the screen. Callers drive it through the public LabelProcess and
 * ProgressControl fields, as Progress does from its own dialog thread. OnLoad and OnShown repaint
 * at once so the content appears without waiting for idle time. OnMouseDown holds the code for
 * dragging the window with the mouse, since the form has no title bar.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace ezbrowser
{


    public class FrmProgress : Form
    {

        [DllImport("user32.dll")]
        private static extern bool ReleaseCapture();

        [DllImport("user32.dll")]
        private static extern bool SendMessage(System.IntPtr hWnd, int msg, int lParam, int wParam);

        private const int WM_SYSCOMMAND = 0x112;
        /// <summary>
        /// 0xF010 is the system move command. Adding HTCAPTION gives 0xF012, which starts a move as
        /// if the title bar were being dragged.
        /// </summary>
        private const int MOUSE_MOVE = 0xF010;
        private const int HTCAPTION = 0x0002;

        private System.ComponentModel.IContainer _formContainer;
        private System.Windows.Forms.Panel pnlMain;
        public System.Windows.Forms.Label LabelProcess;
        public System.Windows.Forms.ProgressBar ProgressControl;

        /// <summary>
        /// constructor
        /// </summary>
        public FrmProgress()
        {
            InitializeComponents();
            // set always on top
            TopMost = true;
        }

        private void OnMouseDown(object sender, MouseEventArgs e)
        {
            // Only a single click starts the drag. Double-clicks pass through unchanged.
            if (e.Clicks == 1)
            {
                // The mouse capture taken on button press is released first so the system move
                // loop can take over the mouse.
                ReleaseCapture();

                // SendMessage blocks until the user releases the button and the move ends.
                SendMessage(Handle, WM_SYSCOMMAND, MOUSE_MOVE + HTCAPTION, 0);
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Refresh paints synchronously instead of waiting for a queued WM_PAINT, so the
            // caption and bar are visible right away.
            this.Refresh();
        }
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            this.Refresh();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_formContainer != null)
                    _formContainer.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponents()
        {
            this.pnlMain = new System.Windows.Forms.Panel();
            this.LabelProcess = new System.Windows.Forms.Label();
            this.ProgressControl = new System.Windows.Forms.ProgressBar();
            this.pnlMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlMain.Controls.Add(this.LabelProcess);
            this.pnlMain.Controls.Add(this.ProgressControl);
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(0, 0);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(360, 92);
            this.pnlMain.TabIndex = 5;
            // 
            // LabelProcess
            // 
            this.LabelProcess.Cursor = System.Windows.Forms.Cursors.Default;
            this.LabelProcess.ImeMode = System.Windows.Forms.ImeMode.On;
            // The label is 355 wide in a 360-wide panel and centres its text, so a changed caption
            // stays centred.
            this.LabelProcess.Location = new System.Drawing.Point(0, 8);
            this.LabelProcess.Name = "LabelProcess";
            this.LabelProcess.Size = new System.Drawing.Size(355, 30);
            this.LabelProcess.TabIndex = 1;
            this.LabelProcess.Text = "Please Wait...";
            this.LabelProcess.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ProgressControl
            // 
            this.ProgressControl.Cursor = System.Windows.Forms.Cursors.Default;
            this.ProgressControl.ImeMode = System.Windows.Forms.ImeMode.On;
            // 12 + 335 = 347, which leaves 12 pixels on the left and 13 on the right inside the
            // 360-wide panel.
            this.ProgressControl.Location = new System.Drawing.Point(12, 47);
            this.ProgressControl.Name = "ProgressControl";
            this.ProgressControl.Size = new System.Drawing.Size(335, 20);
            this.ProgressControl.TabIndex = 0;
            // 
            // FrmProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 24F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(360, 92);
            // No control box, no border and no taskbar button, so the user cannot close or switch
            // to the dialog through window chrome. It closes only from code.
            this.ControlBox = false;
            this.Controls.Add(this.pnlMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmProgress";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;

            // Layout resumes for the child panel before the form itself, matching the order in
            // which both were suspended.
            this.pnlMain.ResumeLayout(false);
            this.ResumeLayout(false);

        }

    }
}
