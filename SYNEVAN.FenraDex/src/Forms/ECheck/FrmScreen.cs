/*
 * Captures the primary screen behind this dialog, saves it as a PNG in the temp folder and
 * previews it zoomed; ImagePath and the label show where it went. OK and Cancel only set
 * DialogResult and close.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

namespace SYNEVAN.FenraDex.Forms.ECheck
{
    /// <summary>
    /// 截取屏幕图片
    /// </summary>
    public partial class FrmScreen : BaseForm
    {
        /// <summary>
        /// 图片保存的文件名
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 截取后保存的图片路径
        /// </summary>
        public string ImagePath { get; private set; }

        public FrmScreen()
        {
            InitializeComponent();
            picImage.SizeMode = PictureBoxSizeMode.Zoom;
        }

        private void btnCapture_Click(object sender, EventArgs e)
        {
            // 截取窗口后面的整个屏幕
            this.Hide();
            // Lets the hidden window finish disappearing before the copy; without this pause the
            // dialog itself would show up in the capture.
            Application.DoEvents();
            System.Threading.Thread.Sleep(300);
            Rectangle bounds = Screen.PrimaryScreen.Bounds;
            // Sized to the primary screen only, so other monitors are not captured.
            Bitmap bmp = new Bitmap(bounds.Width, bounds.Height);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
            }
            this.Show();
            // Without a FileName every capture writes and overwrites screen.png in the temp
            // folder.
            string path = Path.Combine(Path.GetTempPath(), string.IsNullOrEmpty(FileName) ? "screen.png" : FileName);
            bmp.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            // The previous image is released; the new bitmap stays owned by the picture box.
            if (picImage.Image != null)
                picImage.Image.Dispose();
            picImage.Image = bmp;
            // Stays null until a capture runs, so OK can close the dialog with no ImagePath.
            ImagePath = path;
            labPath.Text = path;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
    }
}
