/*
 * Shows a palette of AutoCAD index colors as small clickable labels and reports the chosen color
 * to the host. CreateColorLabels must run first to fill the three flow panels; each label keeps
 * its Color in Tag and its index as text in Name. Hovering a label frames it and shows its index
 * in lbInfo, and clicking it stores the color in indexTextBox.Tag and writes its index as the
 * box's text, which GetSelectedColor later reads back. The OK button, the Enter key in the box and
 * a double-click on a label all raise OkClick, while the Cancel button raises CancelClick.
 */
using System;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.Colors;
using Color = Autodesk.AutoCAD.Colors.Color;

namespace SYNEVAN.FenraDex.Forms
{
    public partial class UCColorControl : UserControl
    {
        public UCColorControl()
        {
            InitializeComponent();
        }

        private void acadColor_Click(object sender, EventArgs e)
        {
            Label mylabel = sender as Label;
            SetSelectedColor(mylabel);
        }

        private void acadColor_MouseEnter(object sender, EventArgs e)
        {
            Label label = sender as Label;
            ShowLabelInfo(label);
        }

        /// <summary>
        /// 确定
        /// </summary>
        public event EventHandler OkClick;
        /// <summary>
        /// 取消
        /// </summary>
        public event EventHandler CancelClick;

        /// <summary>  
        /// 创建颜色标签
        /// </summary>
        public void CreateColorLabels()
        {
            // 每行24个基本颜色 (AutoCAD Color Index)
            // 隔行递增10个颜色
            // 2行/灰度
            acadColorFlowLayoutPanel.Controls.Clear();

            // Each call adds up to 24 labels stepping by 10, so 18 gives 18, 28, … 248 and 19
            // gives 19, 29, … 249. The call order 18, 16, 14, 12, 10, 11, 13, 15, 17, 19 sets the
            // row order on screen, and 24 labels of 12 px plus a 1 px right margin make 312 px,
            // matching the Width set below.
            AddBasicColorLabelsToGUI(18);
            AddBasicColorLabelsToGUI(16);
            AddBasicColorLabelsToGUI(14);
            AddBasicColorLabelsToGUI(12);
            AddBasicColorLabelsToGUI(10);
            AddBasicColorLabelsToGUI(11);
            AddBasicColorLabelsToGUI(13);
            AddBasicColorLabelsToGUI(15);
            AddBasicColorLabelsToGUI(17);
            AddBasicColorLabelsToGUI(19);
            // Indices 1 to 9 go to the first gray strip and 250 to 255 to the second.
            AddGray1ColorLabelsToGUI(1);
            AddGray1ColorLabelsToGUI(2);
            AddGray1ColorLabelsToGUI(3);
            AddGray1ColorLabelsToGUI(4);
            AddGray1ColorLabelsToGUI(5);
            AddGray1ColorLabelsToGUI(6);
            AddGray1ColorLabelsToGUI(7);
            AddGray1ColorLabelsToGUI(8);
            AddGray1ColorLabelsToGUI(9);
            AddGray2ColorLabelsToGUI(250);
            AddGray2ColorLabelsToGUI(251);
            AddGray2ColorLabelsToGUI(252);
            AddGray2ColorLabelsToGUI(253);
            AddGray2ColorLabelsToGUI(254);
            AddGray2ColorLabelsToGUI(255);
            //根据颜色标签数目调整UI大小                
            this.Width = 312;
            // The 130 covers ten label rows of 13 px each (12 px height plus 1 px top margin); the
            // docked panels add 30 + 30 + 18 + 18, so the total here is 226.
            this.Height = (130 + colorIndexPanel.Height + lbInfo.Height + gray1FlowLayoutPanel.Height + gray2FlowLayoutPanel.Height);
        }

        private void SetBorderToGrayWhenUnselectLabels(Control ctl)
        {
            if (ctl is Label)
            {
                Label lb = ctl as Label;
                lb.BorderStyle = BorderStyle.None;
            }
        }

        /// <summary>
        /// Borders are reset in all three panels before framing the hovered label, so at most one
        /// label shows the Fixed3D border.
        /// </summary>
        private void ShowLabelInfo(Label label)
        {
            foreach (Control ctl in acadColorFlowLayoutPanel.Controls)
            {
                SetBorderToGrayWhenUnselectLabels(ctl);
            }
            foreach (Control ctl in gray1FlowLayoutPanel.Controls)
            {
                SetBorderToGrayWhenUnselectLabels(ctl);
            }
            foreach (Control ctl in gray2FlowLayoutPanel.Controls)
            {
                SetBorderToGrayWhenUnselectLabels(ctl);
            }
            // Name holds the color index, set in NewAcadColorLabel.
            lbInfo.Text = "AutoCAD颜色号:" + label.Name;
            label.BorderStyle = BorderStyle.Fixed3D;
        }

