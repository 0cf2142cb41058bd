/*
 * One configuration field key, the string SIGNBLOCK.
 */
namespace SYNEVAN.FenraDex.CADExt
{
    public static class BaseConfigFields
    {
        public const string SIGNBLOCK = "SIGNBLOCK";
    }
}
