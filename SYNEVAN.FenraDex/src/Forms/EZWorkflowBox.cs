using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using System.Data;
using SYNEVAN.FenraDex.Helper;

namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 图档工作流（设计师：待提交；进行中；审核中；校审收图部分使用另外自己控件，本控件绑定数据表工作流表b_myworkitem）
    /// </summary>
    public partial class EZWorkflowBox : UserControl
    {
        string m_type;
        /// <summary>
        /// Application id for the current type; it goes to every data query, and its emptiness
        /// blocks loading.
        /// </summary>
        string m_appID;
        /// <summary>
        /// 数据字典中维护的图纸分类字段 b_drawing表 id自动编号
        /// </summary>
        internal const string c_cadmyworkitem_dataid = "b01a71c9-6078-4da8-8f02-8c90530c5f16";
        /// <summary>
        /// 数据字典中维护的已经提交，显示返回按钮
        /// </summary>
        const string c_drawing_selected = "b4484486-03d9-4f4b-b33b-5bd8404533d9";
        /// <summary>
        /// 数据字典中维护的审核中，显示撤销按钮
        /// </summary>
        const string c_drawing_audit = "5545ce8c-c2a1-4573-9d04-e5f6fb1c57ff";
        /// <summary>
        /// 数据字典中维护的归档已经办理完成按钮
        /// </summary>
        const string c_drawing_archived = "b71e7db9-6fca-4fef-891c-6fe8fedddeee";

        /// <summary>
        /// Placeholder text shown in the filter box; GetFilterValue and the focus handlers compare
        /// against it to tell a real keyword from the hint.
        /// </summary>
        string m_filterName;
        string m_processor;
        DataTable m_DrawingTypeDT;
        /// <summary>
        /// Keyword from the last GetFilterValue call, or null; LoadTreeView reads it to decide
        /// whether an empty result is reported.
        /// </summary>
        string m_filterKeyword;
        public EZWorkflowBox()
        {
            InitializeComponent();
            m_type = null;
            m_appID = null;
            m_filterName = FrameUtilLangRes.GetLangResValueThis("label7_text");
            m_processor = null;
            m_DrawingTypeDT = null;
            m_filterKeyword = null;
        }

        /// <summary>
        /// 加载图纸信息，包括图纸提交需要修改的地方，也包括正在处理的数据
        /// </summary>
        public void LoadData(string type)
        {
            // The open button is always shown; back and revoke start hidden and only the
            // Processing and Audit cases show one of them.
            this.toolStripButton1.Visible = true;
            this.toolStripButton2.Visible = false;
            this.toolStripButton3.Visible = false;
            m_type = type;
            switch (type)
            {
                case "Todo":
                    m_appID = "9c70256f-9d98-4645-8ebd-eba5a7b1f70a";
                    this.toolStripButton1.Text = FrameUtilLangRes.GetLangResValueThis("page1_Params_UseOperate");
                    break;
                case "Processing":
                    m_appID = "acb917ea-f945-4915-82ee-055f06085cae";
                    this.toolStripButton2.Visible = true;
                    break;
                case "Archived":
                    m_appID = "6b5151d1-4bbd-46a7-bf52-60909ffb2ad7";
                    break;
                case "Audit":
                    m_appID = "fbeae4bb-6be6-490a-ac04-f891b4cb0a52";
                    this.toolStripButton3.Visible = true;
                    break;
            }
            // m_appID is only set by the four known cases, so with no earlier successful call an
            // unrecognized type reaches this message with the type appended.
            if (string.IsNullOrEmpty(m_appID))
            {
                BIMHelper.ShowMessage(FrameUtilLangRes.GetLangResValueThis("page1_Message_NoType") + type);
            }
            else
            {
                this.Refresh();
                LoadTreeView();
            }
        }

        private string GetFilterValue()
        {
            // The trimmed text counts as a keyword unless it equals the placeholder, in which case
            // null is both stored and returned.
            m_filterKeyword = filterTxtBox.Text.Trim();
            if (m_filterKeyword == m_filterName)
            {
                m_filterKeyword = null;
            }

            return m_filterKeyword;
        }

        /// <summary>
        /// 加载数据源
        /// </summary>
        private DataSet LoadDataSource(string key)
        {
            string typeSortSQLFormat = null;
            string typeNameSQLFormat = null;
            ParameterBuilder parameters = new ParameterBuilder();
            // A null key requests the top level, so custom SQL fragments are passed; a non-null
            // key passes no fragments and sends the key as the KEY parameter instead.
            if (string.IsNullOrEmpty(key))
            {
                // {0} is the table name and {1} extra where conditions. The inner UNION takes root
                // rows (GUID_PARENT null) plus rows that are the PARENT_GUID of some row with
                // IS_FINAL '0', both limited to @OPERATOR and @APP_ID. SORT joins the type's SORT
                // with ORDER_INDEX as nvarchar(8), so type 'A' and index 3 give 'A3'; results are
                // capped at 100 rows.
                typeSortSQLFormat = @"Top 100 * FROM (SELECT  (c.SORT + Convert(nvarchar(8),d.ORDER_INDEX)) AS SORT, {0}.*
FROM
(
 select {0}.*  from {0} inner join b_mydrawing m on m.itemid = {0}.id
inner join b_drawing d on m.DrawingID =d.id
where m.Processor = @OPERATOR AND {0}.GUID_PARENT IS NULL AND m.APP_ID=@APP_ID
UNION
select {0}.* from {0} 
inner join (
            select PARENT_GUID 
            from {0} 
            where IS_FINAL = '0'
            ) b on b.PARENT_GUID = {0}.ID
inner join b_mydrawing m on m.itemid = {0}.id
where m.Processor = @OPERATOR AND m.APP_ID=@APP_ID) {0} 
inner join b_drawingType c on {0}.TypeID=c.id
inner join b_mydrawing m on m.itemid = {0}.id and m.APP_ID=@APP_ID inner join b_drawing d on m.DrawingID =d.id
) a Where 1=1 {1}";

                typeNameSQLFormat = @" Order by SORT,BILL_NAME";
            }
            else
            {
                parameters.AddParameter("KEY", key);
            }

            // GetFilterValue is called here, so every load, including child expansion, re-reads
            // the filter box.
            return DataService.OpenDataView(false, m_appID, m_processor, true, -1, -1, m_DrawingTypeDT, null,
                GetFilterValue(), false, parameters.GlobalParams, typeSortSQLFormat, typeNameSQLFormat);
        }

        /// <summary>
        /// 加载数据表框
        /// </summary>
        private void LoadTreeView()
        {
            DataSet ds = null;
            try
            {
                ds = LoadDataSource(null);
            }
            catch (Exception ex)
            {
                // On a failed query the error is logged and shown, a hosting BaseForm is closed,
                // and the existing nodes are left in place.
                Log.Write(ex);
                BIMHelper.ShowMessage(ex.Message);
                if (this.FindForm() is BaseForm)
                {
                    this.FindForm().Close();
                }

                return;
            }
            // Nodes are cleared only after a successful query, so an empty result leaves an empty
            // tree.
            this.treeView1.Nodes.Clear();
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                this.treeView1.ImageList = BIMDesignPanel.Instance.CatalogTreeView.ImageList;
                this.treeView1.BeginUpdate();
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    TreeNode node = new TreeNode();
                    // Top-level nodes get no Tag, so selecting one yields no row for the button
                    // handlers.
                    node.ImageKey = node.SelectedImageKey = "drawing-fill";
                    node.Text = dr[GLDrawingTable.TITLE].ToString();
                    // The empty child has a null Tag; it shows the expand glyph and marks the node
                    // as not yet loaded for IsLoadedChilded.
                    node.Nodes.Add(new TreeNode());
                    this.treeView1.Nodes.Add(node);
                }

                this.treeView1.EndUpdate();
            }
            else if (!string.IsNullOrEmpty(m_filterKeyword))
            {
                BIMHelper.ShowMessage(this, FrameUtilLangRes.GetLangResValueThis("Form1_Text"));
            }
        }
        /// <summary>
        /// 得到选择数据行集合
        /// </summary>
        public List<DataRow> GetSelectedRows()
        {
            List<DataRow> rows = new List<DataRow>();
            // The tree allows a single selection, so the list holds at most one row and is empty
            // for top-level nodes or no selection.
            if (treeView1.SelectedNode != null && treeView1.SelectedNode.Tag is DataRow)
            {
                rows.Add(treeView1.SelectedNode.Tag as DataRow);
            }
            return rows;
        }
        /// <summary>
        /// 获取选择项的ID
        /// </summary>
        public string GetSelectedids()
        {
            // Ids are joined with commas in row order, for example rows with id 5 and 9 give
            // "5,9"; an empty selection gives an empty string, which the back and revoke handlers
            // treat as nothing to do.
            StringBuilder sb = new StringBuilder();
            List<DataRow> drs = GetSelectedRows();
            foreach (DataRow dr in drs)
            {
                if (sb.Length > 0)
                {
                    sb.Append(",");
                }
                sb.Append(dr["id"]);
            }
            return sb.ToString();
        }
        /// <summary>
        /// 图纸打开
        /// </summary>
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            List<DataRow> rows = GetSelectedRows();
            foreach (DataRow dr in rows)
            {
                bool viewOnly = m_type != "Todo";
                string state = dr["State"].ToString();
                int itemid = Convert.ToInt32(dr["dataid"]);

                // The callback reloads the tree only for editable opens, since a view-only open is
                // not expected to change item state.
                FlowService.OpenWorkflowItem(state, itemid, viewOnly, false, (s2, e2) =>
                    {
                        if (!viewOnly)
                        {
                            LoadTreeView();
                        }
                    });
            }
        }
        /// <summary>
        /// 图纸返回
        /// </summary>
        private void toolStripButtonBack_Click(object sender, EventArgs e)
        {
            string Todoids = GetSelectedids();
            if (!string.IsNullOrEmpty(Todoids))
            {
                // The remark dialog must return OK before the return request is sent; the entered
                // remark is passed with the ids.
                using (FrmRemark f = new FrmRemark())
                {
                    if (f.ShowDialog() == DialogResult.OK)
                    {
                        try
                        {
                            string err = null;
                            // On success the tree is reloaded to drop the returned item; on
                            // failure the service's error text is appended to the message.
                            bool ret = FlowService.GetBackWorkItem(Todoids, f.Remark, out err);
                            if (ret)
                            {
                                LoadTreeView();
                            }
                            else
                            {
                                BIMHelper.ShowMessage(FrameUtilLangRes.GetLangResValueThis("EZWorkflowBox_Message_ReturnFail") + err);
                            }
                        }
                        catch (Exception ex)
                        {
                            BIMHelper.ShowMessage(ex.Message);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 图纸撤销
        /// </summary>
        private void toolStripButtonCancel_Click(object sender, EventArgs e)
        {
            string Todoids = GetSelectedids();
            if (!string.IsNullOrEmpty(Todoids))
            {
                // The revoke request is sent only after the user answers Yes to the confirmation.
                DialogResult resultValue = BIMHelper.ShowQuestion(FrameUtilLangRes.GetLangResValueThis("ColSectionSteelForm_Statement_SureDelete"));
                if (resultValue == DialogResult.Yes)
                {
                    try
                    {
                        string err = null;
                        bool ret = FlowService.RestoreWorkItemState(Todoids, out err);
                        if (ret)
                        {
                            LoadTreeView();
                        }
                        else
                        {
                            BIMHelper.ShowMessage(FrameUtilLangRes.GetLangResValueThis("EZWorkflowBox_ManageFormSteal_Message_CancelFail") + err);
                        }
                    }
                    catch (Exception ex)
                    {
                        BIMHelper.ShowMessage(ex.Message);
                    }
                }
            }
        }
        /// <summary>
        /// 刷新数据表
        /// </summary>
        private void LoadTreeView(object sender, EventArgs e)
        {
            LoadTreeView();
        }

        private void treeView1_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Double-clicking a node behaves exactly like the open button on the current
            // selection.
            toolStripButton1_Click(null, null);
        }
        /// <summary>
        /// 判断子项是否加载
        /// </summary>
        private bool IsLoadedChilded(TreeNode node)
        {
            // True only while the node still has just the single placeholder child with a null
            // Tag, meaning its children have not been loaded; loaded children carry DataRow tags,
            // so each node is queried once.
            return node.Nodes.Count == 1 && node.Nodes[0].Tag == null;
        }

        private void treeView1_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            try
            {
                // 加载子项
                if (IsLoadedChilded(e.Node))
                {
                    // The parent node's displayed title is the lookup key for its children.
                    DataSet ds = LoadDataSource(e.Node.Text);

                    e.Node.Nodes.Clear();

                    if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                    {
                        this.treeView1.BeginUpdate();
                        // Used only to skip rows whose id was already added, so a duplicated id
                        // from the query yields a single child node.
                        Dictionary<string, TreeNode> dicNodes = new Dictionary<string, TreeNode>();
                        foreach (DataRow dr in ds.Tables[0].Rows)
                        {
                            string bizruleID = DataUtility.GetValue(dr, "id");
                            if (dicNodes.ContainsKey(bizruleID))
                            {
                                continue;
                            }
                            TreeNode subNode = new TreeNode();
                            subNode.ImageKey = "Base:Entity";
                            subNode.SelectedImageKey = "Base:Entity";
                            subNode.Text = DataUtility.GetValue(dr, GLDrawingTable.BILL_NAME);
                            // The row stored in Tag is what GetSelectedRows returns and what the
                            // open, back and revoke handlers read.
                            subNode.Tag = dr;
                            e.Node.Nodes.Add(subNode);
                            dicNodes[bizruleID] = subNode;
                        }
                        this.treeView1.EndUpdate();
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the node's children are removed, so it shows no placeholder and will
                // not be queried again; the error is only logged.
                e.Node.Nodes.Clear();
                this.treeView1.EndUpdate();
                Log.Write(ex);
            }
        }

        /// <summary>
        /// 筛选文本框事件
        /// </summary>
        private void filterTxtBox_Enter(object sender, EventArgs e)
        {
            // Focusing the box clears the placeholder and restores normal text color so the user
            // types into an empty field.
            if (filterTxtBox.Text.Trim() == m_filterName)
            {
                filterTxtBox.Text = string.Empty;
                filterTxtBox.ForeColor = System.Drawing.SystemColors.WindowText;
            }
        }

        private void filterTxtBox_Leave(object sender, EventArgs e)
        {
            // Leaving the box empty puts the placeholder back and greys it out; a real keyword
            // keeps its text.
            if (filterTxtBox.Text.Trim() == string.Empty)
            {
                filterTxtBox.Text = m_filterName;
            }

            if (filterTxtBox.Text.Trim() == m_filterName)
            {
                filterTxtBox.ForeColor = System.Drawing.Color.Gray;
            }
        }

        private void filterTxtBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter triggers filtering; typing alone does not reload the tree.
            if (e.KeyCode == Keys.Return)
            {
                LoadTreeView(sender, e);
            }
        }

    }
}
