/*
 * Measures how long the user actively works in the host CAD application and reports that time,
 * with the current drawing path, to a data service. A caller drives Tick periodically with its
 * interval in milliseconds. Tick skips a tick when server configuration turns tracking off or when
 * the user has been idle longer than one interval; otherwise CISMonitor counts the tick if this
 * process owns the foreground window. Once the counted ticks add up to the configured number of
 * minutes, ProcessCADActiveFile converts them to seconds, resets the counters and queues sendData
 * on the thread pool. Configuration is fetched lazily and cached under a lock until ClearCache is
 * called.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Net;
using Microsoft.Win32;
using SYNEVAN.FenraDex.Forms;
using System.Data;

namespace SYNEVAN.FenraDex
{
    internal static class MonitorService
    {
        #region DllImport
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr GetForegroundWindow();
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int GetWindowThreadProcessId(IntPtr hwnd, out int ID);

        // 定义API函数.
        [DllImport("user32")]
        public static extern bool LockWorkStation();
        // 定义API函数.
        [DllImport("user32.dll")]
        private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);
        // 定义结构.
        internal struct LASTINPUTINFO
        {
            /// <summary>
            /// Must be set to the struct's byte size before GetLastInputInfo is called, or the call
            /// fails.
            /// </summary>
            public uint cbSize;
            /// <summary>
            /// Tick count, in milliseconds since system start, of the last keyboard or mouse input
            /// in the session.
            /// </summary>
            public uint dwTime;
        }
        // 定义API函数.
        [DllImport("Kernel32.dll")]
        private static extern uint GetLastError();
        #endregion

        /// <summary>
        /// Environment.TickCount widened to long; the value is still the signed 32-bit millisecond
        /// counter, with the same range and wraparound.
        /// </summary>
        public static long GetTickCount()
        {
            return Environment.TickCount;
        }
        public static long GetLastInputTime()
        {
            LASTINPUTINFO vLastInputInfo = new LASTINPUTINFO();
            vLastInputInfo.cbSize = (uint)Marshal.SizeOf(vLastInputInfo);
            // Unlike GetIdleTime, a failed call here surfaces as an exception whose message is the
            // Win32 error code.
            if (!GetLastInputInfo(ref vLastInputInfo))
            {
                throw new Exception(GetLastError().ToString());
            }
            return vLastInputInfo.dwTime;
        }

        public static uint GetIdleTime()
        {
            LASTINPUTINFO vLastInputInfo = new LASTINPUTINFO();
            vLastInputInfo.cbSize = (uint)Marshal.SizeOf(vLastInputInfo);
            GetLastInputInfo(ref vLastInputInfo);

            // Both operands are 32-bit unsigned, so the subtraction wraps modulo 2^32 and still
            // gives the elapsed milliseconds after the counter rolls over; for example, a current
            // tick of 5 and a last input of 0xFFFFFFF0 give 21.
            return (uint)Environment.TickCount - vLastInputInfo.dwTime;
        }

        /// <summary>
        /// Resolves the foreground window to its owning process through the window's process ID;
        /// the thread ID that GetWindowThreadProcessId returns is not used.
        /// </summary>
        public static Process GetActiveProcess()
        {
            int aiPID = 0;
            IntPtr hwnd = GetForegroundWindow();
            int Process = GetWindowThreadProcessId(hwnd, out aiPID);
            Process pro = System.Diagnostics.Process.GetProcessById(aiPID);
            return pro;
        }

        /// <summary>
        /// CISrunTime and CISrunTimeCache count qualifying ticks since the last report; both are
        /// incremented in CISMonitor and zeroed together once a report is queued.
        /// </summary>
        private static int CISrunTime = 0;
        private static int CISrunTimeCache = 0;
        /// <summary>
        /// Last interval passed to Tick, in milliseconds; it converts tick counts into elapsed
        /// time.
        /// </summary>
        private static int CISMonitorInterval = 0;
        private static string CISactiveFileGuid = null;
        private static string CISactiveFilePath = null;
        #region CAD活动文件

        private static void ProcessCADActiveFile(string activeCadExeName, string activeCadFilePath)
        {
            if (!string.IsNullOrEmpty(activeCadExeName))
            {
                try
                {
                    // Ticks times interval, expressed in seconds: 600 ticks at 1000 ms give 600
                    // seconds. The value is computed before queuing, so the worker gets the count
                    // as it stood at report time.
                    int seconds = CISMonitorInterval * CISrunTimeCache / 1000;

                    // The project ID is looked up on the calling thread, and only when the design
                    // panel exists; a null or empty result makes sendData fall back to the session
                    // project.
                    string proj_id = FenraDex.Forms.BIMDesignPanel.Instance == null ? null : SYNEVAN.FenraDex.Forms.BIMDesignPanel.Instance.GetFileProjID(activeCadFilePath);
                    // The web call runs on a pool thread so it does not hold up the tick; its
                    // exceptions are logged there because they cannot reach the catch below.
                    System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback((obj) => { try { sendData(activeCadExeName, seconds, activeCadFilePath, proj_id); } catch (Exception ex) { Log.Write(ex); } }));
                    // The counters reset only after the work item is queued; if the project lookup
                    // throws, they keep growing and the report is retried on the next tick.
                    CISrunTimeCache = 0;
                    CISrunTime = 0;
                }
                catch (Exception se)
                {
                    Log.Write(se);
                }
            }
        }
        private static void CISMonitor()
        {
            if (CadActiveFile == false) return;
            // Only ticks in which this process, the CAD host, owns the foreground window count
            // toward active time.
            Process pro = GetActiveProcess();
            string CADExeName = System.IO.Path.GetFileNameWithoutExtension(Application.ExecutablePath);

            if (!string.Equals(pro.ProcessName, CADExeName, StringComparison.OrdinalIgnoreCase))
                return;
            CISrunTime++;
            CISrunTimeCache++;

            // Compares elapsed milliseconds with the configured minutes: with a 1000 ms interval
            // and the default of 10 minutes, the report fires on the 600th counted tick.
            if (CISrunTime * CISMonitorInterval >= 60000 * CadActiveFileInterval)
            {
                // The drawing path is read only at report time, so the whole accumulated period is
                // attributed to the drawing open at that moment.
                string filePath = CADExt.CadUtility.GetCurrentDwgPath();

                ProcessCADActiveFile(CADExeName, filePath);
            }
        }
        #endregion

        public static void Tick(int interval)
        {
            try
            {
                if (CadActiveFile == false) return;
                // Stored on every tick so that CISMonitor and ProcessCADActiveFile use the
                // caller's current interval.
                CISMonitorInterval = interval;

                uint idle = GetIdleTime();
                // A user idle for longer than one interval counts as away, so this tick is not
                // counted.
                if (idle > interval)
                {
                    return;
                }
                CISMonitor();
            }
            catch (Exception er)
            {
                // Any failure, including one from the configuration fetch or the process lookup,
                // is logged and not rethrown to the caller.
                Log.Write(er);
            }
        }
        #region 数据

        /// <summary>
        /// Per-user folder under the plugin temp directory, created on first request.
        /// </summary>
        public static string GetUserDirectory()
        {
            string userdir = System.IO.Path.Combine(BIMHelper.TempDirectory, WebService.s_UserID);
            if (System.IO.Directory.Exists(userdir) == false)
            {
                System.IO.Directory.CreateDirectory(userdir);
            }
            return userdir;
        }

        public static string GetLocalIp()
        {
            string HostName = Dns.GetHostName(); //得到主机名

            IPHostEntry IpEntry = Dns.GetHostEntry(HostName);
            IPAddress localIP = null;

            // Takes the first address that is not IPv6 link-local, in the order DNS returns them,
            // so the result may be IPv4 or a global IPv6 address.
            for (int i = 0; i < IpEntry.AddressList.Length; i++)
            {
                if (localIP == null && !IpEntry.AddressList[i].IsIPv6LinkLocal)
                {
                    localIP = IpEntry.AddressList[i];
                }
            }
            return localIP.ToString();
        }

        /// <summary>
        /// Opens the key under HKEY_LOCAL_MACHINE with write access and creates it if absent; both
        /// steps need write rights to that hive.
        /// </summary>
        private static RegistryKey GetWindowsUserkey()
        {
            string dlKey = @"SOFTWARE\Zendara\WindowsUser";

            RegistryKey DataKey = Registry.LocalMachine;
            RegistryKey aimdir = DataKey.OpenSubKey(dlKey, true);
            if (aimdir == null)
            {
                aimdir = DataKey.CreateSubKey(dlKey);//dlKey是指注册表文件夹
            }
            return aimdir;
        }

        /// <summary>
        /// Returns a per-machine client ID: a new GUID is generated and stored on the first call,
        /// then reused on every later call.
        /// </summary>
        public static string GetEZServiceID()
        {
            string name = "ClientID";
            RegistryKey aimdir = GetWindowsUserkey();
            object sessionKey = aimdir.GetValue(name);
            if (sessionKey == null)
            {
                sessionKey = System.Guid.NewGuid().ToString();
                aimdir.SetValue(name, sessionKey);
            }
            return sessionKey.ToString();
        }

        /// <summary>
        /// Builds the report payload from session credentials, machine identity and the measured
        /// seconds, then posts it to CenterRecord; the call's outputs are not inspected.
        /// </summary>
        private static void sendData(string activeExeName, int seconds, string filePath, string proj_id)
        {
            bool result = false;
            object dataVal = null;
            string resultContent = null;
            var data = new Dictionary<string, object>();
            data["Token"] = WebService.s_Token;
            data["OrgToken"] = WebService.s_Orguid;
            data["AcadEXEName"] = activeExeName.ToLower();
            data["Seconds"] = seconds.ToString();
            data["LocalIp"] = GetLocalIp();
            data["ClientID"] = GetEZServiceID();
            data["FilePath"] = filePath;
            data["Proj_id"] = string.IsNullOrEmpty(proj_id) ? WebService.s_Proj_id : proj_id;

            WebService.Call(DataService.DataServiceUrl, "CenterRecord", data, null, out result, out resultContent, out dataVal);
        }


        #endregion

        /// <summary>
        /// 清除缓存对象
        /// </summary>
        public static void ClearCache()
        {
            lock (lockObj)
            {
                // The next GetValue call fetches the configuration from the server again.
                monitorConfig = null;
            }
        }

        static object lockObj = new object();

        private static Dictionary<string, object> monitorConfig = null;
        /// <summary>
        /// Lazily loads the server configuration under lockObj. If the service returns null, an
        /// empty dictionary is cached in its place, so the server is not asked again until
        /// ClearCache. A missing name yields null.
        /// </summary>
        private static object GetValue(string name)
        {
            lock (lockObj)
            {
                if (monitorConfig == null)
                {
                    monitorConfig = PluginService.GetBIMServiceConfig();
                }
                if (monitorConfig == null) monitorConfig = new Dictionary<string, object>();
                if (monitorConfig.ContainsKey(name))
                {
                    return monitorConfig[name];
                }
                return null;
            }
        }

        /// <summary>
        /// True only when the configured value's string form is exactly "1"; a missing key means
        /// tracking is off.
        /// </summary>
        public static bool CadActiveFile
        {
            get
            {
                var cadActiveFile = GetValue("cadActiveFile");
                if (cadActiveFile == null) return false;
                return cadActiveFile.ToString() == "1" ? true : false;
            }
        }
        /// <summary>
        /// Report period in minutes, defaulting to 10 when not configured; a value that is not an
        /// integer string makes Convert throw, and Tick logs that exception.
        /// </summary>
        public static int CadActiveFileInterval
        {
            get
            {
                var cadActiveFileInterval = GetValue("cadActiveFileInterval");
                if (cadActiveFileInterval == null) return 10;
                return Convert.ToInt32(cadActiveFileInterval.ToString());
            }
        }
    }
}
