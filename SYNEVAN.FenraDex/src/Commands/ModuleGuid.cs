/*
 * Holds module identifier constants, each valued the same as its name.
 */
namespace SYNEVAN.FenraDex.Commands
{
    public static class ModuleGuid
    {
        public const string CadStandardBrowse = "CadStandardBrowse";
        public const string ProjectInitializeDesign = "ProjectInitializeDesign";
    }
}
