/*
 * Holds tree node-type names for phase catalogs, projects and spec catalogs.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class BIMNodeType
    {
        public const string PhaseCatalog = "PhaseCatalog";
        public const string Project = "Project";
        public const string SpecCatalog = "SpecCatalog";
    }
}
