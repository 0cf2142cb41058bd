/*
 * Appends text lines to a log file, one file per day, in a Logs folder beside the running
 * assembly. DebugInfo adds a local timestamp and hands the text to Write, which does all file work
 * under one process-wide lock.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace Diagnostics
{
    /// <summary>
    /// 日志：每天一个文件，写在程序目录的 Logs 文件夹下
    /// </summary>
    internal static class Logger
    {
        /// <summary>
        /// Guards the whole create-folder, open and append sequence, so two threads in this process
        /// never interleave writes to the same file.
        /// </summary>
        private static readonly object s_LockFile = new object();

        /// <summary>
        /// Appends the message as one line. Any failure is swallowed, so logging never throws.
        /// </summary>
        public static void Write(string message)
        {
            lock (s_LockFile)
            {
                try
                {
                    string path = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Logs");
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    // The d4 and d2 formats pad with zeros, so month 3 and day 7 become 03 and 07,
                    // and the names sort in date order.
                    string fileName = string.Format("{0:d4}{1:d2}{2:d2}.Log", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                    // FileMode.Append creates a missing file. FileShare.ReadWrite lets another
                    // handle stay open on the file while this append runs.
                    using (FileStream fileStream = new FileInfo(Path.Combine(path, fileName)).Open(FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                    {
                        using (StreamWriter writer = new StreamWriter(fileStream, Encoding.UTF8))
                        {
                            writer.WriteLine(message);
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 调试信息：加上时间写入日志
        /// </summary>
        public static void DebugInfo(string message)
        {
            // HH is 24-hour and fff adds milliseconds, so close entries stay distinct and ordered.
            Write(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " >>>>> " + message);
        }
    }
}
