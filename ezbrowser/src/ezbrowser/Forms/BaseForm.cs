/*
 * Base window class that gives derived forms common defaults: font-based auto scaling, a 474 by
 * 429 client area, a centred start position and an icon. The constructor applies these once
 * through InitializeComponents, so every subclass starts from the same settings before it adds its
 * own controls.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ezbrowser.Forms
{
    public class BaseForm : Form
    {
        public BaseForm()
        {
            InitializeComponents();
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


        private IContainer _formContainer;

        private void InitializeComponents()
        {
            // The icon is read from the resource set of ezbrowser.Form1 under the key
            // "$this.Icon", so this form shows the same icon as that form.
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ezbrowser.Form1));
            // SuspendLayout and ResumeLayout(false) bracket the property changes so that no layout
            // pass runs after each one.
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 24F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(474, 429);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "BaseForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "AA";
            this.ResumeLayout(false);

        }
    }
}
