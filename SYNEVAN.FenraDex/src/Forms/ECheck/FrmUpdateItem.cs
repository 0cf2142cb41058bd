/*
 * Lets a user edit one review opinion that is both a database row and a mark in a CAD drawing, so
 * that both stay in step. The constructor stores the row, the drawing path and the mark's block
 * and layer names, and registers the form in a static table keyed by the row's task ID. Get reads
 * that table and OnClosing removes the entry. OnLoad fills the combos and text settings from the
 * row and the drawing mark. The buttons then either write the row through Update and refresh the
 * drawing, redraw the mark at newly picked points, remove it, or manage its attachments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using SYNEVAN.FenraDex.CADExt;
using SYNEVAN.FenraDex.Commands;


namespace SYNEVAN.FenraDex.Forms.ECheck
{
    /// <summary>
    /// Opinion editor dialog; at most one instance per task ID stays registered, and a newer
    /// instance for the same ID replaces the older one in the table.
    /// </summary>
    public class FrmUpdateItem : BaseForm
    {

        #region 私有字段...

        /// <summary>
        /// Workflow file path from the constructor. It is the drawing key passed to every
        /// ECheckPoint call and to SetWfFileChanged.
        /// </summary>
        private string shorthand;
        /// <summary>
        /// Opinion row that is edited in place. Update saves the row's whole owning DataSet, not
        /// just this row.
        /// </summary>
        private DataRow recordRow;
        /// <summary>
        /// Block name of the opinion mark in the drawing. An empty value disables the size inputs
        /// and the redraw button, and after a redraw it holds the new block name.
        /// </summary>
        private string nodeId;
        /// <summary>
        /// Layer name of the mark, passed with shorthand and nodeId whenever the mark is read,
        /// updated or removed.
        /// </summary>
        private string yusheid;
        /// <summary>
        /// Registry key, taken from the row's oper_wftaskid column in the constructor.
        /// </summary>
        private string UpPoint;
        /// <summary>
        /// Set true only when Update has uploaded attachments. Change reads it to decide whether to
        /// keep the form open and refresh the attachment list.
        /// </summary>
        private bool isBusyUploading;

        /// <summary>
        /// Guards every read and write of m_pFrms.
        /// </summary>
        private static object m_SyncObj = new object();
        /// <summary>
        /// Open forms keyed by task ID; the constructor adds entries and OnClosing removes them.
        /// </summary>
        private static Dictionary<string, FrmUpdateItem> m_pFrms = new Dictionary<string, FrmUpdateItem>();

        /// <summary>
        /// Component container that owns the attachment context menu; Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer Root;

        /// <summary>
        /// 根面板
        /// </summary>
        private System.Windows.Forms.Panel Root_Panel;

        /// <summary>
        /// 按钮面板
        /// </summary>
        private System.Windows.Forms.Panel panel1;

        /// <summary>
        /// 关闭按钮
        /// </summary>
        private System.Windows.Forms.Button Close_Button;

        /// <summary>
        /// 修改按钮
        /// </summary>
        private System.Windows.Forms.Button Change_Button1;

        /// <summary>
        /// 意见文本输入框
        /// </summary>
        private System.Windows.Forms.TextBox Change_Item_Txt2;

        /// <summary>
        /// 面板
        /// </summary>
        private System.Windows.Forms.Panel panel2;

        /// <summary>
        /// 文本宽度标签
        /// </summary>
        private System.Windows.Forms.Label Change_Result_Label4;

        /// <summary>
        /// 检查类别选项标签
        /// </summary>
        private System.Windows.Forms.Label Change_Result_Label3;

        /// <summary>
        /// 意见类别选项标签
        /// </summary>
        private System.Windows.Forms.Label Change_Result_Label1;

        /// <summary>
        /// 文本高度标签
        /// </summary>
        private System.Windows.Forms.Label Change_Result_Label2;

        /// <summary>
        /// 检查类别选项选择框
        /// </summary>
        private System.Windows.Forms.ComboBox Change_Result_Combo2;

        /// <summary>
        /// 意见类别选项选择框
        /// </summary>
        private System.Windows.Forms.ComboBox Change_Result_Combo1;

        /// <summary>
        /// 文本宽度输入框
        /// </summary>
        private System.Windows.Forms.NumericUpDown Change_Item_Num1;

        /// <summary>
        /// 文本高度输入框
        /// </summary>
        private System.Windows.Forms.NumericUpDown Change_Item_Num2;

        /// <summary>
        /// 文本面板
        /// </summary>
        private System.Windows.Forms.Panel panel3;

        /// <summary>
        /// 字体选项选择框
        /// </summary>
        private System.Windows.Forms.ComboBox Change_Item_Combo1;

        /// <summary>
        /// 字体标签
        /// </summary>
        private System.Windows.Forms.Label Change_Item_ComboL1;

        /// <summary>
        /// 割除按钮
        /// </summary>
        private System.Windows.Forms.Button Cutout_Button;

        /// <summary>
        /// 重新绘制按钮
        /// </summary>
        private System.Windows.Forms.Button ReDrawPUB_Button;

        /// <summary>
        /// 截图修改按钮
        /// </summary>
        private System.Windows.Forms.Button Screenshot_Button;

        /// <summary>
        /// 打开附件按钮
        /// </summary>
        private System.Windows.Forms.Button OpenFile_Button;

        /// <summary>
        /// 附件显示选项选择框
        /// </summary>
        private System.Windows.Forms.ComboBox Change_Files_ComboList;

        /// <summary>
        /// 附件菜单
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip ItemFilesListStrip;

        /// <summary>
        /// 删除附件菜单项
        /// </summary>
        private System.Windows.Forms.ToolStripMenuItem ItemFilesListStrip_FileDelete;

        #endregion


        #region 重载方法...

        /// <summary>
        /// 获取意见窗口
        /// </summary>
        /// <param name="sheetid">图纸标识</param>
        /// <returns>意见窗口</returns>
        public static FrmUpdateItem Get(string sheetid)
        {
            // The lookup runs under the same lock as the constructor and OnClosing, so a form that
            // is being registered or removed is seen either fully present or absent.
            lock (m_SyncObj)
            {
                if (m_pFrms.ContainsKey(sheetid))
                {
                    return m_pFrms[sheetid];
                }
                else
                {
                    // No form is open for this key, or it has already been closed.
                    return null;
                }
            }
        }

        /// <summary>
        /// 获取文本高度
        /// </summary>
        /// <returns>文本的高度</returns>
        public double GetTextHeight()
        {
            // Converts the spin box's decimal value to text and parses it back as a double, so a
            // Value of 900 yields 900.0.
            double v = 5;
            double.TryParse(Change_Item_Num2.Value.ToString(), out v);

            return v;
        }


        /// <summary>
        /// 获取文本宽度
        /// </summary>
        /// <returns>文本的宽度</returns>
        public double GetTextWidth()
        {
            double v = 200.0;
            double.TryParse(Change_Item_Num1.Value.ToString(), out v);

            // Passes the trimmed opinion text, the raw width and the height to
            // ECheckPoint.CheckTextWidth and returns whatever that gives back, not the spin box
            // value itself.
            return ECheckPoint.CheckTextWidth(Change_Item_Txt2.Text.Trim(), v, GetTextHeight());
        }


        /// <summary>
        /// 获取选择的意见文本样式
        /// </summary>
        /// <returns>意见文本样式</returns>
        public string GetTextStyle()
        {
            // The style is fixed. LoadTxtList restores a saved font only when the mark's stored
            // style matches this string, ignoring case.
            return "CAD";
        }

        /// <summary>
        /// 获取选择的意见文本字体
        /// </summary>
        /// <returns>意见文本字体</returns>
        public string GetTextFont()
        {
            // Returns the selected font name from the font list filled by LoadTxtList.
            return Change_Item_Combo1.Text.Trim();
        }

        #endregion


        #region 私有方法...


        /// <summary>
        /// 参数验证
        /// </summary>
        /// <returns>表单参数验证是否通过</returns>
        private bool CheckParam()
        {
            // 检查文本高度是否为空
            if (Change_Item_Num2.Text.Trim() == string.Empty)
            {
                // Both text checks run before the numeric ones, so an emptied spin box is reported
                // as missing rather than as not a number.
                BIMHelper.ShowMessage("文本高度不能为空！");
                return false;
            }

            // 检查文本宽度是否为空
            if (Change_Item_Num1.Text.Trim() == string.Empty)
            {
                BIMHelper.ShowMessage("文本宽度不能为空！");
                return false;
            }

            double vH = 0.0;
            if (!double.TryParse(Change_Item_Num2.Value.ToString(), out vH))
            {
                BIMHelper.ShowMessage("文本高度必须是数字！");
                return false;
            }

            double vW = 0.0;
            if (!double.TryParse(Change_Item_Num1.Value.ToString(), out vW))
            {
                BIMHelper.ShowMessage("文本宽度必须是数字！");
                return false;
            }


            // The review category must be chosen. The opinion type combo is optional, and Update
            // stores DBNull when it has no value.
            if (Change_Result_Combo2.SelectedIndex < 0)
            {
                BIMHelper.ShowMessage("请选择校审类别！");
                return false;
            }

            return true;
        }


        /// <summary>
        /// Writes the form's values into recordRow and saves its DataSet. It returns false without
        /// saving if a requested screenshot or upload yields no attachment ID, and it returns the
        /// result of the database save otherwise.
        /// </summary>
        private bool Update(string pointId, string jsonExtend, bool isShortHand)
        {
            // 更新意见

            string affixID = null;
            // Reset so that a screenshot call, or a call without capture, never reports an upload
            // left over from an earlier call.
            isBusyUploading = false;

            // Only Change passes true here, and only for the screenshot button. The redraw and
            // delete paths skip capture entirely.
            if (isShortHand)
            {
                if (ECheckPoint.UseScreenshot)
                {
                    // The CAD window is activated and the dialog hidden so the screenshot is taken
                    // from the drawing. On failure the dialog is shown again; on success it stays
                    // hidden until Change closes it.
                    CadApp.Active(true);
                    Hide();
                    var filename = WebService.s_UserName + "_Check.jpg";
                    affixID = ECheckPoint.GetScreenshotAffixID(filename);
                    if (string.IsNullOrEmpty(affixID))
                    {
                        Show();
                        return false;
                    }
                }
                else if (ECheckPoint.UseUploadAffixs)
                {
                    affixID = ECheckPoint.UploadAffixs("附件上传...");

                    if (string.IsNullOrEmpty(affixID))
                    {
                        return false;
                    }

                    isBusyUploading = true;
                }
            }

            // Read before any row writes so that a combo with no selection maps to DBNull.Value
            // rather than null.
            object oResultCombo1 = Change_Result_Combo1.SelectedValue;

            DataSet myecheck = this.recordRow.Table.DataSet;
            string tname = "ECheckPoint";
            this.recordRow["Result"] = Change_Item_Txt2.Text.Trim();
            this.recordRow["MajorID"] = Change_Result_Combo2.SelectedValue;

            this.recordRow["TypeID"] = oResultCombo1 == null ? DBNull.Value : oResultCombo1;

            this.recordRow["IssueID"] = 1;

            // The status columns depend on whether ECheckPoint.IsPassECheckPoint accepts the row's
            // UserID. One branch sets Ustatus, Ridcol and Eshelf; the other keeps Ridcol at 1 and
            // clears Eshelf and Euser.
            if (ECheckPoint.IsPassECheckPoint(this.recordRow["UserID"].ToString()))
            {
                this.recordRow["Ustatus"] = 90;
                this.recordRow["Ridcol"] = 1;
                this.recordRow["Eshelf"] = 1;
            }
            else
            {
                this.recordRow["Ridcol"] = 1;
                this.recordRow["Eshelf"] = DBNull.Value;
                this.recordRow["Euser"] = DBNull.Value;
            }

            // A non-empty pointId comes only from a redraw. It also becomes the new nodeId, so
            // later calls address the newly drawn mark.
            if (!string.IsNullOrEmpty(pointId))
            {
                nodeId = pointId;
                this.recordRow["PCCoordinate"] = pointId;
            }

            if (!string.IsNullOrEmpty(jsonExtend))
            {
                this.recordRow["EXTEND"] = jsonExtend;
            }

            if (!string.IsNullOrEmpty(affixID))
            {
                var filed = this.recordRow["EUserRanks"].ToString();
                // Attachment IDs accumulate with a ",#" separator; for example, an empty field
                // plus "A" gives "A", and "A" plus "B" gives "A,#B".
                this.recordRow["EUserRanks"] = filed.Length == 0 ? affixID : filed + ",#" + affixID; //如果前面文本为空
            }

            this.recordRow["ESource"] = 0;

            string errmsg;
            // Saves the whole DataSet under the table name "ECheckPoint". A log entry is written
            // only on success, and failure shows the returned message.
            bool isOK = DataService.UpdateDataView(tname, myecheck, out errmsg);
            if (isOK)
            {
                CheckService.AddECheckLog(this.recordRow, "修改意见位置");
            }
            else
            {
                BIMHelper.ShowMessage("修改失败：" + errmsg);
            }

            return isOK;
        }


        private void Change_Button_Click(object sender, EventArgs e)
        {
            Change(Change_Button1);
        }

        /// <summary>
        /// Shared by the edit and screenshot buttons; btn decides whether Update captures a
        /// screenshot.
        /// </summary>
        private void Change(Button btn)
        {

            // 判断参数
            if (!CheckParam())
            {
                return;
            }

            try
            {
                // Cleared before Update so the branch at the end reflects only this click.
                isBusyUploading = false;

                // 只有自己校审的意见才会被修改
                bool mincheck1 = this.recordRow["UserID"].ToString() == WebService.s_UserID;

                // 更新意见
                bool ret = mincheck1 && this.Update(null, null, btn == Screenshot_Button);


                // 如果更新意见成功，则更新CAD图中的意见
                if (ret)
                {
                    // The drawing is touched only when a mark exists. Without one, only the row
                    // and the settings are saved.
                    if (!string.IsNullOrEmpty(nodeId))
                    {
                        var filename = WebService.s_UserName;
                        var dynamictext = Change_Item_Txt2.Text.Trim();

                        BIMDesignPanel.Instance.SetWfFileChanged(shorthand, true);
                        // Pushes the new text, the font and the sizes to the mark, then on success
                        // calls the second ECheckPoint.Update overload with the saved DataSet.
                        ret = ECheckPoint.Update(filename, shorthand, nodeId, yusheid, dynamictext, GetTextStyle(), GetTextFont(),
                                                 GetTextWidth(), GetTextHeight()); //修改意见信息


                        if (mincheck1 & ret)
                        {
                            ECheckPoint.Update(shorthand,
                                               recordRow.Table.DataSet,
                                               nodeId,
                                               yusheid);
                        }
                    }


                    // 保存文本设置
                    BIMSetting.SetSetting("ECheckPoiTxtH", Change_Item_Num2.Text.Trim());
                    // The width, height and font are stored as settings under the keys
                    // ECheckPoiTxtW, ECheckPoiTxtH and ECheckPoiTxtFont; this file does not read
                    // them back.
                    BIMSetting.SetSetting("ECheckPoiTxtW", Change_Item_Num1.Text.Trim());
                    BIMSetting.SetSetting("ECheckPoiTxtFont", Change_Item_Combo1.Text.Trim());

                    // After an upload the form stays open with a refreshed attachment list;
                    // otherwise it reports completion and closes.
                    if (isBusyUploading)
                    {
                        BIMHelper.ShowMessage("附件上传成功！");
                        UpdateUploadFile();
                        CadUtility.SendRegenCommand();
                    }
                    else
                    {
                        BIMHelper.ShowMessage("修改完成！");
                        CadUtility.SendRegenCommand();
                        Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from the drawing update, is logged and shown, and
                // the form stays open.
                Log.Write(ex);
                BIMHelper.ShowMessage("修改失败：" + ex.Message);
            }

        }


        protected override void OnLoad(EventArgs e) 
        {
            base.OnLoad(e);
            // The combos are filled before the text settings. Both rely on recordRow, shorthand
            // and nodeId, which the constructor sets first.
            LoadPointTypeList();
            LoadTxtList();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {   
            base.OnClosing(e);
            // Removing the entry makes Get return null for this task after the form closes.
            lock (m_SyncObj)
            {
                if (m_pFrms.ContainsKey(UpPoint))
                {
                    m_pFrms.Remove(UpPoint);
                }
            }
        }

        private void LoadPointTypeList()
        {
            // 检查类别列表
            DataSet pointTypeList = CheckService.GetTypeList();
            // The category list is bound before its first item is selected.
            Change_Result_Combo2.DataSource = pointTypeList.Tables[0].DefaultView;
            Change_Result_Combo2.ValueMember = "ItemID";
            Change_Result_Combo2.DisplayMember = "Name";
            if (pointTypeList.Tables[0].Rows.Count > 0)
            {
                Change_Result_Combo2.SelectedIndex = 0;
            }

            // 意见类别列表
            DataSet adviceTypeList = CheckService.GetPlateList(true);
            Change_Result_Combo1.DataSource = adviceTypeList.Tables[0].DefaultView;
            Change_Result_Combo1.ValueMember = "ItemID";
            Change_Result_Combo1.DisplayMember = "Name";
            if (adviceTypeList.Tables[0].Rows.Count > 0)
            {
                Change_Result_Combo1.SelectedIndex = 0;
            }

            // 参数设置
            Change_Result_Combo2.SelectedValue = this.recordRow["MajorID"];
            Change_Result_Combo1.SelectedValue = this.recordRow["TypeID"];
        }


        private void LoadTxtList()
        {
            // 获取字体列表
            var cbWinFontList = ECheckPoint.GetWinFonts(shorthand);
            // The font list must be filled before SelectedIndex = 0 further down, which needs at
            // least one item.
            Change_Item_Combo1.Items.AddRange(cbWinFontList.ToArray());

            // 没有意见标识
            if (string.IsNullOrEmpty(nodeId))
            {
                // Without a mark there is nothing to size or redraw, so the width, height and
                // redraw controls are disabled.
                Change_Item_Num1.Enabled = false;
                Change_Item_Num2.Enabled = false;
                ReDrawPUB_Button.Enabled = false;

            }
            else
            {
                Dictionary<string, object> dafont = ECheckPoint.Get(
                    shorthand,
                    nodeId,
                    yusheid);
                if (dafont == null)
                {
                    Change_Item_Num1.Enabled = false;
                    Change_Item_Num2.Enabled = false;
                }
                else
                {
                    // The maximum is raised before the values are assigned, because a
                    // NumericUpDown rejects any Value above its Maximum (100 by default), and
                    // stored sizes such as 18000 exceed that.
                    Change_Item_Num1.Maximum = int.MaxValue;
                    Change_Item_Num2.Maximum = int.MaxValue;

                    Change_Item_Txt2.Text = dafont["Result"].ToString();
                    // Falls back to a width of 18000 and a height of 900 when the mark lacks the
                    // ETEXTWIDTH or ETEXTHEIGHT key.
                    Change_Item_Num1.Value = decimal.Parse(dafont.ContainsKey("ETEXTWIDTH") ? dafont["ETEXTWIDTH"].ToString() : "18000");
                    Change_Item_Num2.Value = decimal.Parse(dafont.ContainsKey("ETEXTHEIGHT") ? dafont["ETEXTHEIGHT"].ToString() : "900");

                    var jsontstye = dafont.ContainsKey("TextStyle") ? dafont["TextStyle"].ToString() : null;
                    var jsonfont2 = dafont.ContainsKey("TextFont") ? dafont["TextFont"].ToString() : null;

                    // The first font is the default, and the mark's own font replaces it only when
                    // its style equals GetTextStyle().
                    Change_Item_Combo1.SelectedIndex = 0;

                    if (!string.IsNullOrEmpty(jsonfont2) &&
                        string.Equals(jsontstye, GetTextStyle(), StringComparison.OrdinalIgnoreCase))
                    {
                        Change_Item_Combo1.Text = jsonfont2;
                    }
                }
            }

            // The attachment list is shown only when screenshot or upload mode is on.
            if (ECheckPoint.UseUploadAffixs || ECheckPoint.UseScreenshot)
            {
                UpdateUploadFile();
            }

        }

        private void UpdateUploadFile()
        {
            // EUserRanks holds the attachment ID list in the ",#" format built by Update.
            var jsonstr = recordRow["EUserRanks"].ToString();
            UCCheckPoint.doShowCheckAffixsList(Change_Files_ComboList, jsonstr, this.OpenFile_Button);
        }


        private void Close_Button_Click(object sender, EventArgs e)
        {

            Close();
        }


        private void Cutout_Button_Click(object sender, EventArgs e)
        {
            // Asks the user to confirm, using the form's title in the question.
            DialogResult res = BIMHelper.ShowQuestion("确定要割除" + this.Text + "吗？");
            if (res == DialogResult.Yes)
            {
                BIMDesignPanel.Instance.SetWfFileChanged(shorthand, true);
                // Removes the drawing mark first and then deletes the row, marking the file as
                // changed beforehand.
                ECheckPoint.Remove(shorthand, nodeId, yusheid);

                CheckService.DeleteECheckPoint(recordRow);

                BIMHelper.ShowMessage("修订云割除成功！");
                CadUtility.SendRegenCommand();
                Close();
            }
        }

        /// <summary>
        /// Removes the current mark, lets the user pick new points, and redraws the opinion under a
        /// newly generated block name while keeping its text, size and EXTEND settings.
        /// </summary>
        private void ReDrawPUB_Button_Click(object sender, EventArgs e)
        {
            // 判断参数
            if (!CheckParam())
            {
                return;
            }

            // Hidden so the user can pick points in the drawing; every exit path shows or closes
            // the form again.
            this.Hide();

            var ver = 0;
            short result = 1;
            bool mincheck1 = false;
            var dafont = "";

            string dynamictext = Change_Item_Txt2.Text.Trim();
            string newPointID = FrmCheckItems.NewBlockName();
            string jsonExtParam = this.recordRow["EXTEND"].ToString(); //意见扩展参数

            // Missing keys keep the defaults: version 0, result 1, an empty style and single-line
            // text.
            Dictionary<string, object> jsons = JsonUtil.DeserializeObject<Dictionary<string, object>>(jsonExtParam);

            if (jsons.ContainsKey("EXTEND_Version"))
            {
                ver = Convert.ToInt32(jsons["EXTEND_Version"]);
            }

            if (jsons.ContainsKey("EXTEND_Result"))
            {
                result = Convert.ToInt16(jsons["EXTEND_Result"]);
            }

            if (jsons.ContainsKey("EXTEND_TextStyle"))
            {
                dafont = jsons["EXTEND_TextStyle"].ToString();
            }

            if (jsons.ContainsKey("EXTEND_TextMulti"))
            {
                // Any value containing "1" turns multi-line on; for example, "1" gives true and
                // "0" gives false.
                mincheck1 = jsons["EXTEND_TextMulti"].ToString().Contains("1");
            }


            // The old mark is removed before the new points are picked.
            ECheckPoint.Remove(shorthand, nodeId, yusheid);

            double[] ptCenter = null;
            string spacename = DwgHelper.GetCurrentSpaceName();

            List<PlacePoints> pycodes = new List<PlacePoints>();
            var result2 = AddECheckPoint.SelectPoints(shorthand, mincheck1, ref pycodes, out ptCenter, WebService.s_UserName, ver);
            // When point selection fails, the points and centre are rebuilt from the stored EXTEND
            // JSON and the mark is redrawn there. The dialog then stays open.
            if (!result2)
            {
                ECheckPoint.RemoveTempPlaces(shorthand, pycodes);
                ECheckPoint.GetPoints(jsons, ref pycodes, out ptCenter);

                // No centre can be recovered, so the dialog is shown again and neither the row nor
                // the drawing gets a new mark.
                if (ptCenter == null)
                {
                    Show();
                    return;
                }

                // 重新创建意见标记
                ECheckPoint.Add(shorthand,
                    newPointID,
                    ver,
                    pycodes,
                    ptCenter,
                    result,
                    dynamictext,
                    dafont,
                    GetTextFont(),
                    GetTextWidth(),
                    GetTextHeight(),
                    spacename);

                // Only the new block name is saved; the EXTEND JSON stays as it was, because the
                // points came from it.
                Update(newPointID, null, false); //更改意见位置
                BIMDesignPanel.Instance.SetWfFileChanged(shorthand, true);
                nodeId = newPointID;
                CadUtility.SendRegenCommand();
                Show();
            }
            else
            {
                ECheckPoint.RemoveTempPlaces(shorthand, pycodes);
                // On a new selection, EXTEND is rebuilt from the picked points and centre so that
                // the row and the drawing agree.
                var myjson = ECheckPoint.GetECheckJSON(dynamictext,
                    ver,
                    result,
                    dafont,
                    GetTextFont(),
                    GetTextWidth(),
                    GetTextHeight(),
                    pycodes,
                    ptCenter,
                    spacename);
                var isOK = Update(newPointID, myjson, false);
                // The mark is drawn only after the row with the new ID has been saved. If the save
                // fails, the dialog returns without a new mark.
                if (isOK)
                {
                    // 重新创建意见标记
                    ECheckPoint.Add(shorthand,
                            newPointID,
                            ver,
                            pycodes,
                            ptCenter,
                            result,
                            dynamictext,
                            dafont,
                            GetTextFont(),
                            GetTextWidth(),
                            GetTextHeight(),
                            spacename);//修改意见

                    BIMDesignPanel.Instance.SetWfFileChanged(shorthand, true);
                    nodeId = newPointID;
                    CadUtility.SendRegenCommand();
                    Close();
                }
                else
                {
                    Show();
                }
            }
        }


        private void Screenshot_Button_Click(object sender, EventArgs e)
        {
            // Same path as the edit button, but this button makes Update take a screenshot
            // attachment.
            Change(Screenshot_Button);
        }

        private void Change_Files_OpenFile(object sender, EventArgs e)
        {
            // Passes the attachment list, a title, a relative folder path and the button caption
            // to the shared download helper.
            UCCheckPoint.doDownloadCheckAffixs(Change_Files_ComboList, "意见附件", @"FileCheck\ECheckPoint", OpenFile_Button.Text);

        }


        private void ItemFilesListStrip_DeleteItemFile_Click(object sender, EventArgs e)
        {
            // Stops if the helper reports that nothing was deleted or the user declined.
            var ret = UCCheckPoint.doDeleteCheckAffixs(Change_Files_ComboList, "确定要删除该附件上传文件？");
            if (!ret)
            {
                return;
            }

            var fileaffixs = UCCheckPoint.doGetAffixs(Change_Files_ComboList);
            if (fileaffixs != null)
            {
                // The remaining IDs are joined back into EUserRanks and saved without capture or a
                // new point.
                this.recordRow["EUserRanks"] = DataUtility.Join(fileaffixs);
                Update(null, null, false);
            }
        }




        #endregion


        #region 窗体设计器生成的代码...

        protected override void Dispose(bool disposing)
        {
            // Root owns the context menu created with it, so disposing Root releases the menu too.
            if (disposing && Root != null)
            {
                Root.Dispose();
            }
            base.Dispose(disposing);
        }

        public FrmUpdateItem(bool isInFlow, DataRow recordRow, string blockName, string layerName, string wfFilePath, bool isCanEdit)
        {
            InitializeComponent();
            this.recordRow = recordRow;
            this.shorthand = wfFilePath;
            this.nodeId = blockName;
            this.yusheid = layerName;
            // The registry key comes from the row, so two forms opened on the same task share one
            // entry and the later one wins.
            this.UpPoint = recordRow["oper_wftaskid"].ToString();
            lock (m_SyncObj)
            {
                m_pFrms[UpPoint] = this;
            }
        }

        /// <summary>
        /// Builds the controls: an opinion text box with a hidden attachment list and open button,
        /// a settings panel with the two category combos, the font combo and the size spin boxes,
        /// and a bottom panel holding the five action buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.Root = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmUpdateItem));
            this.Root_Panel = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.OpenFile_Button = new System.Windows.Forms.Button();
            this.Change_Files_ComboList = new System.Windows.Forms.ComboBox();
            this.ItemFilesListStrip = new System.Windows.Forms.ContextMenuStrip(this.Root);
            this.ItemFilesListStrip_FileDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.Change_Item_Txt2 = new System.Windows.Forms.TextBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.Change_Item_Combo1 = new System.Windows.Forms.ComboBox();
            this.Change_Item_ComboL1 = new System.Windows.Forms.Label();
            this.Change_Result_Label4 = new System.Windows.Forms.Label();
            this.Change_Result_Label3 = new System.Windows.Forms.Label();
            this.Change_Result_Label1 = new System.Windows.Forms.Label();
            this.Change_Result_Label2 = new System.Windows.Forms.Label();
            this.Change_Result_Combo2 = new System.Windows.Forms.ComboBox();
            this.Change_Result_Combo1 = new System.Windows.Forms.ComboBox();
            this.Change_Item_Num1 = new System.Windows.Forms.NumericUpDown();
            this.Change_Item_Num2 = new System.Windows.Forms.NumericUpDown();
            this.panel1 = new System.Windows.Forms.Panel();
            this.Screenshot_Button = new System.Windows.Forms.Button();
            this.ReDrawPUB_Button = new System.Windows.Forms.Button();
            this.Cutout_Button = new System.Windows.Forms.Button();
            this.Close_Button = new System.Windows.Forms.Button();
            this.Change_Button1 = new System.Windows.Forms.Button();
            this.Root_Panel.SuspendLayout();
            this.panel3.SuspendLayout();
            this.ItemFilesListStrip.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Change_Item_Num1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Change_Item_Num2)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // Root_Panel
            // 
            this.Root_Panel.Controls.Add(this.panel3);
            this.Root_Panel.Controls.Add(this.panel2);
            this.Root_Panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Root_Panel.Location = new System.Drawing.Point(0, 0);
            this.Root_Panel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Root_Panel.Name = "Root_Panel";
            this.Root_Panel.Size = new System.Drawing.Size(666, 414);
            this.Root_Panel.TabIndex = 4;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.OpenFile_Button);
            this.panel3.Controls.Add(this.Change_Files_ComboList);
            this.panel3.Controls.Add(this.Change_Item_Txt2);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(0, 148);
            this.panel3.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.panel3.Name = "panel3";
            this.panel3.Padding = new System.Windows.Forms.Padding(8, 0, 8, 0);
            this.panel3.Size = new System.Drawing.Size(666, 266);
            this.panel3.TabIndex = 4;
            // 
            // OpenFile_Button
            // 
            this.OpenFile_Button.Location = new System.Drawing.Point(561, 219);
            this.OpenFile_Button.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.OpenFile_Button.Name = "OpenFile_Button";
            this.OpenFile_Button.Size = new System.Drawing.Size(98, 39);
            this.OpenFile_Button.TabIndex = 10;
            this.OpenFile_Button.Text = "打开";
            this.OpenFile_Button.UseVisualStyleBackColor = true;
            this.OpenFile_Button.Visible = false;
            this.OpenFile_Button.Click += new System.EventHandler(this.Change_Files_OpenFile);
            // 
            // Change_Files_ComboList
            // 
            this.Change_Files_ComboList.ContextMenuStrip = this.ItemFilesListStrip;
            this.Change_Files_ComboList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Change_Files_ComboList.FormattingEnabled = true;
            this.Change_Files_ComboList.Location = new System.Drawing.Point(8, 222);
            this.Change_Files_ComboList.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Change_Files_ComboList.Name = "Change_Files_ComboList";
            this.Change_Files_ComboList.Size = new System.Drawing.Size(542, 26);
            this.Change_Files_ComboList.TabIndex = 9;
            this.Change_Files_ComboList.Visible = false;
            // 
            // ItemFilesListStrip
            // 
            this.ItemFilesListStrip.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.ItemFilesListStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ItemFilesListStrip_FileDelete});
            this.ItemFilesListStrip.Name = "ItemFilesListStrip";
            this.ItemFilesListStrip.Size = new System.Drawing.Size(171, 34);
            // 
            // ItemFilesListStrip_FileDelete
            // 
            this.ItemFilesListStrip_FileDelete.Name = "ItemFilesListStrip_FileDelete";
            this.ItemFilesListStrip_FileDelete.Size = new System.Drawing.Size(170, 30);
            this.ItemFilesListStrip_FileDelete.Text = "删除附件";
            this.ItemFilesListStrip_FileDelete.Click += new System.EventHandler(this.ItemFilesListStrip_DeleteItemFile_Click);
            // 
            // Change_Item_Txt2
            // 
            this.Change_Item_Txt2.Location = new System.Drawing.Point(8, 0);
            this.Change_Item_Txt2.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Change_Item_Txt2.Multiline = true;
            this.Change_Item_Txt2.Name = "Change_Item_Txt2";
            this.Change_Item_Txt2.Size = new System.Drawing.Size(649, 211);
            this.Change_Item_Txt2.TabIndex = 0;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.Change_Item_Combo1);
            this.panel2.Controls.Add(this.Change_Item_ComboL1);
            this.panel2.Controls.Add(this.Change_Result_Label4);
            this.panel2.Controls.Add(this.Change_Result_Label3);
            this.panel2.Controls.Add(this.Change_Result_Label1);
            this.panel2.Controls.Add(this.Change_Result_Label2);
            this.panel2.Controls.Add(this.Change_Result_Combo2);
            this.panel2.Controls.Add(this.Change_Result_Combo1);
            this.panel2.Controls.Add(this.Change_Item_Num1);
            this.panel2.Controls.Add(this.Change_Item_Num2);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(666, 148);
            this.panel2.TabIndex = 0;
            // 
            // Change_Item_Combo1
            // 
            this.Change_Item_Combo1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Change_Item_Combo1.FormattingEnabled = true;
            this.Change_Item_Combo1.ItemHeight = 18;
            this.Change_Item_Combo1.Location = new System.Drawing.Point(116, 62);
            this.Change_Item_Combo1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Change_Item_Combo1.Name = "Change_Item_Combo1";
            this.Change_Item_Combo1.Size = new System.Drawing.Size(178, 26);
            this.Change_Item_Combo1.TabIndex = 2;
            // 
            // Change_Item_ComboL1
            // 
            this.Change_Item_ComboL1.AutoSize = true;
            this.Change_Item_ComboL1.Location = new System.Drawing.Point(12, 68);
            this.Change_Item_ComboL1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Change_Item_ComboL1.Name = "Change_Item_ComboL1";
            this.Change_Item_ComboL1.Size = new System.Drawing.Size(98, 18);
            this.Change_Item_ComboL1.TabIndex = 9;
            this.Change_Item_ComboL1.Text = "文本字体：";
            // 
            // Change_Result_Label4
            // 
            this.Change_Result_Label4.AutoSize = true;
            this.Change_Result_Label4.Location = new System.Drawing.Point(12, 108);
            this.Change_Result_Label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Change_Result_Label4.Name = "Change_Result_Label4";
            this.Change_Result_Label4.Size = new System.Drawing.Size(98, 18);
            this.Change_Result_Label4.TabIndex = 5;
            this.Change_Result_Label4.Text = "文本宽度：";
            // 
            // Change_Result_Label3
            // 
            this.Change_Result_Label3.AutoSize = true;
            this.Change_Result_Label3.Location = new System.Drawing.Point(314, 28);
            this.Change_Result_Label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Change_Result_Label3.Name = "Change_Result_Label3";
            this.Change_Result_Label3.Size = new System.Drawing.Size(98, 18);
            this.Change_Result_Label3.TabIndex = 3;
            this.Change_Result_Label3.Text = "校审类别：";
            // 
            // Change_Result_Label1
            // 
            this.Change_Result_Label1.AutoSize = true;
            this.Change_Result_Label1.Location = new System.Drawing.Point(12, 28);
            this.Change_Result_Label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Change_Result_Label1.Name = "Change_Result_Label1";
            this.Change_Result_Label1.Size = new System.Drawing.Size(98, 18);
            this.Change_Result_Label1.TabIndex = 3;
            this.Change_Result_Label1.Text = "意见类别：";
            // 
            // Change_Result_Label2
            // 
            this.Change_Result_Label2.AutoSize = true;
            this.Change_Result_Label2.Location = new System.Drawing.Point(314, 69);
            this.Change_Result_Label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.Change_Result_Label2.Name = "Change_Result_Label2";
            this.Change_Result_Label2.Size = new System.Drawing.Size(98, 18);
            this.Change_Result_Label2.TabIndex = 5;
            this.Change_Result_Label2.Text = "文本高度：";
            // 
            // Change_Result_Combo2
            // 
            this.Change_Result_Combo2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Change_Result_Combo2.FormattingEnabled = true;
            this.Change_Result_Combo2.ItemHeight = 18;
            this.Change_Result_Combo2.Location = new System.Drawing.Point(417, 22);
            this.Change_Result_Combo2.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Change_Result_Combo2.Name = "Change_Result_Combo2";
            this.Change_Result_Combo2.Size = new System.Drawing.Size(178, 26);
            this.Change_Result_Combo2.TabIndex = 1;
            // 
            // Change_Result_Combo1
            // 
            this.Change_Result_Combo1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.Change_Result_Combo1.FormattingEnabled = true;
            this.Change_Result_Combo1.ItemHeight = 18;
            this.Change_Result_Combo1.Location = new System.Drawing.Point(116, 22);
            this.Change_Result_Combo1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Change_Result_Combo1.Name = "Change_Result_Combo1";
            this.Change_Result_Combo1.Size = new System.Drawing.Size(178, 26);
            this.Change_Result_Combo1.TabIndex = 0;
            // 
            // Change_Item_Num1
            // 
            this.Change_Item_Num1.Location = new System.Drawing.Point(116, 102);
            this.Change_Item_Num1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Change_Item_Num1.Name = "Change_Item_Num1";
            this.Change_Item_Num1.Size = new System.Drawing.Size(180, 28);
            this.Change_Item_Num1.TabIndex = 4;
            // 
            // Change_Item_Num2
            // 
            this.Change_Item_Num2.Location = new System.Drawing.Point(417, 63);
            this.Change_Item_Num2.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Change_Item_Num2.Name = "Change_Item_Num2";
            this.Change_Item_Num2.Size = new System.Drawing.Size(180, 28);
            this.Change_Item_Num2.TabIndex = 3;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.Screenshot_Button);
            this.panel1.Controls.Add(this.ReDrawPUB_Button);
            this.panel1.Controls.Add(this.Cutout_Button);
            this.panel1.Controls.Add(this.Close_Button);
            this.panel1.Controls.Add(this.Change_Button1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 414);
            this.panel1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(666, 68);
            this.panel1.TabIndex = 0;
            // 
            // Screenshot_Button
            // 
            this.Screenshot_Button.Location = new System.Drawing.Point(30, 15);
            this.Screenshot_Button.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Screenshot_Button.Name = "Screenshot_Button";
            this.Screenshot_Button.Size = new System.Drawing.Size(112, 39);
            this.Screenshot_Button.TabIndex = 4;
            this.Screenshot_Button.Text = "截图修改";
            this.Screenshot_Button.UseVisualStyleBackColor = true;
            this.Screenshot_Button.Click += new System.EventHandler(this.Screenshot_Button_Click);
            // 
            // ReDrawPUB_Button
            // 
            this.ReDrawPUB_Button.Location = new System.Drawing.Point(154, 15);
            this.ReDrawPUB_Button.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.ReDrawPUB_Button.Name = "ReDrawPUB_Button";
            this.ReDrawPUB_Button.Size = new System.Drawing.Size(112, 39);
            this.ReDrawPUB_Button.TabIndex = 1;
            this.ReDrawPUB_Button.Text = "重新绘制";
            this.ReDrawPUB_Button.UseVisualStyleBackColor = true;
            this.ReDrawPUB_Button.Click += new System.EventHandler(this.ReDrawPUB_Button_Click);
            // 
            // Cutout_Button
            // 
            this.Cutout_Button.Location = new System.Drawing.Point(404, 15);
            this.Cutout_Button.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Cutout_Button.Name = "Cutout_Button";
            this.Cutout_Button.Size = new System.Drawing.Size(112, 39);
            this.Cutout_Button.TabIndex = 2;
            this.Cutout_Button.Text = "割除";
            this.Cutout_Button.UseVisualStyleBackColor = true;
            this.Cutout_Button.Click += new System.EventHandler(this.Cutout_Button_Click);
            // 
            // Close_Button
            // 
            this.Close_Button.Location = new System.Drawing.Point(528, 15);
            this.Close_Button.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Close_Button.Name = "Close_Button";
            this.Close_Button.Size = new System.Drawing.Size(112, 39);
            this.Close_Button.TabIndex = 3;
            this.Close_Button.Text = "关闭";
            this.Close_Button.UseVisualStyleBackColor = true;
            this.Close_Button.Click += new System.EventHandler(this.Close_Button_Click);
            // 
            // Change_Button1
            // 
            this.Change_Button1.Location = new System.Drawing.Point(279, 15);
            this.Change_Button1.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Change_Button1.Name = "Change_Button1";
            this.Change_Button1.Size = new System.Drawing.Size(112, 39);
            this.Change_Button1.TabIndex = 0;
            this.Change_Button1.Text = "修改";
            this.Change_Button1.UseVisualStyleBackColor = true;
            this.Change_Button1.Click += new System.EventHandler(this.Change_Button_Click);
            // 
            // FrmUpdateItem
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(666, 482);
            this.Controls.Add(this.Root_Panel);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmUpdateItem";
            this.Text = "修改意见";
            this.Root_Panel.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.ItemFilesListStrip.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Change_Item_Num1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Change_Item_Num2)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

    }
}
