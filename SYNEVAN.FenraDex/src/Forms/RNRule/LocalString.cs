/*
 * Holds message text fragments; the first two go on either side of a file name in a warning that
 * another user has the file open.
 */
namespace SYNEVAN.FenraDex.Forms.RNRule
{
    public static class LocalString
    {
        public const string CreateUserOpenFile1 = "文件“";
        public const string CreateUserOpenFile2 = "”正被其他用户打开：";
        public const string ImportFileFailBecauseUnknownCADVersion = "无法识别图纸的CAD版本，导入失败：";
    }
}
