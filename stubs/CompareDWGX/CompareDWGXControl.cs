// Stand-in for the third-party drawing-compare ActiveX control (compare.ocx, CLSID 712646D0-...): a plain
// WinForms control that receives the two drawing paths (and the font folders) and shows them. It compares
// nothing; the stand-in AxHost hosts it in place of the COM control.
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CompareDWGX
{
    // The CLSID of compare.ocx: the stand-in AxHost finds the control by it.
    [Guid("712646D0-87E9-4F0C-9C5F-F86FE7F3D83A")]
    public class CompareDWGXControl : UserControl, CompareDWGXLib._DCompareDWGX
    {
        private readonly ToolStrip toolStrip;
        private readonly TextBox txtFirst;
        private readonly TextBox txtSecond;
        private readonly ListBox lstFonts;
        private short showToolbar = 1;

        public CompareDWGXControl()
        {
            toolStrip = new ToolStrip();
            toolStrip.Items.Add(new ToolStripButton("关于", null, delegate { AboutBox(); }));

            TableLayoutPanel table = new TableLayoutPanel();
            table.Dock = DockStyle.Fill;
            table.ColumnCount = 2;
            table.RowCount = 3;
            table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            table.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));

            txtFirst = NewPathBox();
            txtSecond = NewPathBox();
            lstFonts = new ListBox();
            lstFonts.Dock = DockStyle.Fill;

            table.Controls.Add(NewCaption("第一个图纸："), 0, 0);
            table.Controls.Add(txtFirst, 1, 0);
            table.Controls.Add(NewCaption("第二个图纸："), 0, 1);
            table.Controls.Add(txtSecond, 1, 1);
            table.Controls.Add(NewCaption("字体目录："), 0, 2);
            table.Controls.Add(lstFonts, 1, 2);

            Controls.Add(table);
            Controls.Add(toolStrip);
        }

        private static TextBox NewPathBox()
        {
            TextBox box = new TextBox();
            box.ReadOnly = true;
            box.Dock = DockStyle.Fill;
            return box;
        }

        private static Label NewCaption(string text)
        {
            Label label = new Label();
            label.Text = text;
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Left | AnchorStyles.Top;
            label.Margin = new Padding(3, 6, 3, 3);
            return label;
        }

        public void AboutBox()
        {
            MessageBox.Show(this, "图纸比较控件（替身）：显示要比较的两个图纸，不做比较。", "关于", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Takes the two drawings to compare and shows them.
        /// </summary>
        public void CompareDWGFiles(string strFirstDWG, string strSecondDWG)
        {
            FirstDWGFile = strFirstDWG;
            SecondDWGFile = strSecondDWG;
        }

        public void AddFontPath(string szFontPath)
        {
            if (!lstFonts.Items.Contains(szFontPath))
            {
                lstFonts.Items.Add(szFontPath);
            }
        }

        public string FirstDWGFile
        {
            get { return txtFirst.Text; }
            set { txtFirst.Text = value; }
        }

        public string SecondDWGFile
        {
            get { return txtSecond.Text; }
            set { txtSecond.Text = value; }
        }

        public short ShowToolbar
        {
            get { return showToolbar; }
            set
            {
                showToolbar = value;
                toolStrip.Visible = value != 0;
            }
        }

        public int Hight
        {
            get { return Height; }
            set { Height = value; }
        }
    }
}
