// Stand-in for Xilium.CefGlue's runtime (CefRuntime, CefApp, CefSettings, CefTask and their enums): a plain stand-in for the
// Chromium Embedded Framework, which cannot be had here. There is no native library: everything runs in this process
// (single-process mode), with one worker thread for the CEF UI thread and one for the renderer thread.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

[assembly: InternalsVisibleTo("EzBrowser")]

namespace Xilium.CefGlue
{
    public enum CefLogSeverity
    {
        Default = 0,
        Disable = 99,
    }

    public enum CefThreadId
    {
        UI = 0,
        Renderer = 7,
    }

    public enum CefProcessId
    {
        Browser = 0,
        Renderer = 1,
    }

    public sealed class CefProcessMessage
    {
        private CefProcessMessage()
        {
        }
    }

    public class CefRuntimeException : Exception
    {
        public CefRuntimeException(string message)
            : base(message)
        {
        }
    }

    public sealed class CefMainArgs
    {
        public CefMainArgs(string[] args)
        {
            Args = args;
        }

        public string[] Args { get; private set; }
    }

    public sealed class CefSettings
    {
        public bool SingleProcess { get; set; }
        public bool MultiThreadedMessageLoop { get; set; }
        public CefLogSeverity LogSeverity { get; set; }
        public string LogFile { get; set; }
        public string CachePath { get; set; }
        public string UserDataPath { get; set; }
        public string LocalesDirPath { get; set; }
        public string Locale { get; set; }
    }

    public abstract class CefApp
    {
        protected virtual CefRenderProcessHandler GetRenderProcessHandler()
        {
            return null;
        }

        internal CefRenderProcessHandler RenderProcessHandler
        {
            get { return GetRenderProcessHandler(); }
        }
    }

    public abstract class CefTask
    {
        protected abstract void Execute();

        internal void Run()
        {
            Execute();
        }
    }

    public static class CefRuntime
    {
        private static bool s_loaded;
        private static CefApp s_app;
        private static CefSettings s_settings;
        private static readonly Dictionary<CefThreadId, CefTaskThread> s_threads = new Dictionary<CefThreadId, CefTaskThread>();

        /// <summary>
        /// There is no native CEF library to load; this only marks the runtime as loaded.
        /// </summary>
        public static void Load()
        {
            s_loaded = true;
        }

        /// <summary>
        /// The stand-in starts no sub-processes, so every process is the browser process (-1).
        /// </summary>
        public static int ExecuteProcess(CefMainArgs args, CefApp application, IntPtr windowsSandboxInfo)
        {
            CheckLoaded();
            return -1;
        }

        public static void Initialize(CefMainArgs args, CefSettings settings, CefApp application, IntPtr windowsSandboxInfo)
        {
            CheckLoaded();
            if (s_settings != null)
            {
                throw new CefRuntimeException("CEF runtime is already initialized.");
            }
            // Only MultiThreadedMessageLoop is read. SingleProcess, the cache, user data and
            // locale paths, the locale and the log settings are stored and ignored, and everything
            // runs in this process whatever SingleProcess says.
            s_settings = settings;
            s_app = application;
            s_threads[CefThreadId.Renderer] = new CefTaskThread("CEF Renderer");
            // Without the multi-threaded message loop the UI tasks run inside DoMessageLoopWork on the caller's thread.
            s_threads[CefThreadId.UI] = new CefTaskThread(settings.MultiThreadedMessageLoop ? "CEF UI" : null);
        }

        public static void DoMessageLoopWork()
        {
            // Each call runs every task queued so far and makes the caller's thread count as the
            // UI thread, while CEF's call does a single iteration of message loop work.
            CefTaskThread thread = GetThread(CefThreadId.UI);
            if (thread != null)
            {
                thread.RunPending();
            }
        }

        public static bool PostTask(CefThreadId threadId, CefTask task)
        {
            CefTaskThread thread = GetThread(threadId);
            if (thread == null)
            {
                return false;
            }
            thread.Post(task.Run);
            return true;
        }

        public static bool CurrentlyOn(CefThreadId threadId)
        {
            CefTaskThread thread = GetThread(threadId);
            return thread != null && thread.IsCurrent;
        }

        internal static CefApp App
        {
            get { return s_app; }
        }

        internal static void Post(CefThreadId threadId, Action action)
        {
            CefTaskThread thread = GetThread(threadId);
            if (thread == null)
            {
                throw new CefRuntimeException("CEF runtime is not initialized.");
            }
            thread.Post(action);
        }

        private static CefTaskThread GetThread(CefThreadId threadId)
        {
            CefTaskThread thread;
            lock (s_threads)
            {
                s_threads.TryGetValue(threadId, out thread);
            }
            return thread;
        }

        private static void CheckLoaded()
        {
            if (!s_loaded)
            {
                throw new CefRuntimeException("CefRuntime.Load() was not called.");
            }
        }
    }

    /// <summary>
    /// One CEF thread: a queue of tasks run in order, on its own background thread or, when it has no name, on the
    /// thread that calls RunPending.
    /// </summary>
    internal sealed class CefTaskThread
    {
        private readonly Queue<Action> queue = new Queue<Action>();
        private Thread thread;

        internal CefTaskThread(string name)
        {
            if (name != null)
            {
                thread = new Thread(Loop);
                thread.Name = name;
                thread.IsBackground = true;
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }
        }

        internal bool IsCurrent
        {
            get { return thread == Thread.CurrentThread; }
        }

        internal void Post(Action action)
        {
            lock (queue)
            {
                queue.Enqueue(action);
                Monitor.Pulse(queue);
            }
        }

        internal void RunPending()
        {
            thread = Thread.CurrentThread;
            while (true)
            {
                Action action;
                lock (queue)
                {
                    if (queue.Count == 0)
                    {
                        return;
                    }
                    action = queue.Dequeue();
                }
                Run(action);
            }
        }

        private void Loop()
        {
            while (true)
            {
                Action action;
                lock (queue)
                {
                    while (queue.Count == 0)
                    {
                        Monitor.Wait(queue);
                    }
                    action = queue.Dequeue();
                }
                Run(action);
            }
        }

        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }
    }
}
