/*
 * Holds one attribute key; ATTR_ID has the value "ID", not its own name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class BaseResult
    {
        public const string ATTR_ID = "ID";
    }
}
