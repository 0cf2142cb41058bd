namespace SYNEVAN.FenraDex.Model
{
    public static class CatalogTypeEnum
    {
        /// <summary>
        /// 图面校审区的根（目录行的 NodeType 3）
        /// </summary>
        public const int IMGROOT = 3;
    }
}
