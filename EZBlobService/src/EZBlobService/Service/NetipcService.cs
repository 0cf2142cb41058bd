/*
 * Launches a helper executable that sits next to this assembly, registers an IPC client remoting
 * channel, and returns a proxy to a NetipcService at an ipc URL built from the helper's process
 * id, so the abstract download and upload operations run in that process. ConnectService is the
 * entry point: under s_InstanceLock it calls StartNetipc, which starts the helper only when no
 * live process matches svrProcessId and then calls RegisterChannel, and then it builds the proxy
 * from that id. svrProcessId is the shared state that ties these steps together; KillNetipc and
 * failed lookups reset it to -1 so the next start launches a fresh process.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Diagnostics;
using System.Threading;
using System.Runtime.Remoting;
using Diagnostics;

namespace EZBlobService.Service
{
    /// <summary>
    /// Represents the Upload Service.
    /// </summary>
    public abstract class NetipcService : MarshalByRefObject
    {
        /// <summary>
        /// File name of the helper executable; the static constructor joins it to the directory of
        /// the executing assembly to form s_NetipcPath.
        /// </summary>
        public const string s_NetipcEXE = "FenraDex.Netipc.exe";
        /// <summary>
        /// Set once registration succeeds, or when registration reports that the ipc channel
        /// already exists; while it is non-null, RegisterChannel makes no new attempts.
        /// </summary>
        private static IpcClientChannel s_IpcClientChannel = null;
        /// <summary>
        /// Process id of the started helper, or -1 when none is known; ensureCreate also uses it to
        /// name the IPC port, so it has to match the running helper.
        /// </summary>
        private static int svrProcessId = -1;
        /// <summary>
        /// Guards channel registration and connection; ConnectService re-enters it through
        /// StartNetipc and RegisterChannel, which works because a C# lock is reentrant on the same
        /// thread.
        /// </summary>
        private static readonly object s_InstanceLock = new object();

        private static string s_NetipcPath = null;
        static NetipcService()
        {
            s_NetipcPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                s_NetipcEXE);
        }

        /// <summary>
        /// Instances come from ConnectService as remoting proxies, so each of these operations,
        /// with its headers and address passed as arguments, executes in the helper process.
        /// </summary>
        public abstract void doDownloadFile(WebHeaderCollection headers, Uri address,
           string fileName);

        public abstract byte[] doUploadData(WebHeaderCollection headers, Uri address, string method, byte[] data);

        public abstract byte[] doUploadFile(WebHeaderCollection headers, Uri address, string method,
            string fileName);

        public abstract byte[] doUploadValues(WebHeaderCollection headers, Uri address,
            string method, NameValueCollection data);

        public abstract string doUploadString(WebHeaderCollection headers, Uri address,
           string method, string data);

        public abstract Stream doOpenWrite(WebHeaderCollection headers, Uri address, string method);

        public abstract Stream doOpenRead(WebHeaderCollection headers, Uri address);

        /// <summary>
        /// Keeps the default remoting lease from MarshalByRefObject rather than returning null for
        /// an unlimited lifetime.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return base.InitializeLifetimeService();
        }

        public static String NetipcPath
        {
            get
            {
                return s_NetipcPath;
            }
        }

        public static bool ExistsNetipc
        {
            get
            {
                return File.Exists(s_NetipcPath);
            }
        }

        internal static void RegisterChannel()
        {
            lock (s_InstanceLock)
            {
                int times = 0;
                // Makes up to three attempts; each failure other than an already-registered
                // message unregisters the partial channel and waits 3 seconds, so a full failure
                // takes about 9 seconds before the exception below.
                while (s_IpcClientChannel == null && times < 3)
                {
                    try
                    {
                        times++;
                        //Register the IPC channel
                        s_IpcClientChannel = new IpcClientChannel();
                        ChannelServices.RegisterChannel(s_IpcClientChannel, false);
                    }
                    catch (Exception ex)
                    {
                        // Matches on the message text: an existing ipc channel counts as usable,
                        // so the method returns early and skips the final null check.
                        if (ex.Message.Contains("The name 'ipc' is already registered with the channel") ||
                            ex.Message.Contains("The channel ipc is already registered."))
                        {
                            return;
                        }
                        Logger.DebugInfo(ex.Message);

                        if (s_IpcClientChannel != null)
                        {
                            try
                            {
                                ChannelServices.UnregisterChannel(s_IpcClientChannel);
                            }
                            catch
                            {
                            }
                        }
                        s_IpcClientChannel = null;

                        Thread.Sleep(3000);
                    }
                }
            }
            // Runs after the loop ends; null here means all three attempts failed.
            if (s_IpcClientChannel == null)
            {
                throw new Exception("添加服务进程通信失败.");
            }
        }

        internal static void Initialize()
        {
            KillNetipc();
            StartNetipc(true);
        }

        /// <summary>
        /// Returns false when the executable is missing or starting it throws, and true when a
        /// process with svrProcessId is already running or was just started; force adds a 3-second
        /// wait only after a fresh start.
        /// </summary>
        internal static bool StartNetipc(bool force)
        {
            string path = s_NetipcPath;
            if (File.Exists(path))
            {
                Process svrProcess = null;
                // GetProcessById throws when no process has that id, which clears svrProcessId so
                // that a new helper is started below.
                if (svrProcessId > 0)
                {
                    try
                    {
                        svrProcess = Process.GetProcessById(svrProcessId);
                    }
                    catch (Exception ex)
                    {
                        svrProcessId = -1;
                    }
                }
                if (svrProcess == null)
                {
                    try
                    {
                        svrProcessId = Process.Start(path).Id;
                        // If registration throws after its three tries, svrProcessId already holds
                        // the new id; the catch logs and returns false, and the next call finds
                        // that process running and does not start another.
                        RegisterChannel();
                        if (force)
                        {
                            Thread.Sleep(3000);
                        }
                    }
                    catch (Exception ex)
                    {
                        string title = "Failed to load the service process";
                        string msg = title + "\r\n" + ex.Message + "\r\n\r\n" + title +
                            "\r\n\r\nPlease check to see if setup.exe is running, if it is running, will not be able to " +
                            "update the software installed on your system, you can manually end the setup.exe process.\r\n\r\n";
                        Logger.DebugInfo(ex.Message);
                        Logger.DebugInfo(msg);
                        return false;
                    }
                }
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Errors from the lookup or from Kill are swallowed, and finally always resets
        /// svrProcessId to -1, so StartNetipc starts a new helper next time.
        /// </summary>
        internal static void KillNetipc()
        {
            try
            {

                if (svrProcessId > 0)
                {
                    Process svrProcess = Process.GetProcessById(svrProcessId);
                    if (svrProcess != null)
                    {
                        svrProcess.Kill();
                    }
                }
            }
            catch
            {
            }
            finally
            {
                svrProcessId = -1;
            }
        }

        static private NetipcService ensureCreate()
        {
            Type t = typeof(NetipcService);
            string url = string.Format("ipc://{0}_PORT/{1}",
                svrProcessId, t.Name);
            return Activator.GetObject(t, url) as NetipcService;
        }

        /// <summary>
        /// Starts the helper if needed and ignores the result. If ensureCreate fails, svrProcessId
        /// is cleared, Initialize launches a new helper with its 3-second wait, and one retry
        /// follows. The retry's exception is rethrown if it also fails.
        /// </summary>
        internal static NetipcService ConnectService()
        {
            lock (s_InstanceLock)
            {
                NetipcService instance = null;
                Exception exception = null;
                StartNetipc(true);
                try
                {
                    instance = ensureCreate();
                }
                catch (Exception ex)
                {
                    exception = ex;
                    svrProcessId = -1;
                    Initialize();
                    try
                    {
                        instance = ensureCreate();
                        exception = null;
                    }
                    catch (Exception x)
                    {
                        instance = null;
                        exception = x;
                    }
                }
                if (exception != null)
                {
                    throw exception;
                }
                return instance;
            }
        }

    }
}