        private Label NewAcadColorLabel(int colorIndex, Color acadColor)
        {
            Label lb = null;
            lb = new Label();
            lb.AutoSize = false;
            lb.BackColor = acadColor.ColorValue;
            lb.Size = new Size(12, 12);
            lb.Margin = new Padding(0, 1, 1, 0);
            lb.Name = colorIndex.ToString();
            lb.TextAlign = ContentAlignment.MiddleCenter;
            lb.Cursor = Cursors.Hand;
            // The Color kept in Tag is what SetSelectedColor(Label) reads back on click.
            lb.Tag = acadColor;
            lb.Click += acadColor_Click;
            lb.MouseEnter += acadColor_MouseEnter;
            // Leaving a label clears its frame; lbInfo is reset separately when the pointer enters
            // a panel's background, through lbInfo_MouseEnter.
            lb.MouseLeave += delegate(object s, EventArgs e)
                              {
                                  Label label = s as Label;
                                  label.BorderStyle = BorderStyle.None;
                              };
            lb.DoubleClick += lb_DoubleClick;
            return lb;
        }

        private void AddBasicColorLabelsToGUI(short startColor)
        {
            short gap = 10;
            int colorIndex = startColor;

            //添加24个基本AutoCAD颜色
            for (short i = 0; i < 24; i++)
            {
                // continue skips the step below, so once an index is out of range it stays there
                // and the remaining iterations add nothing.
                if (colorIndex < AcadColors.s_min_index || colorIndex > AcadColors.s_max_index)
                {
                    continue;
                }
                Color acadColor = AcadColors.GetAcadColor((short)colorIndex);
                Label lb = NewAcadColorLabel(colorIndex, acadColor);
                acadColorFlowLayoutPanel.Controls.Add(lb);

                colorIndex += gap;
            }
        }

        /// <summary>
        /// 添加灰度颜色标签
        /// </summary>
        /// <param name="colorIndex">颜色号</param>
        private void AddGray1ColorLabelsToGUI(short colorIndex)
        {
            Color acadColor = AcadColors.GetAcadColor(colorIndex);
            Label lb = NewAcadColorLabel(colorIndex, acadColor);
            gray1FlowLayoutPanel.Controls.Add(lb);
        }

        private void AddGray2ColorLabelsToGUI(short colorIndex)
        {
            Color acadColor = AcadColors.GetAcadColor(colorIndex);
            Label lb = NewAcadColorLabel(colorIndex, acadColor);
            gray2FlowLayoutPanel.Controls.Add(lb);
        }
       

        public Color GetSelectedColor()
        {
            // A valid index typed in the box wins over the stored color. Otherwise this returns
            // null until a color has been set, because the Tag is then empty and the as-cast
            // yields null.
            Color tagged = indexTextBox.Tag as Color;
            short index;
            // Example: Tag holds color 5 and the user types "30": the text differs, parses and is
            // in range, so color 30 is returned. Typing "abc" fails the parse and returns the
            // tagged color 5.
            if ((tagged == null || tagged.ColorIndex.ToString() != indexTextBox.Text)
                && short.TryParse(indexTextBox.Text, out index)
                && index >= AcadColors.s_min_index && index <= AcadColors.s_max_index)
            {
                return AcadColors.GetAcadColor(index);
            }
            return tagged;
        }

        /// <summary>
        /// 选择颜色，并填充颜色号到文本框上
        /// </summary>        
        public void SetSelectedColor(Color acadColor)
        {
            // Tag is set before Text so that GetSelectedColor finds the two in agreement and
            // returns this Color object itself.
            indexTextBox.Tag = acadColor;
            indexTextBox.Text = acadColor.ColorIndex.ToString();
            //将光标锁移至最后
            indexTextBox.Select(indexTextBox.Text.Length, 0);
            lbInfo.Text = "AutoCAD颜色号:" + indexTextBox.Text;
            // Moving focus to the OK button lets a key press that activates the button raise
            // OkClick next.
            okButton.Focus();
        }

        public void SetSelectedColor(Label colorLab)
        {
            // Labels built by NewAcadColorLabel carry their Color in Tag.
            Color acadColor = colorLab.Tag as Color;
            SetSelectedColor(acadColor);
        }
        /// <summary>
        /// 确认
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            // The control itself is passed as sender, so subscribers can call GetSelectedColor on
            // it.
            if (OkClick != null)
            {
                OkClick(this, e);
            }
        }
        /// <summary>
        /// 取消
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            if (CancelClick != null)
            {
                CancelClick(this, e);
            }
        }
       
        /// <summary>
        /// 颜色双击
        /// </summary>
        private void lb_DoubleClick(object sender, EventArgs e)
        {
            if (OkClick != null)
            {
                OkClick(this, e);
            }
        }

        /// <summary>
        /// Enter raises OkClick without checking the text; GetSelectedColor decides afterwards
        /// whether the typed index is used.
        /// </summary>
        private void indexTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                if (OkClick != null)
                {
                    OkClick(this, e);
                }
            }
        }

        /// <summary>
        /// 当鼠标移出颜色时恢复
        /// </summary>        
        private void lbInfo_MouseEnter(object sender, EventArgs e)
        {
            // The background panels share this handler, so moving off a label onto them restores
            // the default caption.
            lbInfo.Text = "AutoCAD颜色";
        }

    }
}
