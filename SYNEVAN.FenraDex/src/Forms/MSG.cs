/*
 * Holds one constant message text reporting that a file was created.
 */
namespace SYNEVAN.FenraDex.Forms
{
    public static class MSG
    {
        public const string FILE_CREATE_SUCCESS = "文件创建成功！";
    }
}
