/*
 * One layer field key, the string FieldKey_Layer.
 */
namespace SYNEVAN.FenraDex.CADExt
{
    public static class DwgDataType
    {
        public const string FieldKey_Layer = "FieldKey_Layer";
    }
}
