/*
 * Carries transfer progress in two immutable event-argument classes and manages helper processes
 * reached through .NET Remoting over IPC. Xdelta3Service and NetipcService launch an executable
 * found beside this assembly and keep its process id. They make sure one IpcClientChannel is
 * registered, pause three seconds, then build a proxy with Activator.GetObject on a port name
 * containing that id. The abstract instance methods are what that proxy forwards to the helper.
 * Failures lead to a restart and one retry. XdeltaService finds its helper by process name on a
 * fixed port and hands work to Xdelta3Service whenever that executable exists.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Runtime.Remoting;
using System.Reflection;
using System.IO;
using System.Collections.Specialized;
using System.Threading;
using System.Drawing.Imaging;
using System.Net;
using System.Drawing.Drawing2D;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Windows.Forms;
using SYNEVAN.FenraDex;
using SYNEVAN.FenraDex.CADExt;

namespace SYNEVAN.FenraDex
{
    /// <summary>
    /// 表示下载进度的事件参数。
    /// </summary>
    public class DownloadProgressEventArgs : EventArgs
    {

        private long m_BytesReceived;

        private long m_TotalBytesToReceive;

        private int m_ProgressPercentage;

        /// <summary>
        /// 初始化 DownloadProgressEventArgs 类的新实例。
        /// </summary>
        /// <param name="bytesReceived">数据下载进度，以字节为单位。</param>
        /// <param name="totalBytesToReceive">整个数据下载操作的总字节数。</param>
        /// <param name="progressPercentage">异步下载操作的完成百分比。</param>
        public DownloadProgressEventArgs(long bytesReceived, long totalBytesToReceive, int progressPercentage)
            : base()
        {

            // The fields are zeroed and then overwritten with the arguments unchanged. Nothing
            // checks that the percentage agrees with the byte counts or that the total is
            // positive, so callers must pass consistent values.
            this.m_BytesReceived = 0L;
            this.m_TotalBytesToReceive = 0L;
            this.m_ProgressPercentage = 0;

            m_BytesReceived = bytesReceived;
            m_TotalBytesToReceive = totalBytesToReceive;
            m_ProgressPercentage = progressPercentage;

        }

        /// <summary>
        /// 获取数据下载进度，以字节为单位。
        /// </summary>
        public long BytesReceived
        {
            get
            {
                return m_BytesReceived;
            }
        }

        /// <summary>
        /// 获取整个数据下载操作的总字节数。
        /// </summary>
        public long TotalBytesToReceive
        {
            get
            {
                return m_TotalBytesToReceive;
            }
        }

        /// <summary>
        /// 获取异步下载操作的完成百分比。
        /// </summary>
        public int ProgressPercentage
        {
            get
            {
                return m_ProgressPercentage;
            }
        }

    }

    /// <summary>
    /// 表示上传进度的事件参数。
    /// </summary>
    public class UploadProgressEventArgs : EventArgs
    {

        private long m_BytesSent;

        private long m_TotalBytesToSend;

        private int m_ProgressPercentage;

        /// <summary>
        /// 初始化 FenraDex.UploadProgressEventArgs 类的新实例。
        /// </summary>
        /// <param name="BytesSent">数据上传进度，以字节为单位。</param>
        /// <param name="totalBytesToSend">整个数据上传操作的总字节数。</param>
        /// <param name="progressPercentage">异步上传操作的完成百分比。</param>
        public UploadProgressEventArgs(long BytesSent, long totalBytesToSend, int progressPercentage)
            : base()
        {

            // Same pattern as the download arguments: the three values are stored exactly as
            // passed, with no range check on the percentage.
            this.m_BytesSent = 0L;
            this.m_TotalBytesToSend = 0L;
            this.m_ProgressPercentage = 0;

            m_BytesSent = BytesSent;
            m_TotalBytesToSend = totalBytesToSend;
            m_ProgressPercentage = progressPercentage;

        }

        /// <summary>
        /// 获取数据上传进度，以字节为单位。
        /// </summary>
        public long BytesSent
        {
            get
            {
                return m_BytesSent;
            }
        }

        /// <summary>
        /// 获取整个数据上传操作的总字节数。
        /// </summary>
        public long TotalBytesToSend
        {
            get
            {
                return m_TotalBytesToSend;
            }
        }

        /// <summary>
        /// 获取异步上传操作的完成百分比。
        /// </summary>
        public int ProgressPercentage
        {
            get
            {
                return m_ProgressPercentage;
            }
        }
    }

    /// <summary>
    /// 表示一个增量文件创建与文件合并服务
    /// </summary>
    public abstract class Xdelta3Service : MarshalByRefObject
    {

        /// <summary>
        /// Process id of the Xdelta3 helper this class last started; -1 means none is known. It is
        /// used to skip a second launch and becomes part of the IPC port name, so it must match the
        /// running helper for the proxy URL to reach it.
        /// </summary>
        private static int m_Xdelta3PID = -1;
        /// <summary>
        /// Lock shared by TryRegisterChannel and TryCreateXdelta3Service. TryCreate holds it while
        /// StartXdelta3Service calls TryRegisterChannel, which takes it again. That nested entry
        /// works because a C# lock can be re-entered by the thread that already holds it.
        /// </summary>
        private static object m_obj = new object();
        private static string s_Xdelta3EXEPath = null;
        private static string s_Xdelta3DLLPath = null;
        public const string s_Xdelta3EXE = "FenraDex.Xdelta3.exe";
        public const string s_Xdelta3DLL = "xdelta3.dll";
        /// <summary>
        /// The single client channel for this process. Once it is non-null, TryRegisterChannel
        /// skips registration, and NetipcService and XdeltaService register through the same
        /// method, so they share it.
        /// </summary>
        private static IpcClientChannel m_IpcChannel = null;
        /// <summary>
        /// 静态构造函数初始化
        /// </summary>
        static Xdelta3Service()
        {

            // Both helper paths are fixed once, relative to the directory of the assembly
            // containing this code rather than the current working directory.
            s_Xdelta3EXEPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), s_Xdelta3EXE);
            s_Xdelta3DLLPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), s_Xdelta3DLL);

        }

        /// <summary>
        /// Returning the base lease keeps the default remoting lifetime for instances of derived
        /// classes.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return base.InitializeLifetimeService();
        }


        /// <summary>
        /// 重启Xdelta3服务
        /// </summary>
        internal static void RestartXdelta3Service()
        {
            // Kill always resets the stored id, so Start launches a fresh process here when the
            // executable exists, then waits three seconds.
            KillXdelta3Service();
            StartXdelta3Service(true);
        }

        /// <summary>
        /// 用IPC协议注册通道
        /// </summary>
        internal static void TryRegisterChannel()
        {

            // Outside the FenraDex host no channel is registered, so callers there must not rely
            // on remoting working.
            if (!Globals.IsInBIMR_FenraDex)
                return;

            lock (m_obj)
            {

                //在此必须实现简单的同步锁，避免两个线程同时注册通道，导致异常Channel already registered.       
                //#1 两个地方有可能同事注册IpcClientChannel
                //#2 一个地方防止同时注册互有IpcClientChannel
                int modify = 0;
                // At most three attempts; the loop ends as soon as a channel object is held.
                while (m_IpcChannel == null && modify < 3)
                {
                    try
                    {
                        modify++;
                        m_IpcChannel = new IpcClientChannel();
                        ChannelServices.RegisterChannel(m_IpcChannel, false);
                    }
                    catch (Exception ex)
                    {
                        // A registration error mentioning an existing channel returns at once,
                        // leaving the just-created object in m_IpcChannel. The check after the
                        // lock therefore passes, and later calls skip the loop.
                        if (ex.Message.Contains("Channel named") || ex.Message.Contains("Channel already registered."))
                            return;

                        Log.Write(ex);
                        // Other failures unregister whatever was created, clear the field and wait
                        // three seconds before the next attempt. After three such failures roughly
                        // nine seconds have passed and the exception below is raised.
                        if (m_IpcChannel != null)
                        {
                            try
                            {
                                ChannelServices.UnregisterChannel(m_IpcChannel);
                            }
                            catch
                            { }
                        }
                        m_IpcChannel = null;
                        Thread.Sleep(3000);
                    }


                }

            }

            // Only null here when all three attempts failed with errors other than the
            // existing-channel kind.
            if (m_IpcChannel == null)
            {
                throw new Exception("创建通道Client error,Detail:" + "Channel already registered. 请检查?");
            }

        }

        /// <summary>
        /// 获取增量服务Xdelta3DLL路径
        /// </summary>
        public static string Xdelta3DLLPath
        {
            get
            {
                return s_Xdelta3DLLPath;
            }
        }

        /// <summary>
        /// 增量服务Xdelta3DLL存在否
        /// </summary>
        public static bool ExistsXdelta3DLL
        {
            get
            {
                // Checked on each read, so a file added or removed while running is seen
                // immediately.
                return File.Exists(s_Xdelta3DLLPath);
            }
        }


        /// <summary>
        /// 获取增量服务路径
        /// </summary>
        public static string Xdelta3Path
        {
            get
            {

                return s_Xdelta3EXEPath;

            }
        }


        /// <summary>
        /// 增量服务存在否
        /// </summary>
        public static bool ExistsXdelta3
        {
            get
            {
                // XdeltaService uses this check to choose between the Xdelta3 helper and the older
                // service.
                return File.Exists(s_Xdelta3EXEPath);
            }
        }

        /// <summary>
        /// 启动服务嘻哈
        /// </summary>
        /// <param name="wait">是否等待 </param>
        /// <returns>成功否? </returns>
        internal static bool StartXdelta3Service(bool wait)
        {

            // Returns true when the tracked helper is still alive or a new one was started.
            // Returns false when the executable is missing or launching failed.
            string exe = s_Xdelta3EXEPath;

            if (File.Exists(exe))
            {

                Process proc = null;
                // A stored id counts as running only if Process.GetProcessById still finds it.
                // That call throws for a process that has exited, which clears the id so a new
                // helper is launched.
                if (m_Xdelta3PID > 0)
                {
                    try
                    {
                        proc = Process.GetProcessById(m_Xdelta3PID);
                    }
                    catch (Exception)
                    {
                        m_Xdelta3PID = -1;
                    }
                }

                if (proc == null)
                {

                    try
                    {
                        m_Xdelta3PID = Process.Start(exe).Id;

                        // The channel is registered after the launch. An exception from
                        // TryRegisterChannel is handled by the catch below like a failed start,
                        // although the process has already started and its id is kept.
                        TryRegisterChannel();

                        if (wait)
                        {
                            // This fixed three-second pause is the only wait between launching and
                            // the proxy request that TryCreateXdelta3Service makes next.
                            Thread.Sleep(3 * 1000);
                        }

                    }
                    catch (Exception ex)
                    {

                        // The failure is logged twice, as the exception and as text, and shown to
                        // the user before returning false.
                        string abc = "【彩色标注服务】";
                        string errmsg = abc + "命令启动失败.你可以关闭CAD,然后从命令行进入该exe目录输入命令再启动CAD\r\n\r\n" + "c2g++ err:" + ex.Message + "\r\n\r\n" +
                        abc + "命令启动失败.你可以关闭CAD,然后从命令行进入该exe目录输入命令再启动CAD\r\n\r\n";
                        Log.Write(ex);
                        Log.Write2(errmsg);
                        BIMHelper.ShowMessage(errmsg);

                        return false;
                    }

                }

                return true;
            }
            else
                return false;

        }

        /// <summary>
        /// 关闭除了增量服务之外的进程
        /// </summary>
        internal static void KillOtherXdelta3Service()
        {

            // Only acts inside the host application.
            if (!Globals.IsInBIMR_FenraDex)
                return;

            try
            {
                var cadproc = Process.GetProcessesByName("acad");
                var topproc = Process.GetProcessesByName("注册工具");
                var topproc2 = Process.GetProcessesByName("清审表格");
                // The three name lookups are summed. Only when exactly one such process exists in
                // total are all processes named after the Xdelta3 executable killed, including
                // ones this process did not start. For example, one match kills the helpers, while
                // two leave them running. The stored id is not reset here.
                if (cadproc.Length + topproc.Length + topproc2.Length == 1)
                {
                    var procs = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(s_Xdelta3EXE));
                    foreach (var proc in procs)
                    {
                        try
                        {
                            proc.Kill();
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }


        }

        /// <summary>
        /// 关闭文件增量服务进程
        /// </summary>
        internal static void KillXdelta3Service()
        {

            try
            {
                // Only the process recorded in m_Xdelta3PID is targeted. If it has already exited,
                // GetProcessById throws, the error is logged, and the finally block still clears
                // the id.
                if (m_Xdelta3PID > 0)
                {
                    var procs = Process.GetProcessById(m_Xdelta3PID);
                    if (procs != null)
                    {
                        procs.Kill();

                    }

                }

            }
            catch (Exception ex)
            {
                Log.Write(ex);
            }
            finally
            {
                m_Xdelta3PID = -1;
            }

        }



        /// <summary>
        /// 创建增量服务base对象
        /// </summary>
        /// <returns></returns>
        private static Xdelta3Service CreateXdelta3Service()
        {

            Type xdelta3SvcType = typeof(Xdelta3Service);
            // For example, with a tracked id of 4321 the port name ends in '.4321' and the object
            // URI is the type name 'Xdelta3Service'. With the id at -1 the port name ends in
            // '.-1'.
            string url = string.Format("ipc://BIMR.FenraDex.Xdelta3Service.{0}/{1}", m_Xdelta3PID, xdelta3SvcType.Name);
            // Activator.GetObject builds a proxy without contacting the helper, so an unreachable
            // server usually shows up only at the first remote call. That is why the Call..._New
            // wrappers put the call itself inside their retry.
            return Activator.GetObject(xdelta3SvcType, url) as Xdelta3Service;
        }

        /// <summary>
        /// 创建Xdelta3Service
        /// </summary>
        /// <returns></returns>
        internal static Xdelta3Service TryCreateXdelta3Service()
        {

            // Under the lock, this makes sure the helper runs and builds a proxy. On failure it
            // clears the id, restarts and tries once more, rethrowing the last exception if that
            // also fails.
            lock (m_obj)
            {

                Xdelta3Service ct3Svc = null; ;
                Exception ex = null;

                StartXdelta3Service(true);

                try
                {
                    ct3Svc = CreateXdelta3Service();

                }
                catch (Exception ex1)
                {

                    ex = ex1;
                    // With the id cleared first, the Kill step inside RestartXdelta3Service has no
                    // process to stop, and Start launches a new helper.
                    m_Xdelta3PID = -1;
                    RestartXdelta3Service();
                    try
                    {
                        ct3Svc = CreateXdelta3Service();
                        ex = null;

                    }
                    catch (Exception ex2)
                    {
                        ct3Svc = null;
                        ex = ex2;

                    }
                }

                if (ex != null)
                {
                    throw ex;
                }

                return ct3Svc;
            }

        }


        /// <summary>
        /// Any exception, whether from obtaining the proxy or from the remote call itself, kills
        /// the tracked helper and repeats the whole sequence once; a second failure propagates to
        /// the caller. The remote call runs outside m_obj, so several threads can call the helper
        /// at the same time.
        /// </summary>
        internal static string CallCreateIncrementalFileService_New(string basefile, string latestfile, string incrementalFile)
        {

            try
            {

                Xdelta3Service ct3Svc = TryCreateXdelta3Service();
                return ct3Svc.CreateIncrementalFile(basefile, latestfile, incrementalFile);

            }
            catch (Exception)//如果服务没开启，就重启服务
            {
                KillXdelta3Service();
                //如果没有创建服务，会抛出异常
                Xdelta3Service ct3Svc = TryCreateXdelta3Service();
                return ct3Svc.CreateIncrementalFile(basefile, latestfile, incrementalFile);//重试
            }

        }

        /// <summary>
        /// Same one-retry pattern as creation, with the arguments in base, incremental, latest
        /// order.
        /// </summary>
        internal static string CallMergeIncrementalFileService_New(string basefile, string incrementalFile, string latestfile)
        {
            try
            {
                Xdelta3Service ct3Svc = TryCreateXdelta3Service();
                return ct3Svc.MergeIncrementalFile(basefile, incrementalFile, latestfile);
            }
            catch (Exception)//如果服务没开启，就重启服务
            {
                KillXdelta3Service();

                //如果没有创建服务，会抛出异常
                Xdelta3Service ct3Svc = TryCreateXdelta3Service();
                return ct3Svc.MergeIncrementalFile(basefile, incrementalFile, latestfile);//重试
            }
        }


        #region 声明的抽象方法

        /// <summary>
        /// 创建增量文件
        /// </summary>
        /// <param name="basefile">基础文件全路径</param>
        /// <param name="latestfile">最新文件全路径</param>
        /// <param name="incrementalFile">生成的增量文件全路径</param>
        /// <returns></returns>
        public abstract string CreateIncrementalFile(string basefile, string latestfile, string incrementalFile);

        /// <summary>
        /// 增量文件与基础文件合并
        /// </summary>
        /// <param name="basefile">基础文件全路径</param>
        /// <param name="incrementalFile">增量文件全路径</param>
        /// <param name="latestfile">最新的文件全路径</param>
        /// <returns></returns>
        public abstract string MergeIncrementalFile(string basefile, string incrementalFile, string latestfile);
        #endregion


    }

    /// <summary>
    /// 表示彩标标注网络协议服务
    /// </summary>
    public abstract class NetipcService : MarshalByRefObject
    {


        /// <summary>
        /// Process id of the Netipc helper, -1 when none is known. It is used like m_Xdelta3PID,
        /// both for the reuse check and in the IPC port name.
        /// </summary>
        private static int m_NetipcPID = -1;
        /// <summary>
        /// A separate lock from Xdelta3Service's, guarding only TryCreateNetipcService.
        /// </summary>
        private static object m_obj = new object();
        private static string s_NetipcEXEPath = null;
        public const string s_NetipcEXE = "FenraDex.Netipc.exe";

        /// <summary>
        /// 静态构造函数初始化
        /// </summary>
        static NetipcService()
        {

            s_NetipcEXEPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), s_NetipcEXE);


        }

        public override object InitializeLifetimeService()
        {
            return base.InitializeLifetimeService();
        }


        /// <summary>
        /// 重启FenraDex.Netipc服务
        /// </summary>
        internal static void RestartNetipcService()
        {
            KillNetipcService();
            StartNetipcService(true);
        }




        /// <summary>
        /// 获取彩标协议服务路径
        /// </summary>
        public static string NetipcPath
        {
            get
            {

                return s_NetipcEXEPath;

            }
        }


        /// <summary>
        /// 彩标协议服务存在否
        /// </summary>
        public static bool ExistsNetipc
        {
            get
            {
                return File.Exists(s_NetipcEXEPath);
            }
        }

        /// <summary>
        /// 启动服务嘻哈
        /// </summary>
        /// <param name="wait">是否等待 </param>
        /// <returns>成功否? </returns>
        internal static bool StartNetipcService(bool wait)
        {

            // Follows the same reuse, launch and three-second wait rules as StartXdelta3Service,
            // returning false only for a missing executable or a failed launch.
            string exe = s_NetipcEXEPath;

            if (File.Exists(exe))
            {

                Process proc = null;
                if (m_NetipcPID > 0)
                {
                    try
                    {
                        proc = Process.GetProcessById(m_NetipcPID);
                    }
                    catch (Exception)
                    {
                        m_NetipcPID = -1;
                    }
                }

                if (proc == null)
                {

                    try
                    {
                        m_NetipcPID = Process.Start(exe).Id;

                        // Registration goes through Xdelta3Service, so this helper shares that
                        // class's single client channel and its lock.
                        Xdelta3Service.TryRegisterChannel();

                        if (wait)
                        {
                            Thread.Sleep(3 * 1000);
                        }

                    }
                    catch (Exception ex)
                    {

                        string abc = "【彩色标注服务】";
                        string errmsg = abc + "命令启动失败.你可以关闭CAD,然后从命令行进入该exe目录输入命令再启动CAD\r\n\r\n" + "c2g++ err:" + ex.Message + "\r\n\r\n" +
                        abc + "命令启动失败.你可以关闭CAD,然后从命令行进入该exe目录输入命令再启动CAD\r\n\r\n";
                        Log.Write(ex);
                        Log.Write2(errmsg);
                        BIMHelper.ShowMessage(errmsg);

                        return false;
                    }

                }

                return true;
            }
            else
                return false;

        }


        /// <summary>
        /// 关闭彩标协议服务进程
        /// </summary>
        internal static void KillNetipcService()
        {

            // Unlike the Xdelta3 variant, failures to find or kill the process are swallowed
            // without logging; the id is still cleared.
            try
            {
                if (m_NetipcPID > 0)
                {
                    var procs = Process.GetProcessById(m_NetipcPID);
                    if (procs != null)
                    {
                        procs.Kill();

                    }

                }

            }
            catch (Exception)
            {

            }
            finally
            {
                m_NetipcPID = -1;
            }

        }



        /// <summary>
        /// 创建彩标协议服务base对象
        /// </summary>
        /// <returns></returns>
        private static NetipcService CreateNetipcService()
        {

            Type FenraDexNetipcSvcType = typeof(NetipcService);
            // The port name carries the Netipc process id, so a proxy built after a restart
            // targets the new process.
            string url = string.Format("ipc://BIMR.FenraDex.NetipcService.{0}/{1}", m_NetipcPID, FenraDexNetipcSvcType.Name);
            return Activator.GetObject(FenraDexNetipcSvcType, url) as NetipcService;
        }

        /// <summary>
        /// 创建NetipcService
        /// </summary>
        /// <returns></returns>
        internal static NetipcService TryCreateNetipcService()
        {

            // Same single-retry sequence as TryCreateXdelta3Service; clearing the id before the
            // restart means the old process is not killed there.
            lock (m_obj)
            {

                NetipcService netSvc = null; ;
                Exception ex = null;

                StartNetipcService(true);

                try
                {
                    netSvc = CreateNetipcService();

                }
                catch (Exception ex1)
                {

                    ex = ex1;
                    m_NetipcPID = -1;
                    RestartNetipcService();
                    try
                    {
                        netSvc = CreateNetipcService();
                        ex = null;

                    }
                    catch (Exception ex2)
                    {
                        netSvc = null;
                        ex = ex2;

                    }
                }

                if (ex != null)
                {
                    throw ex;
                }

                return netSvc;
            }

        }


        #region 声明的抽象方法

        #region webclient

        /// <summary>
        /// Web operations carried out by the helper; each one takes the request headers as a
        /// parameter alongside the target address.
        /// </summary>
        public abstract void doDownloadFile(WebHeaderCollection headers, Uri address, string fileName);

        public abstract byte[] doUploadData(WebHeaderCollection headers, Uri address, string method, byte[] data);

        public abstract byte[] doUploadFile(WebHeaderCollection headers, Uri address, string method, string fileName);

        public abstract byte[] doUploadValues(WebHeaderCollection headers, Uri address, string method, NameValueCollection data);

        public abstract string doUploadString(WebHeaderCollection headers, Uri address, string method, string data);

        public abstract System.IO.Stream doOpenWrite(WebHeaderCollection headers, Uri address, string method);

        public abstract System.IO.Stream doOpenRead(WebHeaderCollection headers, Uri address);

        #endregion

        #endregion
    }

    /// <summary>
    /// 表示一个增量文件创建与文件合并服务(已经作废。请改用Xdelta3Service)
    /// </summary>
    public abstract class XdeltaService : MarshalByRefObject
    {

        /// <summary>
        /// Returning the base lease keeps the default remoting lifetime for derived instances.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return base.InitializeLifetimeService();
        }


        /// <summary>
        /// 重启FenraDexService服务
        /// </summary>
        internal static void RestartFenraDexService()
        {
            // Kills every process named FenraDexService, then starts one and waits.
            KillFenraDexService();
            StartFenraDexService(true);
        }
        /// <summary>
        /// 启动服务嘻哈
        /// </summary>
        /// <param name="wait">等待时间是否要足够长，启动服务+. </param>
        internal static void StartFenraDexService(bool wait)
        {

            // Outside the host nothing is registered or started, but TryCreateFenraDexService
            // still goes on to request a proxy.
            if (!Globals.IsInBIMR_FenraDex)
                return;

            // Here the channel is registered before any launch check, unlike the PID-tracked
            // services.
            Xdelta3Service.TryRegisterChannel();

            // Unlike the newer services this one is found by process name and has no PID tracking,
            // so any process named FenraDexService counts as running.
            var procs = Process.GetProcessesByName(Path.GetFileNameWithoutExtension("FenraDexService"));

            if (procs.Length == 0)
            {

                // The path comes from BIMHelper rather than from this assembly's directory.
                var exe = BIMHelper.GetFenraDexServicePath();
                if (File.Exists(exe))
                {

                    try
                    {
                        Process.Start(exe);

                        // Same fixed three-second pause before the proxy is requested.
                        if (wait)
                        {
                            Thread.Sleep(3 * 1000);
                        }

                    }
                    catch (Exception ex)
                    {
                        string abc = "【彩色标注命令服务】";
                        string errmsg = abc + "命令启动失败.你可以关闭CAD,然后从命令行进入该exe目录输入命令再启动CAD\r\n\r\n" + "c2g++ err:" + ex.Message + "\r\n\r\n" +
                        abc + "命令启动失败.你可以关闭CAD,然后从命令行进入该exe目录输入命令再启动CAD\r\n\r\n";
                        Log.Write(ex);
                        Log.Write2(errmsg);
                        BIMHelper.ShowMessage(errmsg);

                    }

                }
                else
                {
                    // A missing executable only produces a message. Nothing is returned, so the
                    // caller continues to proxy creation.
                    BIMHelper.ShowMessage("【彩色标注命令服务】命令文件丢失,请卸载软件重装试一下");

                }

            }




        }

        /// <summary>
        /// 关闭增量服务进程
        /// </summary>
        internal static void KillFenraDexService()
        {
            // Every process with that name is killed. An exception from Kill is not caught here,
            // so it ends the loop and passes to the caller.
            var procs = Process.GetProcessesByName(Path.GetFileNameWithoutExtension("FenraDexService"));

            foreach (var proc in procs)
            {
                proc.Kill();
            }

        }


        /// <summary>
        /// 创建增量服务base对象
        /// </summary>
        /// <returns></returns>
        private static XdeltaService CreateFenraDexService()
        {
            Type FenraDexSvcType = typeof(XdeltaService);
            // The port name has no process id, so the URL is the same for every launch of the
            // helper.
            string url = string.Format("ipc://BIMR.FenraDex.FenraDexService/{0}", FenraDexSvcType.Name);
            return Activator.GetObject(FenraDexSvcType, url) as XdeltaService;
        }

        /// <summary>
        /// 创建FenraDexService
        /// </summary>
        /// <returns></returns>
        private static XdeltaService TryCreateFenraDexService()
        {

            // Unlike the newer services, this sequence runs without a lock.
            XdeltaService xdelta = null; ;
            Exception ex = null;

            StartFenraDexService(true);

            try
            {
                xdelta = CreateFenraDexService();

            }
            catch (Exception ex1)
            {

                ex = ex1;
                // Restarts by process name, then tries once more to build the proxy; a second
                // failure is rethrown below.
                RestartFenraDexService();

                try
                {
                    xdelta = CreateFenraDexService();
                    ex = null;

                }
                catch (Exception ex2)
                {
                    xdelta = null;
                    ex = ex2;

                }
            }

            if (ex != null)
            {
                throw ex;
            }

            return xdelta;

        }


        /// <summary>
        /// 创建增量文件服务
        /// </summary>
        /// <returns></returns>
        private static string Call_CreateIncrementalFileService(string basefile, string latestfile, string incrementalFile)
        {
            // These private wrappers put no retry around the remote call, so an exception from it
            // reaches the caller directly.
            XdeltaService ct3Svc = TryCreateFenraDexService();//如果没有创建服务，会抛出异常
            return ct3Svc.CreateIncrementalFile(basefile, latestfile, incrementalFile);

        }


        /// <summary>
        /// 合并文件服务
        /// </summary>
        /// <returns></returns>
        private static string Call_MergeIncrementalFileService(string basefile, string incrementalFile, string latestfile)
        {
            XdeltaService ct3Svc = TryCreateFenraDexService();//如果没有创建服务，会抛出异常
            return ct3Svc.MergeIncrementalFile(basefile, incrementalFile, latestfile);
        }

        /// <summary>
        /// Dispatches on ExistsXdelta3. If FenraDex.Xdelta3.exe lies beside the assembly, the call
        /// goes to the PID-tracked Xdelta3 helper with its retry. Without that file, the older
        /// FenraDexService path is used.
        /// </summary>
        internal static string CallCreateIncrementalFileService(string basefile, string latestfile, string incrementalFile)
        {
            if (Xdelta3Service.ExistsXdelta3)
            {
                return Xdelta3Service.CallCreateIncrementalFileService_New(basefile, latestfile, incrementalFile);
            }
            else
            {
                return Call_CreateIncrementalFileService(basefile, latestfile, incrementalFile);
            }
        }

        /// <summary>
        /// Same dispatch for merging; the base, incremental, latest argument order is passed
        /// through unchanged.
        /// </summary>
        internal static string CallMergeIncrementalFileService(string basefile, string incrementalFile, string latestfile)
        {
            if (Xdelta3Service.ExistsXdelta3)
            {
                return Xdelta3Service.CallMergeIncrementalFileService_New(basefile, incrementalFile, latestfile);

            }
            else
            {
                return Call_MergeIncrementalFileService(basefile, incrementalFile, latestfile);

            }
        }

        #region 声明的抽象方法

        /// <summary>
        /// 创建增量文件
        /// </summary>
        /// <param name="basefile">基础文件全路径</param>
        /// <param name="latestfile">最新文件全路径</param>
        /// <param name="incrementalFile">生成的增量文件全路径</param>
        /// <returns></returns>
        public abstract string CreateIncrementalFile(string basefile, string latestfile, string incrementalFile);

        /// <summary>
        /// 增量文件与基础文件合并
        /// </summary>
        /// <param name="basefile">基础文件全路径</param>
        /// <param name="incrementalFile">增量文件全路径</param>
        /// <param name="latestfile">最新的文件全路径</param>
        /// <returns></returns>
        public abstract string MergeIncrementalFile(string basefile, string incrementalFile, string latestfile);
        #endregion


    }


}
