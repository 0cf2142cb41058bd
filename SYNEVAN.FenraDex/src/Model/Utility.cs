/*
 * Holds shared keys: a dictionary-column suffix taken from DataService.DicSuffix, which must
 * itself be a constant for this to compile, and default-value keys whose values are their own
 * names.
 */
namespace SYNEVAN.FenraDex.Model
{
    public static class Utility
    {
        /// <summary>
        /// 字典列显示文字所在列的后缀，同 DataService.DicSuffix
        /// </summary>
        public const string Const_Dict_postfix = DataService.DicSuffix;
        /// <summary>
        /// 目录数据实体：项目分段
        /// </summary>
        public const string CatTypeCode_ProjSection = "CatTypeCode_ProjSection";
        /// <summary>
        /// 默认值：编辑人、编辑日期
        /// </summary>
        public const string Const_Default_Value_Editor = "Const_Default_Value_Editor";
        public const string Const_Default_Value_Edit_Date = "Const_Default_Value_Edit_Date";
    }
}
