/*
 * Two string constants, each holding exactly the text of its name.
 */
namespace SYNEVAN.FenraDex.CADExt
{
    public static class SpaceType
    {
        public const string BlockSpace = "BlockSpace";
        public const string PaperSpace = "PaperSpace";
    }
}
