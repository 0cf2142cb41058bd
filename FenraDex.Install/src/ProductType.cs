namespace FenraDex.Install
{
    /// <summary>
    /// 产品类型（AutoCAD 为默认值：注册表路径不含任何标记时按 AutoCAD 处理）
    /// </summary>
    public enum ProductType
    {
        AutoCAD,
        ZWCAD,
        ZWCADM,
        AMEP,
        ZWCADA,
        GrxCAD
    }
}
