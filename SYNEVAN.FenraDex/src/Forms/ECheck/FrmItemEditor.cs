/*
 * Adds or edits one review item for a given specialty. The constructor binds the type and plate
 * lists, then fills the fields from the edited row when there is one. OK checks the input and
 * generates a code when none is entered. It then either adds a new item after the existing ones or
 * updates the edited item by its ItemID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms.ECheck
{
    /// <summary>
    /// 新增/编辑审查条目
    /// </summary>
    public partial class FrmItemEditor : BaseForm
    {
        private readonly DataRow m_ItemRow;
        private readonly DataRow m_SpecRow;
        /// <summary>
        /// Count of existing items; a new item is saved at position m_Count + 1, so with 5 items
        /// the new one gets 6.
        /// </summary>
        private readonly int m_Count;

        /// <summary>
        /// 是否用户标准
        /// </summary>
        public bool _IsUserItem { get; set; }

        /// <param name="itemRow">编辑的条目，新增时为 null</param>
        /// <param name="specRow">专业</param>
        /// <param name="count">现有条目数</param>
        public FrmItemEditor(DataRow itemRow, DataRow specRow, int count, bool isUserItem)
        {
            InitializeComponent();
            m_ItemRow = itemRow;
            m_SpecRow = specRow;
            m_Count = count;
            _IsUserItem = isUserItem;
            // Display and value members are set before DataSource, so the lists show DicName and
            // return DicID.
            cmbType.DisplayMember = cmbPlate.DisplayMember = "DicName";
            cmbType.ValueMember = cmbPlate.ValueMember = "DicID";
            cmbType.DataSource = CheckService.GetTypeList().Tables[0];
            cmbPlate.DataSource = CheckService.GetPlateList(true).Tables[0];
            if (itemRow != null)
            {
                // Selections are set only after binding, because SelectedValue is matched against
                // the bound DicID values.
                cmbType.SelectedValue = itemRow["TypeID"];
                // A null PlateID leaves the plate list on its default selection.
                if (itemRow["PlateID"] != DBNull.Value)
                    cmbPlate.SelectedValue = itemRow["PlateID"];
                // The ItemCode column may be absent; then the code box stays blank and OK
                // generates a code.
                if (itemRow.Table.Columns.Contains("ItemCode"))
                    txtCode.Text = itemRow["ItemCode"].ToString();
                txtText.Text = itemRow["ItemName"].ToString();
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (cmbType.SelectedValue == null || txtText.Text.Trim().Length == 0)
            {
                BIMHelper.ShowMessage(this, "请选择类别并输入内容！");
                return;
            }
            int specid = Convert.ToInt32(m_SpecRow["SpecID"]);
            int typeid = Convert.ToInt32(cmbType.SelectedValue);
            // No selection, or a DBNull plate value, is saved as -1.
            int plateid = cmbPlate.SelectedValue == null || cmbPlate.SelectedValue == DBNull.Value ? -1 : Convert.ToInt32(cmbPlate.SelectedValue);
            string code = txtCode.Text.Trim();
            if (code.Length == 0)
                code = CheckService.NewECheckCode(specid, m_SpecRow["SpecCode"].ToString(), typeid);
            // _IsUserItem is only passed when adding; the update call does not take it.
            if (m_ItemRow == null)
                CheckService.AddECheckItem(_IsUserItem, specid, typeid, code, txtText.Text.Trim(), m_Count + 1, plateid);
            else
                CheckService.UpdateECheckItem(Convert.ToInt32(m_ItemRow["ItemID"]), specid, typeid, code, txtText.Text.Trim(), plateid);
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
