/*
 * Lists the layer names of one drawing file, all ticked at first, and lets the user untick layers.
 * OK is refused while nothing is ticked, so CheckedLayers read after DialogResult.OK holds at
 * least one name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using System.IO;
using SYNEVAN.FenraDex.Forms;
using SYNEVAN.FenraDex.CADExt;

namespace SYNEVAN.FenraDex.CADExt.Forms
{
    /// <summary>
    /// 勾选要打印的图层
    /// </summary>
    public partial class FrmLayers : BaseForm
    {
        public FrmLayers(string dwgPath)
        {
            InitializeComponent();
            // Each name from DwgHelper.GetLayerNames is added in its returned order.
            foreach (string layer in DwgHelper.GetLayerNames(dwgPath, null))
                clbLayers.Items.Add(layer, true);
        }

        /// <summary>
        /// 勾选的图层
        /// </summary>
        public List<string> CheckedLayers
        {
            get
            {
                List<string> layers = new List<string>();
                // A new list is built on every read from each checked item's string form.
                foreach (object item in clbLayers.CheckedItems)
                    layers.Add(item.ToString());
                return layers;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Shows a message and keeps the dialog open rather than returning an empty layer set.
            if (clbLayers.CheckedItems.Count == 0)
            {
                BIMHelper.ShowMessage(this, "请勾选图层！");
                return;
            }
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
