/*
 * Nests project field names under SYS.Project; for example, SYS.Project.Name_CODE yields
 * "PrjCode".
 */
namespace SYNEVAN.FenraDex.Commands
{
    public static class SYS
    {
        public static class Project
        {
            public const string Name_CODE = "PrjCode";
            public const string Name_GUID = "PrjGuid";
            public const string Name_PrjName = "PrjName";
        }
    }
}
