/*
 * A Windows Forms user control with a designer-set 352 by 328 size and font-based scaling; the
 * constructor applies that layout, and Dispose releases the designer container.
 */
using SYNEVAN.FenraDex;

namespace SYNEVAN.FenraDex.Forms {
    public class EZProjTaskBox : System.Windows.Forms.UserControl {
        private System.ComponentModel.IContainer components;

        public EZProjTaskBox() {

            // InitializeComponent never assigns components, so it stays null and Dispose skips it.
            components = null;
            InitializeComponent();
        }
        /// <summary>
        /// 载入数据
        /// </summary>
        public void LoadData(string type) {


        }
        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing) {
            // Managed parts are released only when disposing is true, not during finalization.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        private void InitializeComponent() {

            this.SuspendLayout();
            // 
            // EZProjTaskBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "EZProjTaskBox";
            this.Size = new System.Drawing.Size(352, 328);
            this.ResumeLayout(false);

        }

        #endregion
    }

}
