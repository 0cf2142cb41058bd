/*
 * Gives code inside this assembly numbered string keys; as constants, their texts are copied into
 * each use at compile time, and the numbers run in ascending order with gaps.
 */
namespace TECH.FenraDex.Tools
{
    /// <summary>
    /// The build's numbered string constants. Their texts are not part of this source: each
    /// constant holds its own name.
    /// </summary>
    internal static class SysConst
    {
        /// <summary>
        /// All the values differ from one another, so a value maps back to exactly one constant by
        /// its text.
        /// </summary>
        public const string STR_02131 = "STR_02131";
        public const string STR_02203 = "STR_02203";
        public const string STR_02223 = "STR_02223";
        public const string STR_02419 = "STR_02419";
        public const string STR_02469 = "STR_02469";
        public const string STR_02483 = "STR_02483";
        public const string STR_02495 = "STR_02495";
        public const string STR_02553 = "STR_02553";
        public const string STR_02557 = "STR_02557";
        public const string STR_02563 = "STR_02563";
        public const string STR_02584 = "STR_02584";
        public const string STR_02594 = "STR_02594";
        public const string STR_02598 = "STR_02598";
        public const string STR_02609 = "STR_02609";
        public const string STR_02641 = "STR_02641";
        public const string STR_02665 = "STR_02665";
        public const string STR_02697 = "STR_02697";
        public const string STR_02717 = "STR_02717";
        public const string STR_02729 = "STR_02729";
        public const string STR_02769 = "STR_02769";
        public const string STR_02791 = "STR_02791";
        public const string STR_02831 = "STR_02831";
        public const string STR_02875 = "STR_02875";
        public const string STR_02905 = "STR_02905";
        public const string STR_02937 = "STR_02937";
        public const string STR_02971 = "STR_02971";
        public const string STR_03033 = "STR_03033";
        public const string STR_03059 = "STR_03059";
        public const string STR_03073 = "STR_03073";
        public const string STR_03109 = "STR_03109";
        public const string STR_03141 = "STR_03141";
        public const string STR_03173 = "STR_03173";
        public const string STR_03185 = "STR_03185";
        public const string STR_03217 = "STR_03217";
        public const string STR_03237 = "STR_03237";
        public const string STR_03245 = "STR_03245";
    }
}
