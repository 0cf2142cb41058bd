/*
 * Deletes each listed path, skipping null, empty and absent ones; an IOException is logged and the
 * loop goes on.
 */
using System.IO;

namespace SYNEVAN.FenraDex.Forms
{
    public static class FileUtility
    {
        /// <summary>
        /// 删除文件；不存在或删除失败的文件跳过
        /// </summary>
        public static void Remove(string[] files)
        {
            foreach (string file in files)
            {
                try
                {
                    // Only IOException is caught; any other exception from File.Delete ends the
                    // loop.
                    if (!string.IsNullOrEmpty(file) && File.Exists(file)) File.Delete(file);
                }
                catch (IOException ex)
                {
                    Log.Write(ex);
                }
            }
        }
    }
}
