/*
 * Names the rename operation with a string equal to its name.
 */
namespace SYNEVAN.FenraDex.CAD
{
    public static class CADOperationType
    {
        public const string Rename = "Rename";
    }
}
