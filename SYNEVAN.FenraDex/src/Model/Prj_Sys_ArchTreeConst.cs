/*
 * Holds one table key whose value is its own name.
 */
namespace SYNEVAN.FenraDex.Model
{
    public static class Prj_Sys_ArchTreeConst
    {
        public const string TBL_PRJ_SYS_ARCHTREE = "TBL_PRJ_SYS_ARCHTREE";
    }
}
