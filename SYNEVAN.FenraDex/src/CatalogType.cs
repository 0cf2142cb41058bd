namespace SYNEVAN.FenraDex
{
    /// <summary>
    /// 目录类型（目录行的 NodeType）；0-4、8、9、91 为其他分区
    /// </summary>
    public static class CatalogType
    {
        public const int 运维组 = 5;
        public const int 应用程序与服务器之间的传输服务端自动加载数据 = 6;
    }
}
