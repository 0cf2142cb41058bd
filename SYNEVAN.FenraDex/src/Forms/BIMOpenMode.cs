namespace SYNEVAN.FenraDex.Forms
{
    /// <summary>
    /// 打开图纸的任务类型（BIMOperator 的 workTaskType）
    /// </summary>
    public static class BIMOpenMode
    {
        /// <summary>
        /// 校审时以静态方式打开（不同于一般打开的 0）
        /// </summary>
        public const int Static = 1;
    }
}
