/*
 * Other comes first, so default(ObjectType) and any field left unset are Other.
 */
namespace SYNEVAN.FenraDex.UI
{
    /// <summary>
    /// 图元的种类
    /// </summary>
    public enum ObjectType
    {
        Other,
        Text,
        MText,
        Circle,
        DbPoint,
        Line,
        Arc
    }
}
