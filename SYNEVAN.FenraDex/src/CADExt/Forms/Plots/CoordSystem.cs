namespace SYNEVAN.FenraDex.CADExt.Forms.Plots
{
    /// <summary>
    /// 坐标系，值为 acedTrans 的坐标系代码
    /// </summary>
    public enum CoordSystem
    {
        WCS = 0,
        UCS = 1,
        DCS = 2,
        PSDCS = 3
    }
}
