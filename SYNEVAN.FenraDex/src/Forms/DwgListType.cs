namespace SYNEVAN.FenraDex.Forms
{
    public static class DwgListType
    {
        /// <summary>
        /// 外部参照列表，以模态窗口显示（BIMHelper.CheckExtRefFiles 的 showFormFlag 2）
        /// </summary>
        public const int XRef = 2;
    }
}
