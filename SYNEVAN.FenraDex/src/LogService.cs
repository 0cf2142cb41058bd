/*
 * Appends text lines to per-user, per-day files under BIMHelper.DesignDirectory/trace/<user name>,
 * and defines ExceptionMsg templates whose {0} and {1} take a method name and an exception
 * message. File writes go through Write(string, string), which holds a static lock and discards
 * any error, so logging does not throw to its caller. Write2 prefixes a timestamp. WriteSubmitLog
 * builds a record of fields separated by >>>>>>>> and writes it to a separate daily file ending in
 * .LogSubmit.Log.
 */
using System;
using System.IO;
using System.Text;

namespace SYNEVAN.FenraDex
{
    /// <summary>
    /// 异常消息类
    /// </summary>
    public class ExceptionMsg
    {
        /// <summary>
        /// 网络故障！
        /// </summary>
        public const string NetworkError = "网络故障，请稍后再试！";

        #region Web方法错误
        /// <summary>
        /// Web方法出现异常，方法名，异常信息！
        /// </summary>
        public const string WebMethodError = "Web方法出现异常！方法名：{0}，异常信息： {1}";
        #endregion Web方法错误

        #region 应用程序错误
        /// <summary>
        /// 应用程序错误
        /// </summary>
        public const string ApplicationError = "系统出现异常！方法名：{0}，异常信息： {1}";
        #endregion
    }

    public class Log
    {
        /// <summary>
        /// Shared by every call to Write(string, string), so threads in this process never open the
        /// log file at the same time.
        /// </summary>
        private static object m_PadLockObject;
        private const string m_LogFileName = "Log";

        static Log()
        {
            m_PadLockObject = new object();
        }

        #region 方法
        public static void Write2(string strLogMessage)
        {
            strLogMessage = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " >>>>> " + strLogMessage;
            Write(strLogMessage);
        }
        public static void Write(string strLogMessage)
        {
            Write(strLogMessage, string.Empty);
        }

        /// <summary>
        /// 写日志
        /// </summary>
        /// <param name="strLogMessage">日志信息</param>
        /// <param name="fileSuffix">文件后缀（名字）</param>
        public static void Write(string strLogMessage, string fileSuffix)
        {
            if("1".Equals("0"))
                return;

            lock (m_PadLockObject)
            {
                // Any exception from the directory, path or file steps is discarded, and the call
                // returns normally with nothing logged.
                try
                {
                    string strUserName = WebService.s_UserName;
                    // When the user name is null, a fixed folder name is used instead, so logs
                    // written before WebService.s_UserName is set still get a directory.
                    strUserName = strUserName ?? "ICAutodeskPlugin";

                    // 把目录固定为 trace/user

                    string strbasicConfig = System.IO.Path.Combine(BIMHelper.DesignDirectory, "trace");
                    if (!System.IO.Directory.Exists(strbasicConfig))
                        System.IO.Directory.CreateDirectory(strbasicConfig);

                    strbasicConfig = System.IO.Path.Combine(strbasicConfig, strUserName);
                    if (!System.IO.Directory.Exists(strbasicConfig))
                        System.IO.Directory.CreateDirectory(strbasicConfig);

                    // d4 pads the year and d2 pads month and day, so month 3 and day 5 become 03
                    // and 05. The suffix follows directly, e.g. .LogSubmit gives
                    // yyyyMMdd.LogSubmit.Log.
                    string strFileName = string.Format("{0:d4}{1:d2}{2:d2}{3}.Log", DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, fileSuffix);

                    string strLogFilePath = System.IO.Path.Combine(strbasicConfig, strFileName);

                    FileInfo logFile = new FileInfo(strLogFilePath);
                    // Append creates a missing file and writes at its end; FileShare.ReadWrite
                    // lets other handles keep the file open meanwhile.
                    using (FileStream fileStream = logFile.Open(FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                    {
                        // StreamWriter emits the UTF-8 byte order mark only at stream position 0,
                        // so it appears once at the start of a new file.
                        using (StreamWriter writeLogFile = new StreamWriter(fileStream, Encoding.UTF8))
                        {
                            writeLogFile.WriteLine(strLogMessage);
                        }
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 记录进程中的错误信息
        /// </summary>
        /// <param name="objException"></param>
        public static void Write(Exception objException)
        {
            if("1".Equals("0"))
            {
                if (objException is System.Threading.ThreadAbortException)
                    return;

                StringBuilder objExceptionBuilder = new StringBuilder();

                objExceptionBuilder.AppendLine("-----------------------------------------------------------------");
                objExceptionBuilder.AppendLine(string.Format("Exception TIme：{0}", DateTime.Now));
                objExceptionBuilder.AppendLine(string.Format("Exception Message：{0}", objException.Message));
                objExceptionBuilder.AppendLine(string.Format("Exception Stack：{0}", objException.StackTrace));
                objExceptionBuilder.AppendLine(string.Format("Exception Inner Exception：{0}", objException.InnerException == null ? "NULL" : "INNER"));
                if (objException.InnerException != null)
                {
                    objExceptionBuilder.AppendLine(string.Format("Inner Exception Time：{0}", DateTime.Now));
                    objExceptionBuilder.AppendLine(string.Format("Inner Exception Message：{0}", objException.InnerException.Message));
                    objExceptionBuilder.AppendLine(string.Format("Inner Exception Stack：{0}", objException.InnerException.StackTrace));
                }
                objExceptionBuilder.AppendLine("");
                objExceptionBuilder.AppendLine("");

                Log.Write(objExceptionBuilder.ToString());
            }
        }

        public static void WriteSubmitLog(string logtext, int fileid, string exttext)
        {
            WriteSubmitLog(logtext, fileid, null, null, -1, null, exttext);
        }
        public static void WriteSubmitLog(string logtext, int fileid, string filepath, string exttext)
        {
            WriteSubmitLog(logtext, fileid, filepath, null, -1, null, exttext);
        }

        public static void WriteSubmitLog(string logtext, int fileid, string filepath, string affixid, int version, string md5, string exttext = null)
        {
            if("1".Equals("0"))
                return;

            StringBuilder builder = new StringBuilder();
            // fileid is always written; each later field is appended only when supplied.
            builder.Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + ">>>>>>>>" + logtext + ">>>>>>>>" + fileid.ToString());

            if (!string.IsNullOrEmpty(filepath))
            {
                FileInfo file = new FileInfo(filepath);
                // A missing file still adds a size field, written as 0.
                builder.Append(">>>>>>>>" + (file.Exists ? file.Length : 0).ToString());
            }

            if (!string.IsNullOrEmpty(affixid))
            {
                builder.Append(">>>>>>>>" + affixid);
            }

            // -1 means no version, and the short overloads pass it; 0 and up are written. Example:
            // WriteSubmitLog("upload", 12, "a.dwg", "ok") on a 2048-byte file gives
            // <timestamp>>>>>>>>>upload>>>>>>>>12>>>>>>>>2048>>>>>>>>ok.
            if (version > -1)
            {
                builder.Append(">>>>>>>>" + version.ToString());
            }

            if (!string.IsNullOrEmpty(md5))
            {
                builder.Append(">>>>>>>>" + md5);
            }

            if (!string.IsNullOrEmpty(exttext))
            {
                builder.Append(">>>>>>>>" + exttext);
            }

            Log.Write(builder.ToString(), ".LogSubmit");
        }
        #endregion
    }
}
