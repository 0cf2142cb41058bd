/*
 * Holds two string constants, each valued as its own name.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class NodeTags
    {
        public const string DirectoryNodeName = "DirectoryNodeName";
        public const string FileNodeName = "FileNodeName";
    }
}
