/*
 * Holds field-name keys for files, plot files and external references. Each value equals its
 * constant's name except PlotFileField_DWFormat, whose value is the shorter "DWFormat".
 */
namespace SYNEVAN.FenraDex.Commands
{
    public static class SharedString
    {
        public const string FileField_extName = "FileField_extName";
        public const string PlotFileField_DWFormat = "DWFormat";
        public const string PlotFileField_catalogID = "PlotFileField_catalogID";
        public const string PlotFileField_drawType = "PlotFileField_drawType";
        public const string PlotFileField_sourceFileId = "PlotFileField_sourceFileId";
        public const string PlotFileField_zipFileId = "PlotFileField_zipFileId";
        public const string XrefField_refPath = "XrefField_refPath";
    }
}
