/*
 * Holds string constants for spec fields, row markers, and form and position values, each equal to
 * its own name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class SpecInfo
    {
        public const string RET_SPEC_COL_COUNT = "RET_SPEC_COL_COUNT";
        public const string RET_SPEC_FORM = "RET_SPEC_FORM";
        public const string RET_SPEC_INIT_COUNT = "RET_SPEC_INIT_COUNT";
        public const string RET_SPEC_NAME = "RET_SPEC_NAME";
        public const string RET_SPEC_POSITION = "RET_SPEC_POSITION";
        public const string RET_SPEC_ROW_COUNT = "RET_SPEC_ROW_COUNT";
        /// <summary>
        /// The ROW_ constants are plain names; nothing here ties them to row numbers.
        /// </summary>
        public const string ROW_1_FLAG = "ROW_1_FLAG";
        public const string ROW_2 = "ROW_2";
        public const string ROW_399 = "ROW_399";
        public const string ROW_400 = "ROW_400";
        public const string SPEC_FORM_NONE = "SPEC_FORM_NONE";
        public const string SPEC_POSITION_MULU = "SPEC_POSITION_MULU";
    }
}
