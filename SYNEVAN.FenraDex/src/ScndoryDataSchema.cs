/*
 * Holds one field name, compType, whose value is its own name.
 */
namespace SYNEVAN.FenraDex
{
    public static class ScndoryDataSchema
    {
        public const string compType = "compType";
    }
}
