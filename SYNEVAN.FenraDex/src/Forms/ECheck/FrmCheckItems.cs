/*
 * Runs a dialog where a reviewer writes or picks a problem description and chooses the check type,
 * plate, problem shape, font and text size for a marker, then confirms with OK or with a
 * screenshot or image upload. Two UCCheckItems lists, one standard and one private, supply
 * descriptions by double-click, and the input button adds the typed text as a new private item.
 * OnLoad binds the combos and lists and restores the last tab, and OnShown restores font, shape
 * and sizes. SaveData validates, captures, persists every choice through BIMSetting and closes
 * with OK, after which the caller reads the results through the Get methods and
 * CheckScreenAffixID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;

namespace SYNEVAN.FenraDex.Forms.ECheck
{
    /// <summary>
    /// 审查条目定制
    /// </summary>
    public class FrmCheckItems : BaseForm
    {
        /// <summary>
        /// 标注文本字体注册表项名称
        /// </summary>
        internal const string c_TextFont = "ECheck_TextFont";
        /// <summary>
        /// 问题类型 图标 选择位置
        /// </summary>
        internal const string c_ShapeType = "ECheck_ShapeType";
        /// <summary>
        /// 标注文字高度 注册表名称
        /// </summary>
        internal const string c_TextHeight = "ECheck_TextHeight";
        /// <summary>
        /// 标注文字宽度 注册表名称
        /// </summary>
        internal const string c_TextWidth = "ECheck_TextWidth";
        /// <summary>
        /// 标注文字高度默认值
        /// </summary>
        public const int c_DefaultTextHeight = 900;
        /// <summary>
        /// 标注文字宽度默认值
        /// </summary>
        public const int c_DefaultTextWidth = 18000;
        /// <summary>
        /// 右键菜单输入提示
        /// </summary>
        internal const string c_input_tip = "右侧鼠标双击选定问题到此处";
        /// <summary>
        /// 选项卡索引 注册表名称
        /// </summary>
        internal const string c_TabIndex = "ECheck_TabIndex";

        /// <summary>
        /// 选定的审查条目
        /// </summary>
        private DataRow m_row;

        /// <summary>
        /// 只允许编辑问题描述
        /// </summary>
        private bool m_onlyText;

        /// <summary>
        /// 当前规范编码
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private String m_currSpec;

        /// <summary>
        /// 文字字体选择列表
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<String> m_textFonts;

        /// <summary>
        /// 是否隐藏修改问题按钮
        /// </summary>
        private bool m_hideModBtn;

        /// <summary>
        /// 系统截图返回附件编号
        /// </summary>
        private string m_screenshotAffixID;

        /// <summary>
        /// 当前规范编码
        /// </summary>
        public String CurrSpec
        {
            // Passed to both lists' LoadData in OnLoad, so a value set after the form has loaded
            // does not reach them.
            get { return m_currSpec; }
            set { m_currSpec = value; }
        }
        /// <summary>
        /// 文字字体选择列表
        /// </summary>
        public List<String> TextFonts
        {
            // Read only by InitFonts during OnShown; when it is null the font combo stays empty.
            get { return m_textFonts; }
            set { m_textFonts = value; }
        }

        /// <summary>
        /// 截图附件编号
        /// </summary>
        public string CheckScreenAffixID
        {
            // Filled only by SaveData's screenshot or upload branch, and holds whatever that call
            // returned, empty included; it is null while neither branch has run.
            get { return m_screenshotAffixID; }
        }

        /// <summary>
        /// Both focus handlers forward to helpers that SaveData and the double-click handler also
        /// call directly.
        /// </summary>
        private void Txt_Enter(object sender, EventArgs e)
        {
            Txt_EnterHide();
        }

        private void Txt_Leave(object sender, EventArgs e)
        {
            Txt_LeaveShow();
        }

        /// <summary>
        /// Shows the grey tip in an empty box; GetCheckText and SaveData later treat that exact tip
        /// text as no description.
        /// </summary>
        private void Txt_EnterHide()
        {
            // An empty box gets the grey tip text.
            if (txt_input.Text.Trim().Length == 0)
            {
                txt_input.Text = c_input_tip;
                txt_input.ForeColor = Color.Gray;
            }
        }

        /// <summary>
        /// SaveData and the double-click handler run this before reading or overwriting the box, so
        /// text set afterwards is black and the tip never reaches validation or the grid fill.
        /// </summary>
        private void Txt_LeaveShow()
        {
            txt_input.ForeColor = Color.Black;
            // Leaving restores black text and, if only the tip is present, clears it and returns
            // focus to the box.
            if (txt_input.Text.Trim() == c_input_tip)
            {
                txt_input.Text = String.Empty;
                txt_input.Focus();
            }
        }

        /// <summary>
        /// Leaves a browse-only view: the bottom row with the OK, close, input and push buttons is
        /// hidden along with the problem group.
        /// </summary>
        public void HideProblemInput()
        {
            btn_screenshot.Hide();
            pnl_buttons.Hide();
            pnl_problem.Hide();
            // Hiding the panels also turns off SaveData validation, since it checks
            // pnl_problem.Visible.
            m_onlyText = false;
        }

        /// <summary>
        /// In the base version only the tab removal can happen; otherwise two tabs are appended,
        /// one for plates and one for types, each holding a docked UserControl whose data waits
        /// until that tab is first selected.
        /// </summary>
        public void ShowDicEditTabs()
        {
            // In the base version the standard-items tab is removed unless m_hideModBtn is set.
            if (BIMConfig.IsFenraDexBaseVersion)
            {
                if (!m_hideModBtn)
                { 
                    this.tabControl1.TabPages.Remove(this.tabPage1);
                }
            }
            else
            {
                TabPage tpPlates = new TabPage("审查专业");
                UCCheckPlates ucPlates = new UCCheckPlates();
                ucPlates.Dock = DockStyle.Fill;
                tpPlates.Controls.Add(ucPlates);

                TabPage tpTypes = new TabPage("审查类别");
                UCCheckTypes ucTypes = new UCCheckTypes();
                ucTypes.Dock = DockStyle.Fill;
                tpTypes.Controls.Add(ucTypes);

                // Appended after the two designer tabs, so they sit at indexes 2 and 3, which
                // InitSelectedIndex can restore if this runs before the form loads.
                this.tabControl1.TabPages.Add(tpPlates);
                this.tabControl1.TabPages.Add(tpTypes);
                // Each extra tab loads its data on first selection only; IsLoaded stops a second
                // load.
                this.tabControl1.SelectedIndexChanged += delegate(object s, EventArgs e)
                {
                    // The lazy loader receives m_hideModBtn, the same flag the item lists get in
                    // OnLoad.
                    if (tabControl1.SelectedTab == tpPlates)
                    {
                        if (!ucPlates.IsLoaded)
                        {
                            ucPlates.LoadData(m_hideModBtn);
                        }
                    }
                    if (tabControl1.SelectedTab == tpTypes)
                    {
                        if (!ucTypes.IsLoaded)
                        {
                            ucTypes.LoadData(m_hideModBtn);
                        }
                    }
                };

            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The try covers every binding step, so a failure in the service calls or in either
            // list's LoadData lands in the one catch.
            try
            {
                // Combos are bound first, then the tab is restored, and only then do the lists
                // load.
                InitControls();
                InitSelectedIndex();
                // The standard list (false) and private list (true) are loaded before the
                // double-click handlers are attached.
                uC_DT1.LoadData(m_onlyText, m_currSpec, m_hideModBtn, false);
                uC_DT2.LoadData(m_onlyText, m_currSpec, m_hideModBtn, true);
                // Both grids share one handler, which reads the row from whichever grid raised the
                // event.
                uC_DT1.DgvCheckItems.DoubleClick += new EventHandler(DgvCheckItems_DoubleClick);
                uC_DT2.DgvCheckItems.DoubleClick += new EventHandler(DgvCheckItems_DoubleClick);
                // The save-on-change handler is attached after InitSelectedIndex has restored the
                // tab.
                tabControl1.SelectedIndexChanged += new EventHandler(tabControl1_SelectedIndexChanged);
            }
            catch (Exception ex)
            {
                // The message carries only the exception text; the full exception goes to the log.
                BIMHelper.ShowMessage("规范审查条目定制窗口加载数据出错！" + ex.Message);
                Log.Write(ex);
                // The form closes when loading fails, so it is never shown with partly bound
                // lists.
                this.Close();
            }
        }

        /// <summary>
        /// Attached in OnLoad only after InitSelectedIndex, so restoring the saved tab does not
        /// write the setting straight back.
        /// </summary>
        void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Every tab change is remembered so the next opening restores it.
            BIMSetting.SetSetting(c_TabIndex, tabControl1.SelectedIndex.ToString());
        }
        /// <summary>
        /// 初始化选项卡
        /// </summary>
        private void InitSelectedIndex()
        {
            // No saved value leaves the designer's SelectedIndex of 0, the standard-items tab when
            // it is present.
            string tabIndexString = BIMSetting.GetSetting(c_TabIndex);
            if (!String.IsNullOrEmpty(tabIndexString))
            {
                int index = 0;
                // The saved index is range-checked because the tab count varies: ShowDicEditTabs
                // may remove the standard tab or add two more.
                if (int.TryParse(tabIndexString, out index) && index > -1 && index < tabControl1.TabCount)
                {
                    // Example: a saved "3" with four tabs selects the types tab, and the change
                    // event runs the lazy loader from ShowDicEditTabs if that handler is already
                    // attached; a saved "3" with two tabs is ignored.
                    tabControl1.SelectedIndex = index;
                }
            }
        }

        /// <summary>
        /// Runs after OnLoad; the font list, shape and text-size boxes get their saved values here
        /// rather than in the designer.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            InitFonts();

            string shapeIndex = BIMSetting.GetSetting(c_ShapeType);
            // The saved value is the SelectedIndex written by SaveData, so it maps back to the
            // same entry of the fixed shape list; no setting means the first shape.
            cb_qtlx.SelectedIndex = string.IsNullOrEmpty(shapeIndex) ? 0 : Convert.ToInt32(shapeIndex);
            // 文字高度
            string heightStr = BIMSetting.GetSetting(c_TextHeight);
            // Maximum is raised before Value is assigned because NumericUpDown throws when Value
            // exceeds Maximum, and the default 900 or a saved value is above the default maximum
            // of 100.
            nud_height.Maximum = int.MaxValue;
            // The text saved by SaveData from nud_height.Text parses back here, e.g. "900" gives
            // 900; text that is not a number throws, since this method has no catch.
            nud_height.Value = decimal.Parse(string.IsNullOrEmpty(heightStr) ? c_DefaultTextHeight.ToString() : heightStr);
            // 文本宽度
            string width = BIMSetting.GetSetting(c_TextWidth);
            // Same order as for height: the default 18000 needs the larger Maximum in place first.
            nud_width.Maximum = int.MaxValue;
            // With no saved width the default 18000 is used, parsed from its own string form.
            nud_width.Value = decimal.Parse(string.IsNullOrEmpty(width) ? c_DefaultTextWidth.ToString() : width);
        }

        private void InitFonts()
        {
            if (this.TextFonts == null)
            {
                return;
            }

            string defaultSyleName = BIMSetting.GetSetting(c_TextFont);

            // The list is copied into the combo once; later changes to TextFonts do not show up.
            cb_txt_Font.Items.AddRange(this.TextFonts.ToArray());
            // A first item is selected before the saved or default font name is tried, so the list
            // has a selection to start from.
            cb_txt_Font.SelectedIndex = 0;

            //默认字体
            if (String.IsNullOrEmpty(defaultSyleName))
            {
                // Fallback name used when nothing was saved; the Text assignment below then picks
                // that entry if the font list holds it.
                defaultSyleName = "CK_ISOCP3";
            }

            //选择已选格式
            cb_txt_Font.Text = defaultSyleName;
        }

        /// <summary>
        /// Binds the check-type and plate combos to the first table of each service result, with
        /// the ID column as value and the name column as display text, so GetCheckTypeID and
        /// GetCheckPlateID read IDs while the settings store names.
        /// </summary>
        private void InitControls()
        {
            // Each combo box takes the first row as its default; SetSelectedValue then replaces it
            // with the remembered choice when that name still exists.
            DataSet ds = CheckService.GetTypeList();
            cb_checktype.DataSource = ds.Tables[0].DefaultView;
            cb_checktype.ValueMember = "Type_ID";
            cb_checktype.DisplayMember = "Type_Name";
            if (ds.Tables[0].Rows.Count > 0)
            {
                cb_checktype.SelectedIndex = 0;
            }

            DataSet plateDS = CheckService.GetPlateList(true);
            cb_checkPlate.DataSource = plateDS.Tables[0].DefaultView;
            cb_checkPlate.ValueMember = "Plate_ID";
            cb_checkPlate.DisplayMember = "Plate_Name";
            if (plateDS.Tables[0].Rows.Count > 0)
            {
                cb_checkPlate.SelectedIndex = 0;
            }

            // Runs after both defaults are set, so a remembered name that no longer exists leaves
            // the first row selected.
            SetSelectedValue(cb_checktype, ds, "Type_Name", "Type_ID");
            SetSelectedValue(cb_checkPlate, plateDS, "Plate_Name", "Plate_ID");
        }

        /// <summary>
        /// text names the display column used in the filter, and value names the ID column copied
        /// into SelectedValue.
        /// </summary>
        private void SetSelectedValue(ComboBox cb, DataSet ds, String text, String value)
        {
            // Choices are stored under the combo box's Name with the key "Text", so renaming the
            // control loses the remembered value.
            string setTypeText = BIMSetting.GetSetting(cb.Name, "Text");
            if (!String.IsNullOrEmpty(setTypeText) && ds.Tables[0].Rows.Count > 0)
            {
                // Single quotes are doubled so a saved name containing an apostrophe still forms a
                // valid DataTable.Select filter instead of throwing.
                DataRow[] rows = ds.Tables[0].Select(text + "='" + setTypeText.Replace("'", "''") + "'");
                if (rows.Length > 0)
                {
                    // Example: a saved "a'b" becomes the filter Type_Name='a''b'; when several
                    // rows share the name, the first one wins.
                    cb.SelectedValue = rows[0][value];
                }
            }
        }

        /// <summary>
        /// Stores the display text, not the ID, which is why SetSelectedValue looks the row up by
        /// name; an empty text keeps the previous setting.
        /// </summary>
        private void SaveSelectedValue(ComboBox cb)
        {
            string text = cb.Text;
            if (!String.IsNullOrEmpty(text))
            {
                BIMSetting.SetSetting(cb.Name, "Text", cb.Text);
            }
        }

        private void btn_close_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btn_yes_Click(object sender, EventArgs e)
        {
            SaveData(btn_yes);
        }

        /// <summary>
        /// Shared by OK and the screenshot button: strip the tip, validate while the problem group
        /// is visible, capture or upload when the screenshot button was pressed, then persist every
        /// choice and close with OK; a failed step returns with the form still open.
        /// </summary>
        private void SaveData(Button button)
        {
            // Clears the placeholder tip first, so the empty-description check below sees an empty
            // box rather than the tip text.
            Txt_LeaveShow();

            // Validation runs only while the problem panel is visible; once HideProblemInput has
            // hidden it, the values are saved without checks.
            if (pnl_problem.Visible)
            {
                if (txt_input.Text.Trim() == String.Empty)
                {
                    BIMHelper.ShowMessage("请录入问题描述！");
                    txt_input.Focus();
                    return;
                }

                if (cb_qtlx.Text.Trim() == String.Empty)
                {
                    BIMHelper.ShowMessage("请选择问题类型！");
                    return;
                }

                // A spin box's Text can be cleared by typing while its Value still holds a number,
                // so Text is checked separately from the parse below.
                if (nud_height.Text.Trim() == String.Empty)
                {
                    BIMHelper.ShowMessage("请输入文字高度！");
                    return;
                }

                if (nud_width.Text.Trim() == String.Empty)
                {
                    BIMHelper.ShowMessage("请输入文字宽度！");
                    return;
                }

                double height = 0;
                if (!Double.TryParse(nud_height.Value.ToString(), out height))
                {
                    BIMHelper.ShowMessage("文本高度非数值，请确认！");
                    return;
                }

                double width = 0;
                if (!Double.TryParse(nud_width.Value.ToString(), out width))
                {
                    BIMHelper.ShowMessage("文本宽度非数值，请确认！");
                    return;
                }
            }

            //保存截图
            if (button == this.btn_screenshot)
            {
                // Screenshot takes precedence: the upload branch runs only when screenshots are
                // off.
                if (ECheckPoint.UseScreenshot)
                {
                    // The CAD window is activated and this form hidden so the user can capture the
                    // drawing without the dialog in the way.
                    CadApp.Active(true);
                    this.Hide();

                    // The attachment name is the logged-in user name followed by a fixed suffix.
                    string affixName = WebService.s_UserName + "规范自定义截图";

                    m_screenshotAffixID = ECheckPoint.GetScreenshotAffixID(affixName);

                    // No attachment ID means the capture produced nothing; the form is shown again
                    // and left open with no settings saved.
                    if (String.IsNullOrEmpty(m_screenshotAffixID))
                    {
                        this.Show();
                        return;
                    }
                }
                else if (ECheckPoint.UseUploadAffixs)
                {
                    m_screenshotAffixID = ECheckPoint.UploadAffixs("规范审查问题图片");
                    if (String.IsNullOrEmpty(m_screenshotAffixID))
                    {
                        // The upload path never hid the form, so it just returns and stays open.
                        return;
                    }
                }
            }

            // Settings are written only after validation and a successful capture or upload, so a
            // cancelled attempt leaves the remembered choices unchanged.
            SaveSelectedValue(cb_checktype);
            SaveSelectedValue(cb_checkPlate);
            // The shape is stored as its list index, which OnShown feeds back into SelectedIndex.
            BIMSetting.SetSetting(c_ShapeType, cb_qtlx.SelectedIndex.ToString());
            // Sizes are stored as the spin boxes' text, which OnShown parses with decimal.Parse.
            BIMSetting.SetSetting(c_TextHeight, nud_height.Text.Trim());
            BIMSetting.SetSetting(c_TextWidth, nud_width.Text.Trim());
            BIMSetting.SetSetting(c_TextFont, cb_txt_Font.Text.Trim());

            // OK is set only here; closing through the close button leaves DialogResult at None.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }


        /// <summary>
        /// Opens the plate dictionary editor from the plate combo's context menu, only when
        /// uC_DT1.CheckIsSpecCharger returns true.
        /// </summary>
        private void mi_edit_Click(object sender, EventArgs e)
        {
            if (uC_DT1.CheckIsSpecCharger())
            {
                FrmDicGridView frm = new FrmDicGridView();
                frm.Text = mi_edit.Text;
                frm.Editable = true;
                frm.DataID = "审查专业";
                // Modal, so the rebinding below runs only after the editor closes.
                frm.ShowDialog();
                // The plate list is rebound after editing so changes show at once.
                cb_checkPlate.DataSource = CheckService.GetPlateList().Tables[0].DefaultView;
            }
        }

        /// <summary>
        /// Always returns colour index 1.
        /// </summary>
        public short GetColorIndex()
        {
            return (short)1;
        }

        /// <summary>
        /// 问题点图形样式类型
        /// 0、问题1类型图形 1、问题2类型图形
        /// 2、问题3类型图形 3、问题4类型图形
        /// </summary>
        /// <returns></returns>
        public int GetShapeType()
        {
            // One of the five fixed entries, 0 to 4, or -1 when nothing is selected.
            return cb_qtlx.SelectedIndex;
        }

        /// <summary>
        /// 获取审查专业
        /// </summary>
        /// <returns></returns>
        public int GetCheckPlateID()
        {
            // Example: a selected plate row with Plate_ID 7 gives 7.
            object obj = cb_checkPlate.SelectedValue;
            // A missing or DBNull selection gives 0.
            return Convert.ToInt32(obj == null || obj == DBNull.Value ? 0 : obj);
        }

        /// <summary>
        /// 获取审查类别
        /// </summary>
        /// <returns></returns>
        public int GetCheckTypeID()
        {
            // A missing or DBNull selection gives 0.
            object obj = cb_checktype.SelectedValue;
            return Convert.ToInt32(obj == null || obj == DBNull.Value ? 0 : obj);
        }

        public int GetCheckID()
        {
            // 0 when no item has been picked by double-click.
            return m_row == null ? 0 : Convert.ToInt32(m_row["Check_ID"]);
        }
        public string GetCheckCode()
        {
            // Null when no item has been picked by double-click.
            return m_row == null ? null :  m_row["Check_Code"].ToString();
        }

        /// <summary>
        /// 获取问题描述
        /// </summary>
        /// <returns></returns>
        public string GetCheckText()
        {
            // Trims first, so a box holding only spaces also yields an empty string.
            string text = txt_input.Text.Trim();
            // The tip text counts as no description.
            if (text == c_input_tip || String.IsNullOrEmpty(text))
            {
                return String.Empty;
            }
            return text;
        }
        /// <summary>
        /// 用于标注的块名称前缀
        /// </summary>
        /// <returns></returns>
        public static string BlockFlag()
        {
            // Every marker block name starts with this prefix; for a user "u1", CurrBlockFlag
            // gives "FC-u1" and NewBlockName gives "FC-u1_" followed by a 20-digit timestamp
            // (year, month, day, hour, minute, second, six fraction digits).
            return "FC-";
        }
        /// <summary>
        /// 当前登录人的块名称前缀
        /// </summary>
        /// <returns></returns>
        public static string CurrBlockFlag()
        {
            // All markers of the current user share this prefix, so they can be told apart from
            // other users' markers.
            return BlockFlag() + WebService.s_UserName;
        }
        /// <summary>
        /// 生成正文标注图块的名称
        /// </summary>
        /// <returns></returns>
        public static string NewBlockName()
        {
            // The name is the current user's prefix, an underscore, then a timestamp down to
            // millionths of a second, keeping names from one user apart.
            return string.Format("{0}_{1}", CurrBlockFlag(), DateTime.Now.ToString("yyyyMMddHHmmssffffff"));
        }
        /// <summary>
        /// 获取文字高度
        /// </summary>
        /// <returns></returns>
        public double GetTextHeight()
        {
            // The decimal Value goes through its string form into a double, e.g. 900 becomes
            // 900.0.
            double height = 2.5;
            double.TryParse(nud_height.Value.ToString(), out height);

            return height;
        }
        /// <summary>
        /// 获取文字宽度
        /// </summary>
        /// <returns></returns>
        public double GetTextWidth()
        {
            // GetTextHeight is read again below, so the width check uses the current height box.
            double width = 200;
            double.TryParse(nud_width.Value.ToString(), out width);

            // The entered width is passed to ECheckPoint.CheckTextWidth together with the trimmed
            // text and the text height, and that result is returned.
            return ECheckPoint.CheckTextWidth(txt_input.Text.Trim(), width, this.GetTextHeight());
        }

        /// <summary>
        /// 获取文字样式
        /// </summary>
        /// <returns></returns>
        public string GetTextStyle()
        {
            // Always returns an empty string.
            return String.Empty;
        }
        /// <summary>
        /// 获取文字字体
        /// </summary>
        /// <returns></returns>
        public string GetTextFont()
        {
            // The text of the selected font entry, as restored in InitFonts or chosen by the user.
            return cb_txt_Font.Text;
        }

        /// <summary>
        /// 双击选择近来已有问题选项，进行修改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DgvCheckItems_DoubleClick(object sender, EventArgs e)
        {
            // The handler is attached only to the two grids in OnLoad, so sender is one of their
            // DataGridViews.
            DataGridView dgv = sender as DataGridView;
            if (dgv.SelectedRows.Count > 0)
            {
                // Rows are bound to DataRowView items, and the column names read below come from
                // that row.
                DataRowView row = dgv.SelectedRows[0].DataBoundItem as DataRowView;

                // A double-click fills the form only while the problem panel is visible; m_row is
                // kept so GetCheckID and GetCheckCode return the chosen item.
                if (pnl_problem.Visible)
                {
                    // Clears the tip and sets black text before the chosen description replaces
                    // the box contents.
                    Txt_LeaveShow();

                    m_row = row.Row;

                    // Replaces anything already typed with the item's text.
                    txt_input.Text = row["Check_Text"].ToString();

                    // 专业 类型
                    if (row["Type_ID"].ToString().Length > 0)
                    {
                        // Reached only when the Type_ID text is non-empty; a blank ID leaves the
                        // combo's choice as it was, and the plate below works the same way.
                        this.cb_checktype.SelectedValue = Convert.ToInt32(row["Type_ID"]);
                    }

                    if (row["Plate_ID"].ToString().Length > 0)
                    {
                        this.cb_checkPlate.SelectedValue = Convert.ToInt32(row["Plate_ID"]);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the typed description as a private item under the active tab's spec and the
        /// selected type and plate, then refreshes the private list so the next item can be
        /// entered.
        /// </summary>
        private void btnInput_Click(object sender, EventArgs e)
        {
            string txt = GetCheckText();
            if (String.IsNullOrEmpty(txt))
            {
                BIMHelper.ShowMessage("请右键入问题描述信息！");
                return;
            }

            // The spec comes from whichever tab is active, but the new item is always added as
            // private (first argument true) and shown in the private list.
            UCCheckItems curr = tabControl1.SelectedTab == tabPage1 ? uC_DT1 : uC_DT2;
            // Spec ID and spec code both come from the same active list control.
            int specID = curr.GetSpecID();
            int typeID = GetCheckTypeID();
            int platID = GetCheckPlateID();
            // The sequence number is the private grid's row count plus one, e.g. 4 existing rows
            // give 5.
            int checkLen = uC_DT2.DgvCheckItems.RowCount + 1;
            // The new code is built from the spec ID, spec code and type ID.
            string checkCode = CheckService.NewECheckCode(specID, curr.GetSpecCode(), typeID);

            // 私有
            CheckService.AddECheckItem(true, specID, typeID, checkCode, txt, checkLen, platID);
            // The local copy is updated before the grid is refreshed, so the refresh shows the new
            // item.
            uC_DT2.UpdateLocal();
            uC_DT2.RefreshData(specID);
            BIMHelper.ShowMessage("问题条目录入成功，可以继续录入其它问题条目！");
        }

        /// <summary>
        /// Pushes the standard dictionary data with UpdateDicList, then reloads both lists' local
        /// copies; a failure shows the error and skips the reload.
        /// </summary>
        private void btn_upload_Click(object sender, EventArgs e)
        {
            try
            {
                CheckService.UpdateDicList();

                uC_DT1.UpdateLocal();
                uC_DT2.UpdateLocal();

                BIMHelper.ShowMessage("将标准数据推送至已关联的单位完成！");
            }
            catch (System.Exception ex)
            {
                BIMHelper.ShowMessage("将标准数据推送至已关联的单位出错：" + ex.Message);
            }
        }


        /// <summary>
        /// Cases: inside a flow with screenshots on, it shows as 截图保存; outside a flow, or with
        /// screenshots off, it shows as 上传图片 only when uploads are on; with both off it stays
        /// hidden.
        /// </summary>
        public void ShowScreenshot(bool isInFlow)
        {
            this.btn_screenshot.Visible = false;
            // The button starts hidden. It shows as a screenshot button only inside a flow with
            // screenshots enabled; otherwise, if uploads are enabled, it shows relabelled for
            // image upload.
            if (isInFlow && ECheckPoint.UseScreenshot)
            {
                this.btn_screenshot.Visible = true;

            }     
            else if (ECheckPoint.UseUploadAffixs) 
            {
                this.btn_screenshot.Visible = true;
                this.btn_screenshot.Text = "上传图片";
            }
        }

        /// <summary>
        /// 截图保存位置，显示窗口时候进行截图
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_screenshot_Click(object sender, EventArgs e)
        {
            // Uses the same validation and save path as OK, with the capture step added.
            SaveData(this.btn_screenshot);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components holds the context menu created with it in InitializeComponent, so that
            // menu is disposed along with the form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel pnl_buttons;
        private System.Windows.Forms.Button btn_close;
        private System.Windows.Forms.Button btn_yes;
        private System.Windows.Forms.ComboBox cb_checkPlate;
        private System.Windows.Forms.Label lbl_plate;
        /// <summary>
        /// A GroupBox despite its prefix; its Visible state switches both SaveData's checks and the
        /// double-click fill.
        /// </summary>
        private System.Windows.Forms.GroupBox pnl_problem;
        private System.Windows.Forms.TextBox txt_input;
        private System.Windows.Forms.Label lbl_qtlx;
        /// <summary>
        /// Five fixed entries; the selected index is what GetShapeType returns and what SaveData
        /// stores.
        /// </summary>
        private System.Windows.Forms.ComboBox cb_qtlx;
        private System.Windows.Forms.Label lbl_height;
        private System.Windows.Forms.NumericUpDown nud_height;
        private System.Windows.Forms.Panel pnl_problemBody;
        private System.Windows.Forms.Label lbl_width;
        private System.Windows.Forms.NumericUpDown nud_width;
        private System.Windows.Forms.Label lbl_type;
        private System.Windows.Forms.ComboBox cb_checktype;
        private System.Windows.Forms.ContextMenuStrip cms_plate;
        private System.Windows.Forms.ToolStripMenuItem mi_edit;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        /// <summary>
        /// Standard items on tabPage1, loaded with the private flag false; uC_DT2 on tabPage2 holds
        /// the private items that btnInput adds to.
        /// </summary>
        private UCCheckItems uC_DT1;
        private UCCheckItems uC_DT2;
        private System.Windows.Forms.Button btnInput;
        private System.Windows.Forms.Button btn_upload;
        private System.Windows.Forms.Label lbl_font;
        private System.Windows.Forms.ComboBox cb_txt_Font;
        private System.Windows.Forms.Button btn_screenshot;
        private System.Windows.Forms.Panel pnl_text;
        private System.Windows.Forms.Panel pnl_top;
        private System.Windows.Forms.TextBox txt_problemdesc;

        /// <summary>
        /// Layout only; data is bound later in OnLoad and OnShown.
        /// </summary>
        public FrmCheckItems()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Controls go onto the form in the order tab control, problem group, button row; WinForms
        /// docks in reverse order of addition, so the bottom row and the left group take their
        /// space before the tab control fills what remains.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmCheckItems));
            this.pnl_buttons = new System.Windows.Forms.Panel();
            this.btn_screenshot = new System.Windows.Forms.Button();
            this.btn_upload = new System.Windows.Forms.Button();
            this.btnInput = new System.Windows.Forms.Button();
            this.btn_close = new System.Windows.Forms.Button();
            this.btn_yes = new System.Windows.Forms.Button();
            this.lbl_width = new System.Windows.Forms.Label();
            this.lbl_height = new System.Windows.Forms.Label();
            this.nud_width = new System.Windows.Forms.NumericUpDown();
            this.nud_height = new System.Windows.Forms.NumericUpDown();
            this.lbl_plate = new System.Windows.Forms.Label();
            this.cb_checkPlate = new System.Windows.Forms.ComboBox();
            this.cms_plate = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mi_edit = new System.Windows.Forms.ToolStripMenuItem();
            this.lbl_qtlx = new System.Windows.Forms.Label();
            this.cb_qtlx = new System.Windows.Forms.ComboBox();
            this.pnl_problem = new System.Windows.Forms.GroupBox();
            this.pnl_problemBody = new System.Windows.Forms.Panel();
            this.pnl_text = new System.Windows.Forms.Panel();
            this.txt_input = new System.Windows.Forms.TextBox();
            this.pnl_top = new System.Windows.Forms.Panel();
            this.cb_checktype = new System.Windows.Forms.ComboBox();
            this.lbl_type = new System.Windows.Forms.Label();
            this.txt_problemdesc = new System.Windows.Forms.TextBox();
            this.cb_txt_Font = new System.Windows.Forms.ComboBox();
            this.lbl_font = new System.Windows.Forms.Label();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.uC_DT1 = new UCCheckItems();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.uC_DT2 = new UCCheckItems();
            this.pnl_buttons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nud_width)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_height)).BeginInit();
            this.cms_plate.SuspendLayout();
            this.pnl_problem.SuspendLayout();
            this.pnl_problemBody.SuspendLayout();
            this.pnl_text.SuspendLayout();
            this.pnl_top.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnl_buttons
            // 
            this.pnl_buttons.Controls.Add(this.btn_screenshot);
            this.pnl_buttons.Controls.Add(this.btn_upload);
            this.pnl_buttons.Controls.Add(this.btnInput);
            this.pnl_buttons.Controls.Add(this.btn_close);
            this.pnl_buttons.Controls.Add(this.btn_yes);
            this.pnl_buttons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnl_buttons.Location = new System.Drawing.Point(4, 664);
            this.pnl_buttons.Margin = new System.Windows.Forms.Padding(4);
            this.pnl_buttons.Name = "pnl_buttons";
            this.pnl_buttons.Size = new System.Drawing.Size(1483, 68);
            this.pnl_buttons.TabIndex = 1;
            // 
            // btn_screenshot
            // 
            this.btn_screenshot.BackColor = System.Drawing.Color.CornflowerBlue;
            this.btn_screenshot.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_screenshot.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btn_screenshot.ForeColor = System.Drawing.Color.White;
            this.btn_screenshot.Location = new System.Drawing.Point(652, 15);
            this.btn_screenshot.Margin = new System.Windows.Forms.Padding(4);
            this.btn_screenshot.Name = "btn_screenshot";
            this.btn_screenshot.Size = new System.Drawing.Size(188, 39);
            this.btn_screenshot.TabIndex = 4;
            this.btn_screenshot.Text = "截图保存";
            this.btn_screenshot.UseVisualStyleBackColor = false;
            this.btn_screenshot.Click += new System.EventHandler(this.btn_screenshot_Click);
            // 
            // btn_upload
            // 
            this.btn_upload.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btn_upload.Location = new System.Drawing.Point(1117, 15);
            this.btn_upload.Margin = new System.Windows.Forms.Padding(4);
            this.btn_upload.Name = "btn_upload";
            this.btn_upload.Size = new System.Drawing.Size(165, 39);
            this.btn_upload.TabIndex = 2;
            this.btn_upload.Text = "推送标准数据";
            this.btn_upload.UseVisualStyleBackColor = true;
            this.btn_upload.Click += new System.EventHandler(this.btn_upload_Click);
            // 
            // btnInput
            // 
            this.btnInput.Location = new System.Drawing.Point(20, 15);
            this.btnInput.Margin = new System.Windows.Forms.Padding(4);
            this.btnInput.Name = "btnInput";
            this.btnInput.Size = new System.Drawing.Size(200, 39);
            this.btnInput.TabIndex = 1;
            this.btnInput.Text = "录入问题条目";
            this.btnInput.UseVisualStyleBackColor = true;
            this.btnInput.Click += new System.EventHandler(this.btnInput_Click);
            // 
            // btn_close
            // 
            this.btn_close.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btn_close.Location = new System.Drawing.Point(1342, 15);
            this.btn_close.Margin = new System.Windows.Forms.Padding(4);
            this.btn_close.Name = "btn_close";
            this.btn_close.Size = new System.Drawing.Size(112, 39);
            this.btn_close.TabIndex = 3;
            this.btn_close.Text = "关闭";
            this.btn_close.UseVisualStyleBackColor = true;
            this.btn_close.Click += new System.EventHandler(this.btn_close_Click);
            // 
            // btn_yes
            // 
            this.btn_yes.BackColor = System.Drawing.Color.CornflowerBlue;
            this.btn_yes.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btn_yes.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btn_yes.ForeColor = System.Drawing.Color.White;
            this.btn_yes.Location = new System.Drawing.Point(334, 15);
            this.btn_yes.Margin = new System.Windows.Forms.Padding(4);
            this.btn_yes.Name = "btn_yes";
            this.btn_yes.Size = new System.Drawing.Size(188, 39);
            this.btn_yes.TabIndex = 0;
            this.btn_yes.Text = "确定";
            this.btn_yes.UseVisualStyleBackColor = false;
            this.btn_yes.Click += new System.EventHandler(this.btn_yes_Click);
            // 
            // lbl_width
            // 
            this.lbl_width.AutoSize = true;
            this.lbl_width.Location = new System.Drawing.Point(12, 134);
            this.lbl_width.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbl_width.Name = "lbl_width";
            this.lbl_width.Size = new System.Drawing.Size(98, 18);
            this.lbl_width.TabIndex = 5;
            this.lbl_width.Text = "文字宽度：";
            // 
            // lbl_height
            // 
            this.lbl_height.AutoSize = true;
            this.lbl_height.Location = new System.Drawing.Point(260, 96);
            this.lbl_height.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbl_height.Name = "lbl_height";
            this.lbl_height.Size = new System.Drawing.Size(98, 18);
            this.lbl_height.TabIndex = 5;
            this.lbl_height.Text = "文字高度：";
            // 
            // nud_width
            // 
            this.nud_width.Location = new System.Drawing.Point(112, 128);
            this.nud_width.Margin = new System.Windows.Forms.Padding(4);
            this.nud_width.Name = "nud_width";
            this.nud_width.Size = new System.Drawing.Size(141, 28);
            this.nud_width.TabIndex = 5;
            // 
            // nud_height
            // 
            this.nud_height.Location = new System.Drawing.Point(363, 88);
            this.nud_height.Margin = new System.Windows.Forms.Padding(4);
            this.nud_height.Name = "nud_height";
            this.nud_height.Size = new System.Drawing.Size(141, 28);
            this.nud_height.TabIndex = 4;
            // 
            // lbl_plate
            // 
            this.lbl_plate.AutoSize = true;
            this.lbl_plate.Location = new System.Drawing.Point(9, 56);
            this.lbl_plate.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbl_plate.Name = "lbl_plate";
            this.lbl_plate.Size = new System.Drawing.Size(98, 18);
            this.lbl_plate.TabIndex = 3;
            this.lbl_plate.Text = "审查专业：";
            // 
            // cb_checkPlate
            // 
            this.cb_checkPlate.ContextMenuStrip = this.cms_plate;
            this.cb_checkPlate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_checkPlate.FormattingEnabled = true;
            this.cb_checkPlate.ItemHeight = 18;
            this.cb_checkPlate.Location = new System.Drawing.Point(112, 50);
            this.cb_checkPlate.Margin = new System.Windows.Forms.Padding(4);
            this.cb_checkPlate.Name = "cb_checkPlate";
            this.cb_checkPlate.Size = new System.Drawing.Size(139, 26);
            this.cb_checkPlate.TabIndex = 1;
            // 
            // cms_plate
            // 
            this.cms_plate.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.cms_plate.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_edit});
            this.cms_plate.Name = "cms_plate";
            this.cms_plate.Size = new System.Drawing.Size(153, 34);
            // 
            // mi_edit
            // 
            this.mi_edit.Name = "mi_edit";
            this.mi_edit.Size = new System.Drawing.Size(152, 30);
            this.mi_edit.Text = "编辑专业";
            this.mi_edit.Click += new System.EventHandler(this.mi_edit_Click);
            // 
            // lbl_qtlx
            // 
            this.lbl_qtlx.AutoSize = true;
            this.lbl_qtlx.Location = new System.Drawing.Point(260, 57);
            this.lbl_qtlx.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbl_qtlx.Name = "lbl_qtlx";
            this.lbl_qtlx.Size = new System.Drawing.Size(98, 18);
            this.lbl_qtlx.TabIndex = 5;
            this.lbl_qtlx.Text = "问题类型：";
            // 
            // cb_qtlx
            // 
            this.cb_qtlx.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_qtlx.FormattingEnabled = true;
            this.cb_qtlx.ItemHeight = 18;
            this.cb_qtlx.Items.AddRange(new object[] {
            "问题1",
            "问题2",
            "问题3",
            "问题4",
            "问题5"});
            this.cb_qtlx.Location = new System.Drawing.Point(363, 50);
            this.cb_qtlx.Margin = new System.Windows.Forms.Padding(4);
            this.cb_qtlx.Name = "cb_qtlx";
            this.cb_qtlx.Size = new System.Drawing.Size(139, 26);
            this.cb_qtlx.TabIndex = 2;
            // 
            // pnl_problem
            // 
            this.pnl_problem.Controls.Add(this.pnl_problemBody);
            this.pnl_problem.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnl_problem.Location = new System.Drawing.Point(4, 4);
            this.pnl_problem.Margin = new System.Windows.Forms.Padding(4);
            this.pnl_problem.Name = "pnl_problem";
            this.pnl_problem.Padding = new System.Windows.Forms.Padding(4, 8, 4, 4);
            this.pnl_problem.Size = new System.Drawing.Size(525, 660);
            this.pnl_problem.TabIndex = 0;
            this.pnl_problem.TabStop = false;
            this.pnl_problem.Text = "问题描述";
            // 
            // pnl_problemBody
            // 
            this.pnl_problemBody.Controls.Add(this.pnl_text);
            this.pnl_problemBody.Controls.Add(this.pnl_top);
            this.pnl_problemBody.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnl_problemBody.Location = new System.Drawing.Point(4, 29);
            this.pnl_problemBody.Margin = new System.Windows.Forms.Padding(4);
            this.pnl_problemBody.Name = "pnl_problemBody";
            this.pnl_problemBody.Size = new System.Drawing.Size(517, 627);
            this.pnl_problemBody.TabIndex = 1;
            // 
            // pnl_text
            // 
            this.pnl_text.Controls.Add(this.txt_input);
            this.pnl_text.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnl_text.Location = new System.Drawing.Point(0, 177);
            this.pnl_text.Margin = new System.Windows.Forms.Padding(4);
            this.pnl_text.Name = "pnl_text";
            this.pnl_text.Padding = new System.Windows.Forms.Padding(3);
            this.pnl_text.Size = new System.Drawing.Size(517, 450);
            this.pnl_text.TabIndex = 9;
            // 
            // txt_input
            // 
            this.txt_input.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txt_input.Location = new System.Drawing.Point(3, 3);
            this.txt_input.Margin = new System.Windows.Forms.Padding(4);
            this.txt_input.Multiline = true;
            this.txt_input.Name = "txt_input";
            this.txt_input.Size = new System.Drawing.Size(511, 444);
            this.txt_input.TabIndex = 6;
            // 
            // pnl_top
            // 
            this.pnl_top.Controls.Add(this.cb_checktype);
            this.pnl_top.Controls.Add(this.lbl_type);
            this.pnl_top.Controls.Add(this.txt_problemdesc);
            this.pnl_top.Controls.Add(this.cb_txt_Font);
            this.pnl_top.Controls.Add(this.cb_qtlx);
            this.pnl_top.Controls.Add(this.lbl_font);
            this.pnl_top.Controls.Add(this.nud_height);
            this.pnl_top.Controls.Add(this.nud_width);
            this.pnl_top.Controls.Add(this.lbl_width);
            this.pnl_top.Controls.Add(this.cb_checkPlate);
            this.pnl_top.Controls.Add(this.lbl_plate);
            this.pnl_top.Controls.Add(this.lbl_qtlx);
            this.pnl_top.Controls.Add(this.lbl_height);
            this.pnl_top.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnl_top.Location = new System.Drawing.Point(0, 0);
            this.pnl_top.Margin = new System.Windows.Forms.Padding(4);
            this.pnl_top.Name = "pnl_top";
            this.pnl_top.Size = new System.Drawing.Size(517, 177);
            this.pnl_top.TabIndex = 8;
            // 
            // cb_checktype
            // 
            this.cb_checktype.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_checktype.FormattingEnabled = true;
            this.cb_checktype.ItemHeight = 18;
            this.cb_checktype.Location = new System.Drawing.Point(112, 10);
            this.cb_checktype.Margin = new System.Windows.Forms.Padding(4);
            this.cb_checktype.Name = "cb_checktype";
            this.cb_checktype.Size = new System.Drawing.Size(390, 26);
            this.cb_checktype.TabIndex = 0;
            // 
            // lbl_type
            // 
            this.lbl_type.AutoSize = true;
            this.lbl_type.Location = new System.Drawing.Point(9, 16);
            this.lbl_type.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbl_type.Name = "lbl_type";
            this.lbl_type.Size = new System.Drawing.Size(98, 18);
            this.lbl_type.TabIndex = 3;
            this.lbl_type.Text = "审查类别：";
            // 
            // txt_problemdesc
            // 
            this.txt_problemdesc.Location = new System.Drawing.Point(116, 10);
            this.txt_problemdesc.Margin = new System.Windows.Forms.Padding(4);
            this.txt_problemdesc.Name = "txt_problemdesc";
            this.txt_problemdesc.Size = new System.Drawing.Size(0, 28);
            this.txt_problemdesc.TabIndex = 0;
            // 
            // cb_txt_Font
            // 
            this.cb_txt_Font.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_txt_Font.FormattingEnabled = true;
            this.cb_txt_Font.ItemHeight = 18;
            this.cb_txt_Font.Location = new System.Drawing.Point(112, 88);
            this.cb_txt_Font.Margin = new System.Windows.Forms.Padding(4);
            this.cb_txt_Font.Name = "cb_txt_Font";
            this.cb_txt_Font.Size = new System.Drawing.Size(139, 26);
            this.cb_txt_Font.TabIndex = 3;
            // 
            // lbl_font
            // 
            this.lbl_font.AutoSize = true;
            this.lbl_font.Location = new System.Drawing.Point(12, 94);
            this.lbl_font.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lbl_font.Name = "lbl_font";
            this.lbl_font.Size = new System.Drawing.Size(98, 18);
            this.lbl_font.TabIndex = 7;
            this.lbl_font.Text = "文字字体：";
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(529, 4);
            this.tabControl1.Margin = new System.Windows.Forms.Padding(4);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(958, 660);
            this.tabControl1.TabIndex = 2;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.uC_DT1);
            this.tabPage1.Location = new System.Drawing.Point(4, 28);
            this.tabPage1.Margin = new System.Windows.Forms.Padding(4);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(4);
            this.tabPage1.Size = new System.Drawing.Size(950, 628);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "标准条目";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // uC_DT1
            // 
            this.uC_DT1.Location = new System.Drawing.Point(4, 4);
            this.uC_DT1.Margin = new System.Windows.Forms.Padding(6);
            this.uC_DT1.Name = "uC_DT1";
            this.uC_DT1.Size = new System.Drawing.Size(942, 620);
            this.uC_DT1.TabIndex = 0;
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.uC_DT2);
            this.tabPage2.Location = new System.Drawing.Point(4, 28);
            this.tabPage2.Margin = new System.Windows.Forms.Padding(4);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(4);
            this.tabPage2.Size = new System.Drawing.Size(950, 628);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "私有条目";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // uC_DT2
            // 
            this.uC_DT2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uC_DT2.Location = new System.Drawing.Point(4, 4);
            this.uC_DT2.Margin = new System.Windows.Forms.Padding(6);
            this.uC_DT2.Name = "uC_DT2";
            this.uC_DT2.Size = new System.Drawing.Size(942, 620);
            this.uC_DT2.TabIndex = 1;
            // 
            // FrmCheckItems
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1491, 736);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.pnl_problem);
            this.Controls.Add(this.pnl_buttons);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(6);
            this.Name = "FrmCheckItems";
            this.Padding = new System.Windows.Forms.Padding(4);
            this.Text = "审查条目定制";
            this.pnl_buttons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.nud_width)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nud_height)).EndInit();
            this.cms_plate.ResumeLayout(false);
            this.pnl_problem.ResumeLayout(false);
            this.pnl_problemBody.ResumeLayout(false);
            this.pnl_text.ResumeLayout(false);
            this.pnl_text.PerformLayout();
            this.pnl_top.ResumeLayout(false);
            this.pnl_top.PerformLayout();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
