/*
 * Gathers shared constants: string keys valued as their names, two opinion captions, a delete
 * change-type code, and nested groups for config keys, fields, property-table columns, task status
 * and work phases. The property-table columns are instance fields, read through the single static
 * PropertyName object.
 */
namespace SYNEVAN.FenraDex
{
    public static class Consts
    {
        public const string AUDIT_DESCRIPTION = "AUDIT_DESCRIPTION";
        public const string AUDIT_RESULT = "AUDIT_RESULT";
        public const string AUTHORIZE_USER_ID = "AUTHORIZE_USER_ID";
        /// <summary>
        /// 构件变更类型：删除
        /// </summary>
        public const int COMP_TYPE_DELETE = 2;
        public const string CURRENT_USER_ID = "CURRENT_USER_ID";
        public const string ELEMENT_ID = "ELEMENT_ID";
        public const string HANDLE = "HANDLE";
        public const string ID_OPINION = "ID_OPINION";
        public const string OPINION_GROUP = "OPINION_GROUP";
        public const string STEP_ID = "STEP_ID";
        /// <summary>
        /// This merged-opinion caption differs from the next constant only by its full-width
        /// parenthesised suffix.
        /// </summary>
        public const string TEXT_OPINION_COMBINATION = "意见（合并）";
        public const string TEXT_OPINION_NO_COMBINATION = "意见";
        public const string USER_ID = "USER_ID";
        public const string USER_NAME = "USER_NAME";
        public const string WORKFLOW_ID = "WORKFLOW_ID";
        /// <summary>
        /// Holds configuration keys, each equal to its constant's name, including the lower-case s_
        /// prefix on two of them.
        /// </summary>
        public static class ConfigKey
        {
            public const string InsertBlockKeepPropertyNames = "InsertBlockKeepPropertyNames";
            public const string IsShowInsertBlockHistorys = "IsShowInsertBlockHistorys";
            public const string Latest_Insert_ProjOrSub = "Latest_Insert_ProjOrSub";
            public const string RealTimeOutput = "RealTimeOutput";
            public const string SignPicturePath = "SignPicturePath";
            public const string s_Autocad_BlockFormat = "s_Autocad_BlockFormat";
            public const string s_Latest_TemplateID = "s_Latest_TemplateID";
        }
        public static class Field
        {
            public const string GUID = "GUID";
        }
        /// <summary>
        /// 属性表的列名。成员 PropertyName 与类同名，C# 不允许嵌套类里这样写，故以只读实例给出。
        /// </summary>
        public static readonly PropertyNames PropertyName = new PropertyNames();
        /// <summary>
        /// A sealed class of readonly instance strings, each equal to its name; for example,
        /// Consts.PropertyName.Sort gives "Sort".
        /// </summary>
        public sealed class PropertyNames
        {
            public readonly string Filename = "Filename";
            public readonly string Filename2 = "Filename2";
            public readonly string MapType = "MapType";
            public readonly string Prj_Name = "Prj_Name";
            public readonly string PropertyEN = "PropertyEN";
            public readonly string PropertyName = "PropertyName";
            public readonly string PropertyValue = "PropertyValue";
            public readonly string ScaleDenominator = "ScaleDenominator";
            public readonly string Sort = "Sort";
        }
        public static class TaskStatus
        {
            public const string Committed = "Committed";
        }
        /// <summary>
        /// Phases start at 1, so default(WorkPhaseType) is 0 and matches no named member, while
        /// casting 2 gives WorkPhase_2.
        /// </summary>
        public enum WorkPhaseType
        {
            WorkPhase_1 = 1,
            WorkPhase_2 = 2,
            WorkPhase_3 = 3
        }
    }
}
