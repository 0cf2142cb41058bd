namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 图纸的图类型（文件行的 DrawType）
    /// </summary>
    public enum DrawType
    {
        ModifiedFile = 1,
        DeletedFile = 2
    }
}
