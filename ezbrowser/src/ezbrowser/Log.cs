/*
 * Appends plain messages and formatted exception reports to a per-day UTF-8 text file in a Logs
 * folder next to the executing assembly. Each overload ends in Write(string), which takes a static
 * lock so entries from concurrent threads are written one whole entry at a time. That method
 * creates the folder when it is missing, opens the file in append mode and swallows any I/O error.
 * The exception overloads skip ThreadAbortException and record the message, the stack trace and
 * only the first level of inner exception. Write2 adds a timestamp with milliseconds.
 */
using System.IO;
using System.Reflection;
using System;
using System.Text;

namespace ezbrowser
{
    public class Log
    {


        private const string ApplicationName = "Exception";
        private static readonly Object lockFile;
        static Log()
        {
            // The lock object is created once in the static constructor, before any Write call can
            // run.
            lockFile = new Object();
        }
        private static string GetExecutablePathAboveIt()
        {
            // This is the directory of the assembly that contains Log, not the current working
            // directory.
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }
        public static void Write(string strLogMessage)
        {
            // The lock serialises writers in this process only. Other processes are kept from
            // clashing only by the share mode used below.
            lock (lockFile)
            {

                try
                {
                    string path;
                    path = Path.Combine(GetExecutablePathAboveIt(), "Logs");
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }

                    // Month and day are not zero-padded, so month 3 and day 5 give a name ending
                    // in ".3.5.txt".
                    string fileName = string.Format("{0}.{1}.{2}.txt", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
                    String path1 = Path.Combine(path, fileName);
                    FileInfo fileInfo = new FileInfo(path1);
                    // Append mode creates the file if it is missing and places writes at its end.
                    // FileShare.ReadWrite lets other handles read or write the file while it is
                    // open here.
                    using (FileStream fileStream = fileInfo.Open(FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                    {
                        // StreamWriter writes the UTF-8 byte-order mark only when the stream is at
                        // position 0, so the mark appears once, at the start of a new file.
                        using (StreamWriter streamWriter = new StreamWriter(fileStream, System.Text.Encoding.UTF8))
                        {
                            // Disposing the writer flushes the line and closes the file, so
                            // nothing stays buffered between calls.
                            streamWriter.WriteLine(strLogMessage);
                        }
                    }
                }
                catch
                {
                }
            }

        }

        public static void Write(string title, Exception objException)
        {
            // An aborting thread writes no entry.
            if (objException is System.Threading.ThreadAbortException) 
            {
                return;
            }

            StringBuilder logBuilder = new StringBuilder();
            logBuilder.AppendLine("------------------------------------------------------------------------------------------------------------------------");
            logBuilder.AppendLine(string.Format("{0}", title));
            logBuilder.AppendLine(string.Format("DateTime :{0} ", DateTime.Now));
            logBuilder.AppendLine(string.Format("Exception Message :{0}", objException.Message));
            logBuilder.AppendLine(string.Format("Exception StackTrace :{0}", objException.StackTrace));
            // Only the first inner exception is reported. Deeper inner exceptions are not
            // followed.
            logBuilder.AppendLine(string.Format("Is there an Inner Exception :{0}", (objException.InnerException == null) ? "NO" : "YES"));
            if ((objException.InnerException != null))
            {
                logBuilder.AppendLine(string.Format("DateTime :{0} ", DateTime.Now));
                logBuilder.AppendLine(string.Format("Inner Exception Message :{0}", objException.InnerException.Message));
                logBuilder.AppendLine(string.Format("Inner Exception StackTrace :{0}", objException.InnerException.StackTrace));
            }

            logBuilder.AppendLine("");
            logBuilder.AppendLine("");
            // The whole report goes through one locked Write call, so its lines cannot interleave
            // with another entry. The two empty lines separate it from the next entry.
            Write(logBuilder.ToString());
        }

        public static void Write2(string strLogMessage)
        {
            // hh is a 12-hour clock with no AM/PM marker, so 01:00 and 13:00 both print as 01.
            strLogMessage = DateTime.Now.ToString("MM/dd/yyyy hh:mm:ss:fff") + "    " + strLogMessage;
            Write(strLogMessage);
        }

        /// <summary>
        /// Builds the same report as Write(title, exception) but without the title line.
        /// </summary>
        public static void Write(Exception objException)
        {
            if (objException is System.Threading.ThreadAbortException)
            {
                return;
            }

            StringBuilder logBuilder = new StringBuilder();
            logBuilder.AppendLine("------------------------------------------------------------------------------------------------------------------------");
            logBuilder.AppendLine(string.Format("DateTime :{0} ", DateTime.Now));
            logBuilder.AppendLine(string.Format("Exception Message :{0}", objException.Message));
            logBuilder.AppendLine(string.Format("Exception StackTrace :{0}", objException.StackTrace));
            logBuilder.AppendLine(string.Format("Is there an Inner Exception :{0}", (objException.InnerException == null) ? "NO" : "YES"));
            if ((objException.InnerException != null))
            {
                logBuilder.AppendLine(string.Format("DateTime :{0} ", DateTime.Now));
                logBuilder.AppendLine(string.Format("Inner Exception Message :{0}", objException.InnerException.Message));
                logBuilder.AppendLine(string.Format("Inner Exception StackTrace :{0}", objException.InnerException.StackTrace));
            }

            logBuilder.AppendLine("");
            logBuilder.AppendLine("");
            Write(logBuilder.ToString());
        }




    }
}
