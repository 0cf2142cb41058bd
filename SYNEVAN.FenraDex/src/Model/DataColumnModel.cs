/*
 * Describes one column of a data model, with every flag kept as text. The Is... methods turn that
 * text into decisions. Edit-mode checks go through IsEditMode and ignore case, while switches such
 * as DicEditable must equal "true" exactly. StyleConfig is parsed again on each call by
 * GetStyleConfigValue.
 */
using System;

namespace SYNEVAN.FenraDex.Model
{
    /// <summary>
    /// 列模型：数据模型 JSON 中 Columns 的一项。开关类的值为 "true"/"false" 字符串。
    /// </summary>
    public class DataColumnModel
    {
        public string ColumnName { get; set; }
        public string DisplayName { get; set; }
        /// <summary>
        /// DataModel treats a column as visible only when this is exactly "true"; "True" or empty
        /// counts as hidden.
        /// </summary>
        public string Visible { get; set; }
        /// <summary>
        /// Typed object rather than string, so callers must convert the value themselves.
        /// </summary>
        public object Width { get; set; }
        public string Required { get; set; }
        /// <summary>
        /// 可作为查询条件
        /// </summary>
        public string Search { get; set; }
        /// <summary>
        /// 编辑方式：CheckBox、Date、Time、Int、Float、Money、TextArea、File、DicPopup，空为文本
        /// </summary>
        public string EditMode { get; set; }
        /// <summary>
        /// 样式配置，形如 "key=value;key=value"，如 dateformat、foreignkey、newpage
        /// </summary>
        public string StyleConfig { get; set; }
        public string TitleAlign { get; set; }
        public string ContentAlign { get; set; }
        public string GroupIndex { get; set; }
        public string MergeGroupName { get; set; }
        public string MergeDetailGridCell { get; set; }
        public string SummaryMode { get; set; }
        public string SummaryMode2 { get; set; }
        public string DefaultValue { get; set; }
        public string DataFormula { get; set; }
        /// <summary>
        /// 链接列：取链接地址的列
        /// </summary>
        public string LinkUrlMember { get; set; }
        /// <summary>
        /// 字典列：字典数据集，或直接给出的字典行（DataTable 的 JSON）
        /// </summary>
        public string DicDataID { get; set; }
        public string DicDataName { get; set; }
        public string DicDataRows { get; set; }
        public string DicDataFilter { get; set; }
        public string DicValueMember { get; set; }
        public string DicDisplayMember { get; set; }
        public string DicEditable { get; set; }
        public string DicMultiSelect { get; set; }
        /// <summary>
        /// 选中字典项后带出的列，分号分隔
        /// </summary>
        public string DicReference { get; set; }

        public bool IsDicColumn()
        {
            // Either a named dictionary dataset or inline rows is enough to make this a dictionary
            // column.
            return !string.IsNullOrEmpty(DicDataID) || !string.IsNullOrEmpty(DicDataRows);
        }

        public bool IsDicEditable()
        {
            // Exact, case-sensitive match: "True" returns false, unlike the EditMode checks.
            return DicEditable == "true";
        }

        public bool IsDicPopup()
        {
            return IsEditMode("DicPopup");
        }

        public bool IsCheckColumn()
        {
            return IsEditMode("CheckBox");
        }

        public bool IsDateColumn()
        {
            return IsEditMode("Date");
        }

        public bool IsTimeColumn()
        {
            return IsEditMode("Time");
        }

        public bool IsIntColumn()
        {
            return IsEditMode("Int");
        }

        public bool IsMoneyColumn()
        {
            return IsEditMode("Money");
        }

        /// <summary>
        /// 金额也按小数处理
        /// </summary>
        public bool IsFloatColumn()
        {
            // Anything that branches on IsFloatColumn treats Money as Float too, so test
            // IsMoneyColumn first where the two must differ.
            return IsEditMode("Float") || IsMoneyColumn();
        }

        public bool IsTextAreaColumn()
        {
            return IsEditMode("TextArea");
        }

        public bool IsFileColumn()
        {
            return IsEditMode("File");
        }

        public bool IsLinkUrlColumn()
        {
            return !string.IsNullOrEmpty(LinkUrlMember);
        }

        public bool IsLinkUrlNewPage()
        {
            // The value must be exactly "true" after trimming, e.g. "newpage= true" qualifies.
            return GetStyleConfigValue("newpage") == "true";
        }

        public string GetDateFormatString()
        {
            string format = GetStyleConfigValue("dateformat");
            // Falls back to yyyy-MM-dd when dateformat is missing or empty.
            return string.IsNullOrEmpty(format) ? "yyyy-MM-dd" : format;
        }

        /// <summary>
        /// 取样式配置中 key 的值（不区分大小写），没有时返回 null
        /// </summary>
        public string GetStyleConfigValue(string key)
        {
            if (string.IsNullOrEmpty(StyleConfig)) return null;
            foreach (string item in StyleConfig.Split(';'))
            {
                // n > 0 skips items with no '=' or an empty key. The first matching item wins, and
                // everything after the first '=' is kept, e.g. "dateformat=yyyy/MM/dd; NewPage =
                // true" gives "true" for key newpage.
                int n = item.IndexOf('=');
                if (n > 0 && string.Equals(item.Substring(0, n).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return item.Substring(n + 1).Trim();
            }
            return null;
        }

        private bool IsEditMode(string mode)
        {
            // A null EditMode matches no mode, so every Is...Column check returns false and the
            // column is edited as plain text.
            return string.Equals(EditMode, mode, StringComparison.OrdinalIgnoreCase);
        }
    }
}
