/*
 * Windows Forms dialog that, when loaded, asks AcadProduct.GetAllProducts for the installed CAD
 * products, adds one list view row per product and sets a label to either the product count or a
 * none-found message; the close button only closes the form.
 */
using System.Windows.Forms;
using System;
using System.Collections.Generic;


namespace FenraDex.Install
{
    public partial class Setup : Form
    {
        public Setup()
        {
            // Runs before Setup_Load, which uses the lvProducts and lblInfo controls.
            InitializeComponent();
        }

        /// <summary>
        /// 列出本机已安装的CAD产品
        /// </summary>
        private void Setup_Load(object sender, EventArgs e)
        {
            List<AcadProduct> products = AcadProduct.GetAllProducts();
            foreach (AcadProduct prod in products)
            {
                // Subitems are appended in a fixed order: version, year, bit, path, directory;
                // they must line up with the list view's columns.
                ListViewItem item = new ListViewItem(prod.Name);
                item.SubItems.Add(prod.Version);
                item.SubItems.Add(prod.Year);
                item.SubItems.Add(prod.Bit);
                item.SubItems.Add(prod.Path);
                item.SubItems.Add(prod.DirPath);
                lvProducts.Items.Add(item);
            }
            // An empty list shows the none-found message instead of a count of zero.
            lblInfo.Text = products.Count > 0 ? string.Format("检测到 {0} 个CAD产品：", products.Count) : "未检测到已安装的CAD产品。";
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
