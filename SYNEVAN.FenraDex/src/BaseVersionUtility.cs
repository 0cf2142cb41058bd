/*
 * Static helpers for a base-version mode of the client. Most methods put their arguments into a
 * dictionary, call one named operation on the dedicated service address through WebService, and
 * turn the reply into a dictionary, list, bool, int or DataTable. The rest set up DevExpress tree
 * list columns, show a dictionary pick dialog, and trim a catalog's menu table. The only shared
 * state is the cached menu table: GetBaseVersionMenus fills it on first use, CheckAndHideMenus
 * reads it, and ClearCache drops it. The lists that GetIgnoredPhases and GetIgnoredSpecs fill have
 * the same shape as the checked, ignored and top-up parameters of ShowSelectPhases and
 * ShowSelectSpecs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraEditors.Controls;

using SYNEVAN.FenraDex.Forms;

namespace SYNEVAN.FenraDex
{
    /// <summary>
    /// 基准版本独有曾拥有专用工具类
    /// </summary>
    class BaseVersionUtility
    {
        /// <summary>
        /// 基准版本专用WEB服务地址
        /// </summary>
        internal static string BaseVersionServiceUrl { get { return WebService.Url + BIMService.url_colbase; } }

        /// <summary>
        /// 载入创建项目信息
        /// </summary>
        public static Dictionary<string, object> LoadCreateProject()
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            // The service replies with JSON text; a null reply is passed on to the caller as null
            // instead of being parsed.
            object rstObj = WebService.CallObject(BaseVersionServiceUrl, "loadCreateProject", args);
            if (rstObj == null) return null;
            return JsonUtil.DeserializeObject<Dictionary<string, object>>(rstObj.ToString());
        }

        /// <summary>
        /// 显示指定项目的信息
        /// </summary>
        public static Dictionary<string, object> LoadShowProject(string proj_id)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args["proj_id"] = proj_id;

            // The reply handling matches LoadCreateProject: null stays null, and any other reply
            // is parsed from its string form into a dictionary.
            object rstObj = WebService.CallObject(BaseVersionServiceUrl, "loadShowProject", args);
            if (rstObj == null) return null;
            return JsonUtil.DeserializeObject<Dictionary<string, object>>(rstObj.ToString());
        }

        /// <summary>
        /// 保存项目信息
        /// </summary>
        public static Dictionary<string, object> SaveProjectData(Dictionary<string, object> saveProjRow, DataTable defaultUsers)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            // The dictionary indexer throws KeyNotFoundException if saveProjRow has no "proj_id"
            // entry, so callers must always set it. The id is also sent on its own, besides being
            // inside the serialized row.
            args["proj_id"] = saveProjRow["proj_id"];
            args["saveProjRow"] = JsonUtil.SerializeObject(saveProjRow);
            // The whole DataTable goes out as one JSON string parameter, like the row.
            args["defaultUsers"] = JsonUtil.SerializeObject(defaultUsers);

            object rstObj = WebService.CallObject(BaseVersionServiceUrl, "saveProjectData", args);
            if (rstObj == null) return null;
            return JsonUtil.DeserializeObject<Dictionary<string, object>>(rstObj.ToString());
        }


        /// <summary>
        /// 创建树列表对象的字段列
        /// </summary>
        public static void CreateTreeListColumns(TreeList userTreeList, SYNEVAN.FenraDex.Model.DataModel dataModel)
        {
            //基准版本控制人员显示的列
            if (BIMConfig.IsFenraDexBaseVersion && DataService.IsUserDataID(dataModel.DataID))
            {
                // In base-version mode, user data shows only UserCode and UserName. This changes
                // Visible on the model's own column objects, so the change stays on dataModel
                // after this call.
                List<string> colName = DataUtility.Split("UserCode,UserName");
                foreach (SYNEVAN.FenraDex.Model.DataColumnModel col in dataModel.Columns)
                {
                    col.Visible = colName.Contains(col.ColumnName) ? "1" : "0";
                }
            }

            // Only columns whose Visible flag is exactly the string "1" get a tree list column.
            // Any other value, including null, skips the column.
            foreach (SYNEVAN.FenraDex.Model.DataColumnModel col in dataModel.Columns)
            {
                if (string.Equals(col.Visible, "1"))
                {
                    // Dictionary columns bind to their field name plus DicSuffix rather than the
                    // plain name, so the tree shows the companion field.
                    string NAME = col.IsDicColumn() ? col.ColumnName + DataService.DicSuffix : col.ColumnName;
                    TreeListColumn column = userTreeList.Columns.AddField(NAME);
                    // AddField can return null, so the caption is set only when a column was
                    // created.
                    if (column != null) { column.Caption = col.DisplayName; }
                }
            }
        }

        /// <summary>
        /// 初始化树列表对象的字段列，依赖具体项目
        /// </summary>
        public static void InitTreeListColumns(TreeList userTreeList, SYNEVAN.FenraDex.Model.DataModel dataModel)
        {
            // The loop totals the widths assigned below, which decides whether the columns are
            // stretched.
            int ALLWIDTH = 0;
            foreach (TreeListColumn col in userTreeList.Columns)
            {
                // Only the IsChecked column can be edited or focused, is narrower, and cannot be
                // resized. Every other column is read-only.
                bool isCheck = string.Equals(col.FieldName, DataService.IsCheckedFiled);
                col.Visible = true;
                col.Width = isCheck ? 50 : 150;
                col.OptionsColumn.AllowEdit = isCheck;
                col.OptionsColumn.AllowFocus = isCheck;
                col.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
                // Cells in the preview field keep their current alignment. Every other column's
                // cells are centered.
                if (!string.Equals(col.FieldName, userTreeList.PreviewFieldName))
                {
                    col.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
                }
                col.OptionsColumn.AllowSize = !isCheck; //不允许修改选中列的大小
                ALLWIDTH += col.Width;
            }
            // Example: a check column (50) plus three data columns (3 × 150) is 500. A 600-wide
            // tree turns AutoWidth on and stretches them, while a 400-wide tree keeps the fixed
            // widths.
            userTreeList.OptionsView.AutoWidth = (ALLWIDTH < userTreeList.Width);
        }

        /// <summary>
        /// 将树节点对应的数据行设为选中
        /// </summary>
        public static void SetTreeListNodeChecked(TreeListNode treeListNode)
        {
            // Only nodes backed by a DataRowView are marked. Other record types are left
            // unchanged, because they have no IsChecked column to write to.
            if (treeListNode.TreeList.GetDataRecordByNode(treeListNode) is DataRowView)
            {
                DataRowView rowView = treeListNode.TreeList.GetDataRecordByNode(treeListNode) as DataRowView;
                // DataRowView.Row is the underlying DataRow, so the flag is written into the bound
                // table itself.
                rowView.Row[DataService.IsCheckedFiled] = true;
            }
        }

        /// <summary>
        /// 获取树节点显示前导
        /// </summary>
        public static string GetCellPaddingText(TreeListNode node)
        {
            List<string> cellPaddingList = new List<string>();
            // Root nodes (Level 0) get an empty string. Each deeper level adds one block of six
            // spaces, so a Level 2 node gets 12 spaces.
            for (int i = 0; i < node.Level; i++)
            {
                cellPaddingList.Add("      ");
            }
            return DataUtility.Join(cellPaddingList, "");
        }

        /// <summary>
        /// 显示可选择字典字段名称列表
        /// </summary>
        public static List<string> ShowSelectDicNames(string dic_dataid, string name_field, string name_caption, string sort_field, string text, Size size, bool showClear, bool multiSelect, List<string> checkedNames, List<string> ignoredNames, List<string> topUpNames)
        {
            // The result is never null: on cancel, or when no rows are checked, the empty list is
            // returned.
            List<string> dicNames = new List<string>();
            using (FrmDicGridView frmdic = new FrmDicGridView())
            {
                frmdic.Text = text;
                frmdic.DataID = dic_dataid;
                // A size with zero or negative width keeps the form's own default size.
                if (size.Width > 0) { frmdic.Size = size; }
                frmdic.ShowClear = showClear;
                frmdic.MultiSelect = multiSelect;
                // Previously chosen names are passed in as one joined string so the dialog can
                // pre-check them.
                if (checkedNames != null && checkedNames.Count>0){frmdic.CheckValues = DataUtility.Join(checkedNames);}
                // Ignored names are removed by a row filter of the form name_field not
                // in('a','b'). Each name is placed between single quotes as it is.
                if (ignoredNames != null && ignoredNames.Count>0) { frmdic.DataFilter = name_field + " not in('" + DataUtility.Join(ignoredNames, "','") + "') "; }
                // Rows are keyed by the name field, so checked rows and CheckValues line up by
                // name.
                frmdic.EZGridView.SetKeyField(name_field);
                frmdic.EZGridView.DevGridView.OptionsView.ShowVertLines = false;
                frmdic.EZGridView.DevGridView.OptionsView.ShowVertLines = false;
                frmdic.EZGridView.DevGridView.OptionsView.ShowFooter = false;
                // Once columns exist, only the check column and the name column are shown. The
                // name column gets the given caption, and its header and cells are left-aligned.
                frmdic.EZGridView.AfterCreateColumns += (s, e) => 
                {
                    foreach (GridColumn col in frmdic.EZGridView.DevGridView.Columns)
                    {
                        if (string.Equals(col.FieldName, EZGridViewPanel.c_checkcolumnfield)){col.Visible = true;}
                        else if (string.Equals(col.FieldName, name_field)) 
                        { 
                            col.Visible = true;
                            col.Caption = name_caption;
                            col.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
                            col.AppearanceHeader.Options.UseTextOptions = true;
                            col.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
                            col.AppearanceCell.Options.UseTextOptions = true;
                        }
                        else{col.Visible = false;}
                    }
                };
                frmdic.EZGridView.AfterLoadData += (s, e) =>
                {
                    try
                    {
                        // Reordering runs only when there is a sort field, at least one top-up
                        // name and loaded data. Otherwise the grid keeps the order the data
                        // arrived in.
                        if (!string.IsNullOrEmpty(sort_field) && topUpNames != null && topUpNames.Count > 0 && frmdic.EZGridView.DataSource != null)
                        {
                            //topUpNames的每一项顺次排列到最上面
                            int i = -1000;
                            foreach (string topUpName in topUpNames)
                            {
                                // Only the first row that matches each name is moved up. A name
                                // with no row does not use up a number.
                                DataRow[] rows = frmdic.EZGridView.DataSource.Tables[0].Select(name_field + "='"+ topUpName + "'");
                                if (rows != null && rows.Length > 0)
                                {
                                    // Example: topUpNames ["A","B"] gives A the sort value -1000
                                    // and B -999. After an ascending sort they come first, ahead
                                    // of normal sort values, in the order given.
                                    rows[0][sort_field] = i++;
                                }
                            }
                            //处理为空的排序字段
                            int n = 1;
                            foreach (DataRow r in frmdic.EZGridView.DataSource.Tables[0].Rows)
                            {
                                // DBNull converts to an empty string, so null and blank sort
                                // values both count as missing here.
                                if (r[sort_field].ToString().Length == 0)
                                {
                                    // Missing sort values are numbered 1, 2, 3, ... in table
                                    // order, so every row has a value the sort can use.
                                    r[sort_field] = n++;
                                }
                            }

                            // The sort is set on DefaultView only. Row order in the table itself
                            // is unchanged.
                            frmdic.EZGridView.DataSource.Tables[0].DefaultView.Sort = sort_field;
                        }
                    }
                    catch (Exception ex) { Log.Write(ex); }
                };
                if (frmdic.ShowDialog() == DialogResult.OK)
                {
                    // Only rows checked when the dialog closes with OK are read. Empty names are
                    // dropped, and the names keep the order of the rows returned.
                    DataRow[] rows = frmdic.GetCheckedRows();
                    if (rows != null && rows.Length > 0)
                    {
                        foreach (DataRow r in rows)
                        {
                            string dicName = r[name_field].ToString();
                            if (!string.IsNullOrEmpty(dicName))
                            {
                                dicNames.Add(dicName);
                            }
                        }
                    }
                }
            }
            return dicNames;
        }


        /// <summary>
        /// 显示可供选择的专业集
        /// </summary>
        public static List<string> ShowSelectSpecs(string text, Size size, bool showClear, bool multiSelect, List<string> checkedSpecs, List<string> ignoredSpecs, List<string> topUpSpecs)
        {
            // Specs use the spec dictionary data, with cfg_spec as the name and cfg_specorderid
            // for ordering.
            return ShowSelectDicNames(DataService.s_spec_dataid, "cfg_spec", "专业", "cfg_specorderid", text, size, showClear, multiSelect, checkedSpecs, ignoredSpecs, topUpSpecs);
        }

        /// <summary>
        /// 显示可供选择的阶段集
        /// </summary>
        public static List<string> ShowSelectPhases(string text, Size size, bool showClear, bool multiSelect, List<string> checkedPhases, List<string> ignoredPhases, List<string> topUpPhases)
        {
            // Phases use the same dialog with the phase dictionary, cfg_phase and
            // cfg_phaseorderid.
            return ShowSelectDicNames(DataService.s_phase_dataid, "cfg_phase", "阶段", "cfg_phaseorderid", text, size, showClear, multiSelect, checkedPhases, ignoredPhases, topUpPhases);
        }

        /// <summary>
        /// 获取指定项目的所有不显示在外面的阶段类型
        /// </summary>
        public static void GetIgnoredPhases(int pcatalogid, ref List<string> checkedPhases, ref List<string> ignoredPhases, ref List<string> topUpPhases)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args["pcatalogid"] = pcatalogid;
            object rstObj = WebService.CallObject(BaseVersionServiceUrl, "GetIgnoredPhases", args);
            // When the service returns nothing, all three lists become empty lists rather than
            // null.
            if (rstObj == null) { checkedPhases = new List<string>(); ignoredPhases = new List<string>(); topUpPhases = new List<string>(); return; }
            Dictionary<string, string> rstDic = JsonUtil.DeserializeObject<Dictionary<string, string>>(rstObj.ToString());
            // When the reply has content, a key missing from it leaves that list null. Callers
            // must handle both empty and null lists.
            checkedPhases = rstDic.ContainsKey("checkedPhases") ? DataUtility.Split(rstDic["checkedPhases"]) : null;
            ignoredPhases = rstDic.ContainsKey("ignoredPhases") ? DataUtility.Split(rstDic["ignoredPhases"]) : null;
            topUpPhases = rstDic.ContainsKey("topUpPhases") ? DataUtility.Split(rstDic["topUpPhases"]) : null;
        }

        /// <summary>
        /// 获取指定项目的所有不显示在外面的专业类型
        /// </summary>
        public static void GetIgnoredSpecs(int pcatalogid, ref List<string> checkedSpecs, ref List<string> ignoredSpecs, ref List<string> topUpSpecs)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args["pcatalogid"] = pcatalogid;
            object rstObj = WebService.CallObject(BaseVersionServiceUrl, "GetIgnoredSpecs", args);
            // Same contract as GetIgnoredPhases: a null reply gives three empty lists, and a
            // missing key gives a null list.
            if (rstObj == null) { checkedSpecs = new List<string>(); ignoredSpecs = new List<string>(); topUpSpecs = new List<string>(); return; }
            Dictionary<string, string> rstDic = JsonUtil.DeserializeObject<Dictionary<string, string>>(rstObj.ToString());
            checkedSpecs = rstDic.ContainsKey("checkedSpecs") ? DataUtility.Split(rstDic["checkedSpecs"]) : null;
            ignoredSpecs = rstDic.ContainsKey("ignoredSpecs") ? DataUtility.Split(rstDic["ignoredSpecs"]) : null;
            topUpSpecs = rstDic.ContainsKey("topUpSpecs") ? DataUtility.Split(rstDic["topUpSpecs"]) : null;
        }

        /// <summary>
        /// 创建所有限制内目录
        /// </summary>
        public static List<string> CreateBIMCatalogs(int pcatalogid, int ptaskid, string nodetype, List<string> catalognames)
        {
            
            Dictionary<string, object> args = new Dictionary<string, object>();
            args["ptaskid"] = ptaskid;
            args["nodetype"] = nodetype;
            args["pcatalogid"] = pcatalogid;
            // The names travel as one joined string, and the reply string is split back into a
            // list by the matching DataUtility.Split.
            args["catalognames"] = DataUtility.Join(catalognames);
            string rstStr = WebService.CallString(BaseVersionServiceUrl, "CreateBIMCatalogs", args);
            return DataUtility.Split(rstStr);
        }

        /// <summary>
        /// Menu table cached per process. GetBaseVersionMenus fills it and ClearCache resets it, so
        /// the next read asks the service again.
        /// </summary>
        private static DataTable baseVersionMenus;
        /// <summary>
        /// 清空数据缓存表
        /// </summary>
        public static void ClearCache()
        {
            baseVersionMenus = null;
        }

        /// <summary>
        /// 获取基准版本的菜单菜单配置信息
        /// </summary>
        public static DataTable GetBaseVersionMenus()
        {
            if (baseVersionMenus == null)
            {
                Dictionary<string, object> args = new Dictionary<string, object>();
                // If the service returns null, the cache stays null and the next call asks the
                // service again.
                baseVersionMenus = WebService.CallDataTable(BaseVersionServiceUrl, "GetBaseVersionMenus", args);
            }
            return baseVersionMenus;
        }

        /// <summary>
        /// 根据目录类型隐藏菜单项
        /// </summary>
        public static void CheckAndHideMenus(TreeNode catalogNode, DataSet dsCatalogMenus)
        {
            if (BIMConfig.IsFenraDexBaseVersion)
            {
                DataTable exists_menus = GetBaseVersionMenus();
                // With no menu configuration, or an empty catalog menu table, the catalog's menus
                // are left as they are.
                if (exists_menus != null && dsCatalogMenus != null && dsCatalogMenus.Tables != null && dsCatalogMenus.Tables.Count > 0 && dsCatalogMenus.Tables[0].Rows.Count > 0)
                {
                    // The node's Tag is expected to be a DesignNodeTag. It supplies the catalog
                    // type and the parent node type that select the matching rules.
                    BIMDesignPanel.DesignNodeTag catalogTag = catalogNode.Tag as BIMDesignPanel.DesignNodeTag;
                    string parentNodeType = catalogTag.GetParentNodeType();
                    int catalogType = catalogTag.GetCatalogType();

                    // The rules are picked by target catalog type and parent node type. With no
                    // rule for this pair, nothing is hidden and every menu stays.
                    DataRow[] adaptMenus = exists_menus.Select("P_BZ_TARGET=" + catalogType.ToString() + " And P_BZ_NODETYPE='" + parentNodeType + "'");
                    if (adaptMenus.Length == 0)
                    {
                        return;
                    }

                    // Clone copies only the schema. The matching rules are imported into it so
                    // that each later Select searches only those rows.
                    DataTable dtadaptMenus = exists_menus.Clone();
                    foreach (DataRow r in adaptMenus) { dtadaptMenus.ImportRow(r); }

                    // Rows are gathered first and deleted after the loop, because deleting inside
                    // a foreach over Rows would change the collection being enumerated.
                    List<DataRow> removeMenus = new List<DataRow>();
                    foreach (DataRow catalogMenu in dsCatalogMenus.Tables[0].Rows)
                    {
                        string Fun_ID = catalogMenu["Fun_ID"].ToString();
                        // The spec activation menu is always kept, whatever the rules say.
                        if (string.Equals(Fun_ID, BIMDesignPanel.SPEC_ACTIVE_MENU_ID)) { continue; /*设置专业激活（项目底层）*/}

                        // A menu survives only if some matching rule has the same function id in
                        // BZ_FUNID.
                        DataRow[] rows = dtadaptMenus.Select("BZ_FUNID='" + Fun_ID + "'");
                        if (rows.Length == 0) { removeMenus.Add(catalogMenu);}
                    }
                    foreach (DataRow r in removeMenus)
                    {
                        r.Delete();
                    }
                    // AcceptChanges commits the deletions, so the removed rows leave the table
                    // instead of staying in a Deleted state.
                    dsCatalogMenus.AcceptChanges();
                    dtadaptMenus = null;
                }
            }
        }

        /// <summary>
        /// 检测专业是否维护了默认校审人员
        /// </summary>
        public static bool CheckSpecDefaultUsers(string proj_id, int taskid)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args["proj_id"] = proj_id;
            args["taskid"] = taskid;
            // The service's bool answer is returned directly.
            return WebService.CallBool(BaseVersionServiceUrl, "CheckSpecDefaultUsers", args);
        }

        /// <summary>
        /// 检测是否存在校审角色人员
        /// </summary>
        public static bool ExistsCheckRoleUsers(string proj_id, int taskid)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args["proj_id"] = proj_id;
            args["taskid"] = taskid;
            // Any count above zero means at least one user holds a check role; zero or a negative
            // count gives false.
            int checkUsersCount = WebService.CallInt(BaseVersionServiceUrl, "ExistsCheckRoleUsers", args);
            return checkUsersCount > 0;
        }


        /// <summary>
        /// 清除专业维护的默认校审人员
        /// </summary>
        public static bool DeleteDefaultUsers(string proj_id, string specName)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args["proj_id"] = proj_id;
            args["specName"] = specName;
            // The spec is named by its text, not by an id, and the service's bool answer is
            // returned as is.
            return WebService.CallBool(BaseVersionServiceUrl, "DeleteDefaultUsers", args);
        }
    }
}
