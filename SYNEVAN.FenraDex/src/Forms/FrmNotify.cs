/*
 * Pops up notices stacked upward from the bottom-right of the primary screen's working area. A
 * static list tracks the open notices: each new one is placed above the highest one already shown,
 * and closing a notice removes it. A one-second timer counts DisplaySecond down and closes the
 * notice when it reaches zero. Clear closes every tracked notice.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 右下角弹出的消息提醒
    /// </summary>
    public partial class FrmNotify : BaseForm
    {
        /// <summary>
        /// Shared by all instances and always accessed under a lock on itself.
        /// </summary>
        private static readonly List<FrmNotify> s_Forms = new List<FrmNotify>();
        private readonly Timer m_Timer = new Timer();

        /// <summary>
        /// 显示的秒数，0表示一直显示
        /// </summary>
        public int DisplaySecond { get; set; }

        public FrmNotify(string text, int displaySecond)
        {
            InitializeComponent();
            Label.Text = text;
            DisplaySecond = displaySecond;
            m_Timer.Interval = 1000;
            m_Timer.Tick += delegate(object sender, EventArgs e)
            {
                // Zero or less means the notice never closes on its own.
                if (DisplaySecond <= 0)
                    return;
                DisplaySecond--;
                if (DisplaySecond == 0)
                    Close();
            };
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // 在屏幕右下角，依次向上排列
            System.Drawing.Rectangle area = Screen.PrimaryScreen.WorkingArea;
            // Starts at the screen bottom and rises to the highest open notice. E.g. with a bottom
            // of 1040 and one notice whose top is 960, the new notice ends at 960.
            int top = area.Bottom;
            lock (s_Forms)
            {
                foreach (FrmNotify frm in s_Forms)
                    top = Math.Min(top, frm.Top);
                s_Forms.Add(this);
            }
            this.Location = new System.Drawing.Point(area.Right - this.Width, top - this.Height);
            m_Timer.Start();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            m_Timer.Stop();
            lock (s_Forms)
            {
                // Notices that stay open do not move, so a gap can remain until the notices above
                // it close too.
                s_Forms.Remove(this);
            }
            base.OnFormClosed(e);
        }

        /// <summary>
        /// 关闭所有消息提醒
        /// </summary>
        public static void Clear()
        {
            FrmNotify[] forms;
            lock (s_Forms)
            {
                // Works on a copy, because Close runs OnFormClosed, which removes the form from
                // s_Forms while the loop is still running.
                forms = s_Forms.ToArray();
            }
            foreach (FrmNotify frm in forms)
            {
                if (!frm.IsDisposed)
                    frm.Close();
            }
        }
    }
}
