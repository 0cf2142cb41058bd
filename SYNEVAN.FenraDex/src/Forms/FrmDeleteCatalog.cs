/*
 * Deletes a catalog that has sub-catalogs, either the whole catalog or only the sub-catalogs the
 * user ticks. The constructor lists each child row's name and stores its Catalog_ID at the same
 * index in m_SubCatalogIDs, so a checked index maps straight to an id. OK requires a choice and a
 * Yes confirmation before deleting. DeleteRootNode becomes true only after the catalog itself was
 * deleted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 删除有子目录的目录：删除整个目录或其中勾选的子目录
    /// </summary>
    public partial class FrmDeleteCatalog : BaseForm
    {
        private readonly int m_CatalogID;
        private readonly List<int> m_SubCatalogIDs = new List<int>();

        /// <summary>
        /// 是否删除了目录本身
        /// </summary>
        public bool DeleteRootNode { get; private set; }

        public FrmDeleteCatalog(int catalogID)
        {
            InitializeComponent();
            m_CatalogID = catalogID;
            DataSet ds = DataUtility.GetCatalogList(catalogID);
            if (ds != null && ds.Tables.Count > 0)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    m_SubCatalogIDs.Add(Convert.ToInt32(row["Catalog_ID"]));
                    clbCatalogs.Items.Add(row["目录名"].ToString(), false);
                }
            }
        }

        private void cbDeleteRoot_CheckedChanged(object sender, EventArgs e)
        {
            // Ticking the whole-catalog box disables the list; its checks stay but are ignored on
            // OK.
            clbCatalogs.Enabled = !cbDeleteRoot.Checked;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (!cbDeleteRoot.Checked && clbCatalogs.CheckedIndices.Count == 0)
            {
                BIMHelper.ShowMessage(this, "请勾选要删除的子目录！");
                return;
            }
            if (BIMHelper.ShowQuestion(this, "确定删除吗？删除后不能恢复。") != DialogResult.Yes)
                return;
            string info = null;
            if (cbDeleteRoot.Checked)
            {
                if (!DataUtility.DeleteCatalog(m_CatalogID, ref info))
                {
                    BIMHelper.ShowMessage(this, "删除目录失败：" + info);
                    return;
                }
                DeleteRootNode = true;
            }
            else
            {
                // Each sub-catalog is deleted separately; a failure is shown, the rest still
                // proceed, and the dialog returns OK either way.
                foreach (int index in clbCatalogs.CheckedIndices)
                {
                    if (!DataUtility.DeleteCatalog(m_SubCatalogIDs[index], ref info))
                        BIMHelper.ShowMessage(this, "删除目录“" + clbCatalogs.Items[index] + "”失败：" + info);
                }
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
