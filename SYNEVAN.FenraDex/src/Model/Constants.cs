/*
 * Holds key names grouped in a nested class.
 */
namespace SYNEVAN.FenraDex.Model
{
    public static class Constants
    {
        public static class Keys
        {
            public const string PrintFileName = "PrintFileName";
        }
    }
}
