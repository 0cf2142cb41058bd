/*
 * Holds one string constant whose value is its own name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class ProjectBIMWorkFlowOnlineReadSetOrgName
    {
        public const string YASTX202201 = "YASTX202201";
    }
}
