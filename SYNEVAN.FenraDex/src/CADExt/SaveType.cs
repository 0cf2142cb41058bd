/*
 * Two-value enum; ModelOnly is zero, so it is the default.
 */
namespace SYNEVAN.FenraDex.CADExt
{
    /// <summary>
    /// 图纸保存的内容：只有模型空间，或模型空间与布局
    /// </summary>
    public enum SaveType
    {
        ModelOnly,
        ModelSpaceAndLayouts
    }
}
