namespace SYNEVAN.FenraDex.Commands
{
    /// <summary>
    /// 插入外部参照（AutoCAD）：同 InsertExternalRef，按 AutoCAD 的方式插入
    /// </summary>
    public class InsertXRef : InsertExternalRef
    {
    }
}
