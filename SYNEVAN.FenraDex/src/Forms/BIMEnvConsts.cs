/*
 * Holds one environment key constant whose value is the same as its name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class BIMEnvConsts
    {
        public const string ENVIRONMENT_BIM_PROJ_SPEC = "ENVIRONMENT_BIM_PROJ_SPEC";
    }
}
