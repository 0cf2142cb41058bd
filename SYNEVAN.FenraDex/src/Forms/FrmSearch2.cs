/*
 * Provides a modal search dialog that narrows quality-check points by part range and unit range,
 * then rebuilds the tree panel with the matches. The constructor loads one dataset through
 * DataService, keeps the unit-level rows in a cloned table, and fills the part combo. Choosing a
 * part refills the location combo, and either choice reapplies a row filter that lists matching
 * point names. Searching looks up the typed name and replaces child rows in the panel's dataset
 * with the query result. It then collects IDs of filtered rows whose names contain the text and
 * passes an IN filter to CreateTreeNodes before closing with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
 
namespace SYNEVAN.FenraDex.Forms
{
 /// <summary>
 /// 搜索
 /// </summary>
 public class FrmSearch2 : BaseForm
 {
 #region 变量和属性
 
 /// <summary>
 /// 目录树和列表对象
 /// </summary>
 private EZTreeViewPanel _ezTreeView = null;
 
 /// <summary>
 /// Holds only the rows whose node type is 单元工程, with the same schema as _dataset's first table;
 /// its DefaultView is refiltered each time a combo selection changes.
 /// </summary>
 private DataTable _dataTable = null;
 
 /// <summary>
 /// The full query result; once set it makes LoadSeachParas return early, so the data load and
 /// handler wiring happen only once.
 /// </summary>
 private DataSet _dataset = null;
 
 #endregion
 
 #region 初始化
 
 /// <summary>
 /// 搜索界面
 /// </summary>
 public FrmSearch2(EZTreeViewPanel eztv)
 {
 InitializeComponent();
 
 _ezTreeView = eztv;
 
 // 装载搜索条件
 LoadSeachParas(0);
 }
 
 #endregion

 #region 私有方法

 /// <summary>
 /// 获取行的节点类型名称
 /// </summary>
 private string GetPiPiName(DataRow dr)
 {
 string cellName = null;
 // Uses the unit-name column when the result has one and falls back to the part-name column, so
 // the caller compares the same text for either result shape.
 if (dr.Table.Columns.Contains("单元工程名称"))
 {
 cellName = dr["单元工程名称"].ToString();
 }
 else
 {
 cellName = dr["分部工程名称"].ToString();
 }
 return cellName;
 }
 
 /// <summary>
 /// 根据数据源的列获取查询语句名称
 /// </summary>
 private string GetQVQWData()
 {
 // The choice between the two query names depends only on which column the panel's first table
 // already has.
 if (_ezTreeView.DataSet.Tables[0].Columns.Contains("质检内容"))
 {
 return "质检内容ResultDown";
 }
 else
 {
 return "质检项目ResultDown";
 }
 }
 
 /// <summary>
 /// 根据单元位置描述补全起止桩号
 /// </summary>
 private void FixLocationData(DataRow sqlClone)
 {
 // 如果数据内容不存在地点信息就处理一下
 if (sqlClone["单元起始桩号"].ToString().Length > 0 || sqlClone["单元终止桩号"].ToString().Length > 0)
 {
 // Rows that already have either value are left untouched.
 return;
 }
 
 // Trimming first stops leading or trailing backslashes from producing empty segments; for example
 // "A\1200\1350\B" gives four segments.
 string[] coordArray = sqlClone["单元位置描述"].ToString().Trim('\\').Split('\\');
 
 if (coordArray.Length < 0)
 {
 return;
 }
 
 for (int i = 0; i < coordArray.Length; i++)
 {
 int num = 0;
 string coordstr = coordArray[i];
 // The first segment of exactly four characters that parses as an integer becomes the start. For
 // [A,1200,1350,B], i is 1, which is below 4-2, so the end is segment 2, 1350. For [A,B,1200], i
 // is 2, so the end falls back to segment 0, A.
 if (coordstr.Length == 4 && int.TryParse(coordstr, out num))
 {
 // 起桩和止桩
 sqlClone["单元起始桩号"] = coordstr;
 
 if (i < coordArray.Length - 2)
 {
 sqlClone["单元终止桩号"] = coordArray[coordArray.Length - 2];
 }
 else if (coordArray.Length >= 3)
 {
 sqlClone["单元终止桩号"] = coordArray[coordArray.Length - 3];
 }
 
 break;
 }
 }
 
 // 如果起始桩号和终止桩号均为空，则将倒数第二段置为起始桩号
 if (sqlClone["单元起始桩号"].ToString().Length == 0 && sqlClone["单元终止桩号"].ToString().Length == 0 && coordArray.Length >= 2)
 {
 sqlClone["单元起始桩号"] = coordArray[coordArray.Length - 2];
 }
 }
 
 /// <summary>
 /// 装载过滤条件
 /// </summary>
 private void LoadSeachParas(int searchMode)
 {
 try
 {
 if (_dataset != null)
 {
 return;
 }
 
 // 分部工程列表
 List<string> piPiNameList = new List<string>();
 // The blank first entry lets index 0 mean no part filter in BuildSQLString.
 piPiNameList.Add(string.Empty);
 
 // The query name is followed by an empty quoted argument.
 string selectProc = GetQVQWData() + " ''";
 
 // 查询单元工程列表
 _dataset = DataService.OpenDataView(false, _ezTreeView.DataID, selectProc);
 // Columns are added before Clone so that _dataTable carries them too.
 _dataset.Tables[0].Columns.Add("起始牢房号", typeof(string));
 _dataset.Tables[0].Columns.Add("结束牢房号", typeof(String));
 
 _dataTable = _dataset.Tables[0].Clone();
 
 foreach (DataRow dataRow in _dataset.Tables[0].Rows)
 {
 string nodeType = GetPiPiName(dataRow);
 string pNodeName = dataRow[_ezTreeView.NameField].ToString();
 
 // Rows with no display name are skipped entirely, so they never reach _dataTable or the part
 // list.
 if (string.IsNullOrEmpty(pNodeName))
 {
 continue;
 }
 
 if (nodeType == "单元工程")
 {
 // Fills the row in _dataset itself before it is copied, so both tables carry the derived values.
 FixLocationData(dataRow);
 
 _dataTable.ImportRow(dataRow);
 
 // 添加分部名称
 string partName = dataRow["分部范围"].ToString();
 string subPartName = dataRow["分部工程名称"].ToString();
 
 if (!string.IsNullOrEmpty(partName) && !piPiNameList.Contains(partName))
 {
 piPiNameList.Add(partName);
 }
 }
 }
 
 if (searchMode == 0) // 处理质检点
 {
 cbxPipiName.DropDownStyle = ComboBoxStyle.DropDownList;
 cbxDiDian.DropDownStyle = ComboBoxStyle.DropDownList;
 cbxPipiName.Items.Clear();
 cbxPipiName.Items.AddRange(piPiNameList.ToArray());
 
 // Handlers are attached only after the part items are loaded; the part handler is then run once
 // directly to fill the location and point lists for the initial state.
 cbxPipiName.SelectedIndexChanged += cbxPiPi_SelectedIndexChanged;
 cbxDiDian.SelectedIndexChanged += cbxDiDian_SelectedIndexChanged;
 
 cbxPiPi_SelectedIndexChanged(null, null);
 }
 }
 catch (Exception ex)
 {
 Log.Write(ex);
 }
 }
 
 /// <summary>
 /// 选择分部更新分部工程列表和地点列表
 /// </summary>
 private void cbxPiPi_SelectedIndexChanged(object sender, EventArgs e)
 {
 
 List<string> locList = new List<string>();
 locList.Add(string.Empty);
 
 // Scans every row of _dataset, not just unit rows, and matches the part text exactly; with the
 // blank entry selected, only rows whose 分部范围 is empty count.
 foreach (DataRow dr in _dataset.Tables[0].Rows)
 {
 if (dr["分部范围"].ToString() != cbxPipiName.Text)
 {
 continue;
 }
 
 string locStr = dr["单元范围"].ToString();
 
 if (!string.IsNullOrEmpty(locStr) && !locList.Contains(locStr))
 {
 locList.Add(locStr);
 }
 }
 
 // The blank entry sorts first, so index 0 stays the no-filter choice for locations.
 locList.Sort();
 cbxDiDian.Items.Clear();
 cbxDiDian.Items.AddRange(locList.ToArray());
 
 LoadQualityPiont();
 }
 
 /// <summary>
 /// 根据地点过滤器
 /// </summary>
 private void cbxDiDian_SelectedIndexChanged(object sender, EventArgs e)
 {
 LoadQualityPiont();
 }
 
 /// <summary>
 /// 查找质检点
 /// </summary>
 private void LoadQualityPiont()
 {
 // 根据分部工程和地点列举质检点
 cbxQualityPoint.Items.Clear();
 // An empty filter string shows every row of _dataTable.
 _dataTable.DefaultView.RowFilter = BuildSQLString().ToString();
 foreach (DataRowView dataRow in _dataTable.DefaultView)
 {
 string qualityName = dataRow[_ezTreeView.NameField].ToString();
 cbxQualityPoint.Items.Add(qualityName);
 }// end foreach
 
 // Leaves no point selected so the user picks or types one.
 cbxQualityPoint.SelectedIndex = -1;
 
 }
 
 /// <summary>
 /// 生产过滤的可变 sql 语句
 /// </summary>
 private StringBuilder BuildSQLString()
 {
 StringBuilder whereSb = new StringBuilder();
 // Index 0 (blank) or -1 yields no condition. With part A'B and location K1, the result is (分部范围
 // LIKE '%A''B%') AND (单元范围 LIKE '%K1%'); quotes are doubled for the filter syntax.
 string pipiStr = cbxPipiName.SelectedIndex > 0 ? cbxPipiName.Text.Trim() : null;
 string diStr = cbxDiDian.SelectedIndex > 0 ? cbxDiDian.Text.Trim() : null;
 
 // 如果分部识别不为空则 sql 添加过滤条件
 if (!string.IsNullOrEmpty(pipiStr))
 {
 whereSb.Append("(分部范围 LIKE '%" + pipiStr.Replace("'", "''") + "%')");
 }
 
 // 如果地点不为空则 sql 添加过滤条件
 if (!string.IsNullOrEmpty(diStr))
 {
 if (whereSb.Length > 0)
 {
 whereSb.Append(" AND ");
 }
 
 whereSb.Append("(单元范围 LIKE '%" + diStr.Replace("'", "''") + "%')");
 }
 
 return whereSb;
 }
 
 /// <summary>
 /// 按照搜索条件找到相应的质检点
 /// 在返回前用查询结果替换数据源中对应的下级数据
 /// </summary>
 private List<string> GetQualityPointIDList()
 {
 List<string> qualityIDList = new List<string>();
 // 通过质检点名称获取数据库中的质检点编码
 string selectQualityName = cbxQualityPoint.Text.Trim().Replace("'", "");
 
 if (string.IsNullOrEmpty(selectQualityName))
 {
 return qualityIDList;
 }
 
 StringBuilder sb = new StringBuilder();
 // 通过质检点名称获取质检点编码
 sb.Append(string.Format("SELECT QualityID FROM #_QualityPart WHERE {0} = '{1}'", _ezTreeView.NameField, selectQualityName));
 DataSet ds = DataService.OpenDataView(false, _ezTreeView.DataID, sb.ToString());
 
 // 去掉原有的下级数据
 if (ds != null && ds.Tables[0].Rows.Count > 0)
 {
 foreach (DataRow drQuality2 in ds.Tables[0].Rows)
 {
 // Each row whose parent field equals a result row's ID is marked deleted in the panel's dataset;
 // AcceptChanges then removes them.
 DataRow[] drDelete = _ezTreeView.DataSet.Tables[0].Select(string.Format("{0} ='{1}'", _ezTreeView.PIDField, drQuality2[_ezTreeView.IDField]));
 foreach (DataRow draDelete in drDelete)
 {
 draDelete.Delete();
 }
 }
 // 提交删除
 _ezTreeView.DataSet.AcceptChanges();
 
 // 将新得到的结果填充至数据源
 foreach (DataRow dr in ds.Tables[0].Rows)
 {
 // Result rows are appended only after the deletions are committed.
 _ezTreeView.DataSet.Tables[0].ImportRow(dr);
 }
 
 // 构造查询字符串
 _dataTable.DefaultView.RowFilter = BuildSQLString().ToString();
 
 // IDs come from _dataTable, not from the query result. A row qualifies if it passes the current
 // combo filter and its name contains the text ignoring case, so "abc" matches "XABCy". When the
 // query returns nothing, the list stays empty.
 foreach (DataRowView dataRow in _dataTable.DefaultView)
 {
 string qualityID = dataRow[_ezTreeView.IDField].ToString();
 string qualityName = dataRow[_ezTreeView.NameField].ToString();
 
 if (qualityName.IndexOf(selectQualityName, StringComparison.OrdinalIgnoreCase) > -1)
 {
 qualityIDList.Add(qualityID);
 }
 }// end foreach
 }
 return qualityIDList;
 }
 
 /// <summary>
 /// 关闭窗口
 /// </summary>
 private void btnCancel_Click(object sender, EventArgs e)
 {
 this.DialogResult = DialogResult.Cancel;
 this.Close();
 }
 
 /// <summary>
 /// 响应按键：按回车键时触发
 /// </summary>
 private void cbxQualityName_KeyDown(object sender, KeyEventArgs e)
 {
 // Enter runs the same search as the button.
 if (e.KeyCode == Keys.Return)
 {
 btnSearch_Click(sender, e);
 }
 }
 
 /// <summary>
 /// 查找
 /// </summary>
 private void btnSearch_Click(object sender, EventArgs e)
 {
 try
 {
 if (cbxQualityPoint.Text.Trim().Length == 0)
 {
 BIMHelper.ShowMessage("请输入要查找的质检点名称");
 return;
 }
 
 List<string> qualityIDList = GetQualityPointIDList();
 if (qualityIDList.Count == 0)
 {
 BIMHelper.ShowMessage("未找到匹配的质检点");
 return;
 }
 // For IDs 7 and 9 with IDField ID, this yields ID IN( '7','9' ).
 string filter = qualityIDList.Count == 0 ? string.Empty : _ezTreeView.IDField + " IN( '" + DataUtility.Join(qualityIDList, "','") + "' )";
 
 // The panel rebuilds its nodes from this filter before the dialog closes with OK.
 _ezTreeView.CreateTreeNodes(filter);
 
 this.DialogResult = DialogResult.OK;
 this.Close();
 }
 catch (Exception ex)
 {
 // Errors are logged and shown with the form's title rather than propagated.
 Log.Write(ex);
 BIMHelper.ShowMessage(this.Text + "出现错误：" + ex.Message);
 }
 }
 
 #endregion
 #region 窗体设计器生成的代码
 
 /// <summary>
 /// 释放所有正在使用的资源。
 /// </summary>
 /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
 protected override void Dispose(bool disposing)
 {
 if (disposing && (components != null))
 {
 components.Dispose();
 }
 base.Dispose(disposing);
 }
 
 /// <summary>
 /// 必需的设计器变量。
 /// </summary>
 private IContainer components = null;
 
 private System.Windows.Forms.Panel panlBottom;
 private System.Windows.Forms.Button btnCancel;
 private System.Windows.Forms.Button btnSearch;
 private System.Windows.Forms.Label label2;
 private System.Windows.Forms.Label label3;
 private System.Windows.Forms.Label label4;
 /// <summary>
 /// Part range list; its blank first item means no filter.
 /// </summary>
 private System.Windows.Forms.ComboBox cbxPipiName;
 private System.Windows.Forms.ComboBox cbxDiDian;
 /// <summary>
 /// Left editable so a partial name can be typed; Enter in it starts the search.
 /// </summary>
 private System.Windows.Forms.ComboBox cbxQualityPoint;
 
 /// <summary>
 /// 设计器支持所需的方法 - 不要修改
 /// 使用代码编辑器修改此方法的内容。
 /// </summary>
 private void InitializeComponent()
 {
 System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmSearch2));
 this.panlBottom = new System.Windows.Forms.Panel();
 this.btnCancel = new System.Windows.Forms.Button();
 this.btnSearch = new System.Windows.Forms.Button();
 this.label2 = new System.Windows.Forms.Label();
 this.label3 = new System.Windows.Forms.Label();
 this.label4 = new System.Windows.Forms.Label();
 this.cbxPipiName = new System.Windows.Forms.ComboBox();
 this.cbxDiDian = new System.Windows.Forms.ComboBox();
 this.cbxQualityPoint = new System.Windows.Forms.ComboBox();
 this.panlBottom.SuspendLayout();
 this.SuspendLayout();
 // 
 // panlBottom
 // 
 this.panlBottom.Controls.Add(this.btnCancel);
 this.panlBottom.Controls.Add(this.btnSearch);
 this.panlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
 this.panlBottom.Location = new System.Drawing.Point(0, 204);
 this.panlBottom.Margin = new System.Windows.Forms.Padding(4);
 this.panlBottom.Name = "panlBottom";
 this.panlBottom.Size = new System.Drawing.Size(471, 68);
 this.panlBottom.TabIndex = 0;
 // 
 // btnCancel
 // 
 this.btnCancel.ImeMode = System.Windows.Forms.ImeMode.On;
 this.btnCancel.Location = new System.Drawing.Point(256, 10);
 this.btnCancel.Margin = new System.Windows.Forms.Padding(4);
 this.btnCancel.Name = "btnCancel";
 this.btnCancel.Size = new System.Drawing.Size(112, 39);
 this.btnCancel.TabIndex = 5;
 this.btnCancel.Text = "取 消";
 this.btnCancel.UseVisualStyleBackColor = true;
 this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
 // 
 // btnSearch
 // 
 this.btnSearch.ImeMode = System.Windows.Forms.ImeMode.On;
 this.btnSearch.Location = new System.Drawing.Point(98, 10);
 this.btnSearch.Margin = new System.Windows.Forms.Padding(4);
 this.btnSearch.Name = "btnSearch";
 this.btnSearch.Size = new System.Drawing.Size(112, 39);
 this.btnSearch.TabIndex = 4;
 this.btnSearch.Text = "查 询";
 this.btnSearch.UseVisualStyleBackColor = true;
 this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
 // 
 // label2
 // 
 this.label2.Location = new System.Drawing.Point(12, 36);
 this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
 this.label2.Name = "label2";
 this.label2.Size = new System.Drawing.Size(105, 22);
 this.label2.TabIndex = 1;
 this.label2.Text = "分部范围：";
 this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
 // 
 // label3
 // 
 this.label3.Location = new System.Drawing.Point(12, 86);
 this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
 this.label3.Name = "label3";
 this.label3.Size = new System.Drawing.Size(105, 22);
 this.label3.TabIndex = 2;
 this.label3.Text = "单元范围：";
 this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
 // 
 // label4
 // 
 this.label4.Location = new System.Drawing.Point(12, 134);
 this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
 this.label4.Name = "label4";
 this.label4.Size = new System.Drawing.Size(105, 22);
 this.label4.TabIndex = 3;
 this.label4.Text = "质检内容：";
 this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
 // 
 // cbxPipiName
 // 
 this.cbxPipiName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
 this.cbxPipiName.FormattingEnabled = true;
 this.cbxPipiName.Location = new System.Drawing.Point(128, 33);
 this.cbxPipiName.Margin = new System.Windows.Forms.Padding(4);
 this.cbxPipiName.Name = "cbxPipiName";
 this.cbxPipiName.Size = new System.Drawing.Size(266, 26);
 this.cbxPipiName.TabIndex = 0;
 // 
 // cbxDiDian
 // 
 this.cbxDiDian.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
 this.cbxDiDian.FormattingEnabled = true;
 this.cbxDiDian.Location = new System.Drawing.Point(128, 81);
 this.cbxDiDian.Margin = new System.Windows.Forms.Padding(4);
 this.cbxDiDian.Name = "cbxDiDian";
 this.cbxDiDian.Size = new System.Drawing.Size(266, 26);
 this.cbxDiDian.TabIndex = 1;
 // 
 // cbxQualityName
 // 
 this.cbxQualityPoint.FormattingEnabled = true;
 this.cbxQualityPoint.Location = new System.Drawing.Point(126, 129);
 this.cbxQualityPoint.Margin = new System.Windows.Forms.Padding(4);
 this.cbxQualityPoint.Name = "cbxQualityName";
 this.cbxQualityPoint.Size = new System.Drawing.Size(268, 26);
 this.cbxQualityPoint.TabIndex = 2;
 this.cbxQualityPoint.KeyDown += new System.Windows.Forms.KeyEventHandler(this.cbxQualityName_KeyDown);
 // 
 // SearchForm
 // 
 this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
 this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
 this.ClientSize = new System.Drawing.Size(471, 272);
 this.Controls.Add(this.cbxQualityPoint);
 this.Controls.Add(this.cbxDiDian);
 this.Controls.Add(this.cbxPipiName);
 this.Controls.Add(this.label4);
 this.Controls.Add(this.label3);
 this.Controls.Add(this.label2);
 this.Controls.Add(this.panlBottom);
 this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
 this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
 this.Margin = new System.Windows.Forms.Padding(6);
 this.MaximizeBox = false;
 this.MinimizeBox = false;
 this.Name = "SearchForm";
 this.Text = "质检点搜索";
 this.panlBottom.ResumeLayout(false);
 this.ResumeLayout(false);
 
 }
 
 #endregion
 
 }
}
