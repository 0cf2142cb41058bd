/*
 * A user control that lets the user pick, save and delete named layer templates kept by a web
 * service, and apply them to in-memory layer tables. Init hooks the template-type combo and
 * selects its first entry, which loads that type's template list into _Temps and binds it to
 * cbTemps. Picking a template fetches its layer records into _CurrLayers; then either
 * TemplateChanged is raised or SetLayers copies the records onto the rows of _Layers. Saving
 * writes the rows of _Layers back as records of a new or existing template. A text box filters the
 * DefaultView of the table for _CurrSpec.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.Forms
{
    public partial class UCLayerTemplate : UserControl
    {
        #region 私有属性

        /// <summary>
        /// 图层显示：1，图层编辑：2，应用图层：3
        /// </summary>
        private int _UseType = 1;

        /// <summary>
        /// Key into _Layers whose first table the text filter acts on; set by SetCurrSpec, or by
        /// SetLayers(DataSet) to its own one-row key.
        /// </summary>
        DataRow _CurrSpec = null;
        DataSet _CurrLayers = null;
        /// <summary>
        /// Maps a key row with the columns 图层 (bool check) and 模板名 to a DataSet whose first table
        /// lists layers; the key's 模板名 is matched against the template's 构件类型 column.
        /// </summary>
        Dictionary<DataRow, DataSet> _Layers = null;
        /// <summary>
        /// Used alone as the row filter when the filter text is empty, and joined with "and" to
        /// every typed filter.
        /// </summary>
        string _DefaultFilter = string.Empty;
        /// <summary>
        /// Gray placeholder colour, matching the text box's colour as the designer sets it.
        /// </summary>
        Color _MsgDefaultColor = SystemColors.WindowFrame;
        /// <summary>
        /// Shown as placeholder text while the box is empty; Enter and KeyDown compare against it
        /// to tell it apart from real input.
        /// </summary>
        const string _FilterMessage = "多个图层用逗号隔开，按回车键后过滤";
        /// <summary>
        /// Template list for the chosen type; row 0 is a blank entry that LoadTemplates inserts, so
        /// index 0 means no template.
        /// </summary>
        DataSet _Temps = null;
        #endregion

        #region 公开属性

        /// <summary>
        /// 当前编辑的图层集合
        /// </summary>
        public DataSet CurrLayers
        {
            // Holds the records of the template last picked in cbTemps, or null before any pick.
            get { return _CurrLayers; }
        }

        /// <summary>
        /// 模板改变
        /// </summary>
        public event EventHandler TemplateChanged;

        /// <summary>
        /// 默认过滤
        /// </summary>
        public string DefaultLayerFilter
        {
            // Read by tbFilter_KeyDown each time Return is pressed, so a new value takes effect on
            // the next filter.
            get { return _DefaultFilter; }
            set { _DefaultFilter = value; }
        }

        /// <summary>
        /// 过滤改变
        /// </summary>
        public event EventHandler FilterChanged;

        #endregion

        /// <summary>
        /// The filter box starts empty, so calling the Leave handler puts the placeholder in it.
        /// </summary>
        public UCLayerTemplate()
        {
            InitializeComponent();
            tbFilter_Leave(null, null);
        }

        #region 公开函数

        /// <summary>
        /// 初始化控件
        /// </summary>
        /// <param name="useType">类型，图层显示：1，图层编辑：2，应用图层：3</param>
        public void Init(int useType)
        {
            // Read by SetLayers and the save handler to decide between display mode (1) and
            // check-box modes (2, 3).
            _UseType = useType;
            // Hooked here instead of in the designer, so no template list is loaded before Init
            // runs.
            cbTempTypes.SelectedIndexChanged += new EventHandler(cbTempTypes_SelectedIndexChanged);
            // The index moves from -1 to 0, which fires the handler above and loads the templates
            // of the first type.
            cbTempTypes.SelectedIndex = 0;
        }

        /// <summary>
        /// 设置钢构件规格（可选）
        /// </summary>
        public void SetCurrSpec(DataRow currSpec)
        {
            // Must be a key of the dictionary passed to SetLayers, since the filter looks it up
            // there.
            _CurrSpec = currSpec;
        }

        /// <summary>
        /// 设置图层
        /// </summary>
        public void SetLayers(DataSet dsLaysers)
        {
            // Wraps one DataSet in a one-entry dictionary keyed by a new row with 图层 true and an
            // empty 模板名, and makes that row the filter target.
            DataTable dt = new DataTable();
            dt.Columns.Add("图层", typeof(bool));
            dt.Columns.Add("名称", typeof(string));
            dt.Columns.Add("模板名", typeof(string));
            DataRow dr = dt.NewRow();
            dr["图层"] = true;
            dr["名称"] = string.Empty;
            dr["模板名"] = string.Empty;
            dt.Rows.Add(dr);

            _CurrSpec = dr;
            _Layers = new Dictionary<DataRow, DataSet>();
            _Layers[dr] = dsLaysers;
            // With the empty 模板名, template records match only where 构件类型 is ''.
            SetLayers(_Layers, false);
        }

        /// <summary>
        /// 设置图层
        /// </summary>
        public void SetLayers(Dictionary<DataRow, DataSet> dsLaysers)
        {
            SetLayers(dsLaysers, false);
        }

        /// <summary>
        /// 设置图层
        /// </summary>
        public void SetLayers(Dictionary<DataRow, DataSet> dsLaysers, bool templateChanged)
        {
            SetLayers(dsLaysers, templateChanged, false);
        }

        /// <summary>
        /// 设置图层
        /// </summary>
        public void SetLayers(Dictionary<DataRow, DataSet> dsLaysers, bool templateChanged, bool showColorName)
        {
            try
            {
                // Stored before the checks below, so the filter and save handlers see the new
                // layers even when nothing is applied.
                _Layers = dsLaysers;
                if (_Layers == null)
                    return;
                if (_CurrLayers == null)
                    return;
                if (cbTemps.SelectedIndex < 0)
                    return;
                // Row 0 has no 模板ID; a value below 1 means no saved template is chosen.
                int tempTypeID = Convert.ToInt32(cbTemps.SelectedValue);
                if (tempTypeID < 1)
                    return;
                // In modes 2 and 3 check states change only when a template was just chosen, so
                // calls from a host leave the user's checks alone.
                if (!templateChanged && (_UseType == 2 || _UseType == 3))
                    return;

                List<string> lTempNames = new List<string>();
                foreach (KeyValuePair<DataRow, DataSet> dv in _Layers)
                {
                    DataSet ds = _Layers[dv.Key];
                    foreach (DataRowView drv in ds.Tables[0].DefaultView)
                    {
                        string tName = dv.Key["模板名"].ToString();

                        // Finds the template records for this key and layer; a key with 模板名 "梁"
                        // and layer "A" gives the query 构件类型='梁' and 图层='A'.
                        DataRow[] cdrs = _CurrLayers.Tables[0].Select(
                            string.Format("构件类型='{0}' and 图层='{1}'", tName, drv["图层"]));

                        if (_UseType == 1)
                        {
                            #region 图层显示

                            // Only the first match is used; a layer with no record keeps its
                            // current colour and flags.
                            if (cdrs.Length > 0)
                            {
                                drv.Row["颜色"] = AcadColors.GetAcadColor(cdrs[0]["颜色"].ToString());
                                // An empty value counts as 0, and only the value 1 turns the flag
                                // on.
                                drv.Row["开"] = Convert.ToInt32(cdrs[0]["开"] == DBNull.Value ? 0 : cdrs[0]["开"]) == 1;
                                drv.Row["冻结"] = Convert.ToInt32(cdrs[0]["冻结"] == DBNull.Value ? 0 : cdrs[0]["冻结"]) == 1;
                                drv.Row["锁定"] = Convert.ToInt32(cdrs[0]["锁定"] == DBNull.Value ? 0 : cdrs[0]["锁定"]) == 1;
                                AcadColors.SetLayerColorDisplayName(drv.Row, showColorName);
                            }

                            #endregion
                        }
                        else if (_UseType == 2 || _UseType == 3)
                        {
                            // A layer is checked exactly when the template has a record for it.
                            bool selected = cdrs.Length != 0;
                            drv.Row["图层"] = selected;
                            // Collects each distinct non-empty 模板名 that has at least one matched
                            // layer.
                            if (selected && !string.IsNullOrEmpty(tName) && !lTempNames.Contains(tName))
                                lTempNames.Add(tName);
                        }
                    }
                }
                #region 勾选构件类型
                // Each key row is checked only if its 模板名 was collected; if none were, the key
                // rows keep their check states.
                if (lTempNames.Count > 0)
                {
                    foreach(KeyValuePair<DataRow, DataSet> dv in _Layers)
                    {
                        dv.Key["图层"] = lTempNames.Contains(dv.Key["模板名"].ToString());
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed; rows already changed before the error keep
                // their new values.
                Log.Write(ex);
            }
        }

        #endregion

        #region 控件事件

        private void tbFilter_Enter(object sender, EventArgs e)
        {
            tbFilter.ForeColor = SystemColors.WindowText;
            // Only the placeholder is cleared, so typed text stays when focus returns.
            if (tbFilter.Text == _FilterMessage)
            {
                tbFilter.Text = string.Empty;
            }
        }

        private void tbFilter_Leave(object sender, EventArgs e)
        {
            // Only an empty or all-space box gets the placeholder back.
            if (tbFilter.Text.Trim() == string.Empty)
            {
                tbFilter.ForeColor = _MsgDefaultColor;
                tbFilter.Text = _FilterMessage;
            }
        }

        /// <summary>
        /// 按下回车搜索图层
        /// </summary>
        private void tbFilter_KeyDown(object sender, KeyEventArgs e)
        {
            if (_Layers == null)
                return;
            // Placeholder text is never used as a filter.
            if (tbFilter.Text == _FilterMessage)
                return;
            if (e.KeyCode == Keys.Return)
            {
                string filter = tbFilter.Text.Trim();
                if (string.IsNullOrEmpty(filter))
                {
                    // An empty box resets the view to the default filter alone.
                    _Layers[_CurrSpec].Tables[0].DefaultView.RowFilter = DefaultLayerFilter;
                }
                else
                {
                    try
                    {
                        // The full-width comma becomes an ASCII comma and all spaces are removed,
                        // so "A， B" becomes "A,B". Each comma-separated part then forms a pattern
                        // matching names that end with it.
                        filter = filter.Replace("，", ",").Replace(" ", "");
                        // For "A,B" this builds "(图层 like '%A' or 图层 like '%B')", matching layer
                        // names that end in A or B.
                        StringBuilder filterBuilder = new StringBuilder(
                            "(图层 like '%" + string.Join("' or 图层 like '%", filter.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) + "')");
                        if (!string.IsNullOrEmpty(DefaultLayerFilter))
                        {
                            // With a default filter "X" the result is "(...) and X".
                            filterBuilder.Append(" and " + DefaultLayerFilter + "");
                        }
                        _Layers[_CurrSpec].Tables[0].DefaultView.RowFilter = filterBuilder.ToString();
                    }
                    catch { }
                }
                // Raised on every Return that passes the checks above, including when setting the
                // filter failed.
                if (FilterChanged != null)
                {
                    FilterChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Sends the user and template name to the service and returns its result as an integer, or
        /// -1 when it returns null; the caller takes a positive value as the ID of an existing
        /// template.
        /// </summary>
        int AddLayerTemp(string templateName, string userId)
        {
            //先查询
            ParameterBuilder psSelect = new ParameterBuilder();
            psSelect.AddParameter("@UserID", userId);
            psSelect.AddParameter("@TempName", templateName);
            object objSelect = WebService.CallObject(DataService.DataServiceUrl, "AddLayerTemp", psSelect);
            return objSelect == null ? -1 : Convert.ToInt32(objSelect);
        }

        /// <summary>
        /// 置前窗口
        /// </summary>
        void SetMessage()
        {
            // Needs the control to be on a form; called before each dialog so the dialog opens
            // over the host window.
            FindForm().BringToFront();
        }

        /// <summary>
        /// Called after each dialog closes, bringing the host form to the front again.
        /// </summary>
        void SetMessageFront()
        {
            FindForm().BringToFront();
        }

        /// <summary>
        /// 保存图层模板到服务器并应用本地
        /// </summary>
        private void btnNewTemp_Click(object sender, EventArgs e)
        {
            if (_Layers == null)
                return;
            try
            {
                // The combo is editable, so this is either a listed name or a newly typed one.
                string templateName = cbTemps.Text.Trim();
                if (string.IsNullOrEmpty(templateName))
                {
                    SetMessage();
                    BIMHelper.ShowMessage(this.FindForm(), "请输入方案名称后按【保存方案】按钮");
                    SetMessageFront();
                    cbTemps.Focus();
                    return;
                }

                bool success = false;
                string msg = null;
                string sql = null;
                bool isNewTemp = false;
                ParameterBuilder ps = null;

                string userId = WebService.s_UserID;
                int newTempID = AddLayerTemp(templateName, userId);
                // An existing name is overwritten only after the user agrees.
                if (newTempID > 0)
                {
                    SetMessage();
                    DialogResult r = BIMHelper.ShowQuestion(this.FindForm(), "已存在此方案名，是否覆盖保存？");
                    SetMessageFront();
                    if (r != DialogResult.Yes)
                        return;
                }
                else
                {
                    #region 添加模板记录
                    isNewTemp = true;
                    // Combo index 0 gives tag 1 and index 1 gives tag 2.
                    int tmpTypeID = cbTempTypes.SelectedIndex + 1;
                    ps = new ParameterBuilder();
                    ps.AddParameter("@TempName", templateName);
                    ps.AddParameter("@UserID", userId);
                    ps.AddParameter("@TmpTypeID", _UseType);
                    ps.AddParameter("@TmpTagID", tmpTypeID);
                    object obj = WebService.CallObject(DataService.DataServiceUrl, "AddLayerTemp", ps);
                    if (obj == null)
                    {
                        SetMessage();
                        BIMHelper.ShowMessage(this.FindForm(), "保存方案信息失败：" + sql);
                        SetMessageFront();
                        return;
                    }
                    newTempID = Convert.ToInt32(obj);
                    #endregion
                }

                #region 先删除图层模板
                ps = new ParameterBuilder();
                ps.AddParameter("@TempID", newTempID);
                // Removes the template's current layer records, so an overwrite replaces them
                // instead of adding to them.
                WebService.CallBool(DataService.DataServiceUrl, "DelLayerTemp", ps);
                #endregion

                foreach (KeyValuePair<DataRow, DataSet> dv in _Layers)
                {
                    // In modes 2 and 3 only checked key rows are saved.
                    if ((_UseType == 2 || _UseType == 3) && !Convert.ToBoolean(dv.Key["图层"]))
                        continue;

                    string tName = dv.Key["模板名"].ToString();
                    // Walks the DefaultView, so rows hidden by the current filter are not saved.
                    foreach (DataRowView drv in _Layers[dv.Key].Tables[0].DefaultView)
                    {
                        // In modes 2 and 3 only checked layers are saved; mode 1 saves every
                        // visible row.
                        if ((_UseType == 2 || _UseType == 3) && !Convert.ToBoolean(drv["图层"]))
                            continue;

                        ps = new ParameterBuilder();
                        ps.AddParameter("@TmpID", newTempID);
                        ps.AddParameter("@Layer", drv["图层"]);
                        ps.AddParameter("@IsOn", Convert.ToBoolean(drv["开"]) ? 1 : 0);
                        ps.AddParameter("@IsFrozen", Convert.ToBoolean(drv["冻结"]) ? 1 : 0);
                        ps.AddParameter("@IsLocked", Convert.ToBoolean(drv["锁定"]) ? 1 : 0);
                        ps.AddParameter("@ACColor", AcadColors.GetAcadColorStr(drv["颜色"] as Autodesk.AutoCAD.Colors.Color));
                        // An empty 模板名 is stored as null.
                        ps.AddParameter("@ObjType", tName.Length == 0 ? null : tName);

                        success = WebService.CallBool(DataService.DataServiceUrl, "AddLayerTemp1", ps);
                        // Saving stops at the first record the service rejects.
                        if (!success)
                        {
                            SetMessage();
                            BIMHelper.ShowMessage(this.FindForm(), "保存模板记录信息失败：" + sql);
                            SetMessageFront();
                            return;
                        }
                    }
                }

                SetMessage();
                BIMHelper.ShowMessage(this.FindForm(), "保存方案成功");
                SetMessageFront();
                // A new template is added to the list here instead of reloading it from the
                // service.
                if (isNewTemp)
                {
                    if (_Temps != null)
                    {
                        DataRow nr = _Temps.Tables[0].NewRow();
                        nr["模板ID"] = newTempID;
                        nr["模板名"] = templateName;
                        nr["模板类型"] = _UseType;
                        nr["用户名"] = WebService.s_UserID;
                        _Temps.Tables[0].Rows.Add(nr);
                        // Selecting the new row fires cbTemps_SelectedIndexChanged, which fetches
                        // the saved records again.
                        cbTemps.SelectedValue = newTempID;
                    }
                }
            }
            catch (Exception ex)
            {
                SetMessage();
                BIMHelper.ShowMessage(this.FindForm(), "保存方案失败：" + ex.Message);
                SetMessageFront();
                Log.Write(ex);
            }
        }

        /// <summary>
        /// 删除图层模板
        /// </summary>
        private void btnSaveTemp_Click(object sender, EventArgs e)
        {
            int tmpIndex = cbTemps.SelectedIndex;
            // Index 0 is the blank entry and cannot be deleted.
            if (tmpIndex < 1)
                return;

            int templateID = Convert.ToInt32(cbTemps.SelectedValue);
            if (templateID > 0)
            {
                SetMessage();
                DialogResult r = BIMHelper.ShowQuestion(this.FindForm(), "是否删除已保存方案？");
                SetMessageFront();
                if (r == DialogResult.Yes)
                {
                    ParameterBuilder ps = new ParameterBuilder();
                    ps.AddParameter("@TempID", templateID);

                    WebService.CallBool(DataService.DataServiceUrl, "DeleteLayerTemp", ps);
                    // Removing the row from _Temps updates the bound combo at once.
                    DataRow[] rowDeleteT = _Temps.Tables[0].Select(
                        string.Format("模板ID={0}", templateID));
                    foreach(DataRow dr in rowDeleteT)
                    {
                        _Temps.Tables[0].Rows.Remove(dr);
                    }                    
                }
            }
        }

        /// <summary>
        /// 按模板类型加载模板列表
        /// </summary>
        private void LoadTemplates()
        {
            // The service call below does not run when no type is chosen.
            if (cbTempTypes.SelectedIndex < 0)
                return;
            // Template type IDs start at 1, one above the combo index.
            int tagIndex = cbTempTypes.SelectedIndex + 1;

            Dictionary<string, object> ps = new Dictionary<string, object>();
            ps["TmpTypeID"] = tagIndex;
            ps["UserID"] = _UseType;
            _Temps = WebService.CallDataSet(DataService.DataServiceUrl, "LayerTempType", ps);

            // The blank first row lets the user clear the choice or type a new name.
            DataRow newRow = _Temps.Tables[0].NewRow();
            newRow["模板类型"] = -1;
            newRow["模板名"] = String.Empty;
            _Temps.Tables[0].Rows.InsertAt(newRow, 0);

            cbTemps.DisplayMember = "模板名";
            cbTemps.ValueMember = "模板ID";
            cbTemps.DataSource = _Temps.Tables[0].DefaultView;
            // Selecting the blank row disables the delete button through the selection handler.
            cbTemps.SelectedIndex = 0;
        }

        /// <summary>
        /// 选择模板类型的事件
        /// </summary>
        private void cbTempTypes_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadTemplates();
        }

        /// <summary>
        /// 选择模板后加载模板图层到图层模板里
        /// </summary>
        private void cbTemps_SelectedIndexChanged(object sender, EventArgs e)
        {
            int tempIndex = cbTemps.SelectedIndex;
            // Nothing is loaded for the blank entry, and delete stays disabled.
            if (tempIndex < 1)
            {
                btnSaveTemp.Enabled = false;
                return;
            }

            int templateID = Convert.ToInt32(cbTemps.SelectedValue);
            if (templateID > 0)
            {
                ParameterBuilder ps = new ParameterBuilder();
                ps.AddParameter("@TmpID", templateID);
                // Replaces the records SetLayers matches against.
                _CurrLayers = WebService.CallDataSet(DataService.DataServiceUrl, "CurrLayers", ps);
                DataRowView cdrTemplate = cbTemps.SelectedItem as DataRowView;
                // Only the user who saved a template can delete it.
                btnSaveTemp.Enabled = cdrTemplate["用户名"].ToString() == WebService.s_UserID;

                // With no TemplateChanged subscriber the control applies the template itself,
                // passing true so modes 2 and 3 apply it too; otherwise it only raises the event.
                if (TemplateChanged == null)
                    SetLayers(_Layers, true);
                else
                    TemplateChanged(this, EventArgs.Empty);
            }
            else
            {
                btnSaveTemp.Enabled = false;
            }
        }

        /// <summary>隐藏图层过滤</summary>
        public void HideFilter()
        {
            // pnlLayerTemp is docked to fill, so it takes the freed space.
            pnlFilter.Hide();
        }

        /// <summary>显示图层过滤</summary>
        public void ShowFilter()
        {
            // Docked to the top, the panel sits above the template controls again.
            pnlFilter.Show();
        }

        #endregion
    }
}
