/*
 * Holds control-name constants, each valued the same as its name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class BIMConfigConst
    {
        public const string NameDwgDirTextBox = "NameDwgDirTextBox";
        public const string ReviseCatalogTextBox = "ReviseCatalogTextBox";
    }
}
