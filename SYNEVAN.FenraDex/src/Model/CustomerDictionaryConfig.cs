/*
 * Holds property-name constants, each equal to its own name.
 */
namespace SYNEVAN.FenraDex.Model
{
    public static class CustomerDictionaryConfig
    {
        public const string PositionClassProperty = "PositionClassProperty";
        public const string PositionCodeProperty = "PositionCodeProperty";
    }
}
