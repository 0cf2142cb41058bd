using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Xunit.Abstractions;

[assembly: TestCollectionOrderer("FenraDex.Tests.HostCollectionLast", "FenraDex.Tests")]

namespace FenraDex.Tests
{
    /// <summary>
    /// The plug-in's sign-in registers its IPC service (CADService) in this process for good, as well-known service
    /// types can't be unregistered: the host's tests run after the browser's, which serves its own CADService.
    /// </summary>
    public class HostCollectionLast : ITestCollectionOrderer
    {
        public System.Collections.Generic.IEnumerable<ITestCollection> OrderTestCollections(System.Collections.Generic.IEnumerable<ITestCollection> collections)
        {
            return collections.OrderBy(c => c.DisplayName == "host" ? 1 : 0);
        }
    }

    /// <summary>
    /// Runs the CAD host stand-in (acad.exe) in this process on its own UI thread, with the plug-in
    /// bin/SYNEVAN.FenraDex.dll loaded as the host loads it, against the server replacement on the port that the
    /// plug-in's settings name (8765). Closing the host calls the plug-in's Terminate.
    /// </summary>
    public sealed class HostFixture : IDisposable
    {
        private readonly StringWriter errors = new StringWriter();
        private readonly Thread thread;

        public HostFixture()
        {
            // The browser's tests leave CADService's IPC client channel, which holds Mono's one IPC channel name ("unix"):
            // it gives way to the plug-in's server channel.
            foreach (var channel in ChannelServices.RegisteredChannels.OfType<IpcClientChannel>().ToArray()) ChannelServices.UnregisterChannel(channel);
            Server = new ServerFixture(8765);
            string dll = Path.Combine(ServerFixture.RepoRoot, "bin", "SYNEVAN.FenraDex.dll");
            MethodInfo main = Assembly.Load("acad").EntryPoint;
            thread = new Thread(() =>
            {
                try { main.Invoke(null, new object[] { new[] { dll } }); }
                catch (Exception ex) { errors.WriteLine(ex); }
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            MainForm = WaitFor(() => OpenForm(f => f.GetType().FullName == "AcadHost.MainForm"), "the host's window");
            // Initialize says in a message box that the Xdelta3 helper program is missing (not in the tree).
            CloseMessageBox();
            WaitFor(() => Output.Contains(".Initialize done"), "Initialize");
            // Mono's X11 driver and libgdiplus now and then crash the process, or stop the host's UI thread for good, under
            // the plug-in's progress windows, each of which runs its own UI thread: the jobs run here with them off, by the
            // plug-in's own switch (Progress.s_Disable, which FrmOneKeyBringup sets for its runs).
            Assembly.Load("SYNEVAN.FenraDex").GetType("SYNEVAN.FenraDex.Progress", true).GetField("s_Disable").SetValue(null, true);
        }

        public ServerFixture Server { get; private set; }

        public Form MainForm { get; private set; }

        /// <summary>What the host wrote to its command line so far.</summary>
        public string Output
        {
            get
            {
                var history = (TextBox)MainForm.GetType().GetField("m_history", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(MainForm);
                return OnUi(() => history.Text) + errors;
            }
        }

        /// <summary>Types a command on the host's command line; it runs on the host's UI thread.</summary>
        public void Command(string text)
        {
            MethodInfo run = MainForm.GetType().GetMethod("RunCommand", BindingFlags.NonPublic | BindingFlags.Instance);
            MainForm.BeginInvoke((Action)(() => run.Invoke(MainForm, new object[] { text })));
        }

        /// <summary>Signs in as FrmLogin does: the channel's address, then WebService.CheckAccount with the seed's account.</summary>
        public void SignIn()
        {
            const BindingFlags any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static;
            Type ws = AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == "SYNEVAN.FenraDex").GetType("SYNEVAN.FenraDex.WebService", true);
            ws.GetField("s_Url", any).SetValue(null, Server.BaseUrl);
            var args = new object[] { "admin", "admin123", "5a1f3c2e-7d44-4b0a-9e61-2c8d0f4b7a10", null };
            Assert.True(OnUi(() => (bool)ws.GetMethod("CheckAccount", any).Invoke(null, args)), (string)args[3]);
        }

        /// <summary>Starts an action on the host's UI thread without waiting (it may open a modal window).</summary>
        public void Post(Action action)
        {
            MainForm.BeginInvoke(action);
        }

        /// <summary>Runs an action on the host's UI thread.</summary>
        public T OnUi<T>(Func<T> action)
        {
            return (T)MainForm.Invoke(action);
        }

        public static Form OpenForm(Func<Form, bool> match)
        {
            // The host's UI thread may open or close a form while this thread copies the list: then it is copied again.
            while (true)
            {
                try { return Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(match); }
                catch (InvalidOperationException) { }
            }
        }

        /// <summary>Closes the next message box and returns its text.</summary>
        public string CloseMessageBox()
        {
            Form box = WaitFor(() => OpenForm(f => f.GetType().Name == "MessageBoxForm"), "a message box; the host wrote: " + Output + "; forms: " + string.Join(",", Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name + ":" + f.Visible)) + "; thread " + thread.ThreadState);
            return OnUi(() =>
            {
                string text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                box.Close();
                return text;
            });
        }

        public static T WaitFor<T>(Func<T> probe, string what) where T : class
        {
            Stopwatch watch = Stopwatch.StartNew();
            T found;
            while ((found = probe()) == null)
            {
                // Long enough for the host's UI thread to work off a burst of X events under a loaded X server.
                if (watch.Elapsed > TimeSpan.FromSeconds(90))
                {
                    throw new TimeoutException("waited in vain for " + what);
                }
                Thread.Sleep(50);
            }
            return found;
        }

        public static void WaitFor(Func<bool> probe, string what)
        {
            WaitFor(() => probe() ? "" : null, what);
        }

        public void Dispose()
        {
            if (MainForm.IsHandleCreated)
            {
                MainForm.BeginInvoke((Action)MainForm.Close);
                thread.Join(TimeSpan.FromSeconds(20));
            }
            Server.Dispose();
        }
    }
}
