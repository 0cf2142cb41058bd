namespace SYNEVAN.FenraDex.Helper
{
    /// <summary>
    /// 建筑图纸打印命令的类型标识：BIMHelper.SetPrintOptionsFromServer 遇到此命令时按当前导航取打印设置
    /// </summary>
    public class JianZhuTuZhi
    {
    }
}
