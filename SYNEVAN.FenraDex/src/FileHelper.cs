/*
 * Reports a file as locked when an exclusive open of it fails with an IOException.
 */
using System.IO;

namespace SYNEVAN.FenraDex
{
    public static class FileHelper
    {
        /// <summary>
        /// 文件正被其他程序占用（无法独占打开）时为真；文件不存在时为假
        /// </summary>
        public static bool IsFileLocked(string filePath)
        {
            if (!File.Exists(filePath)) return false;
            try
            {
                // FileShare.None fails while any other handle is open, and the empty using block
                // releases this handle at once.
                using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }
                return false;
            }
            catch (IOException)
            {
                // Only IOException maps to true; an UnauthorizedAccessException, such as one for a
                // read-only file, reaches the caller.
                return true;
            }
        }
    }
}
