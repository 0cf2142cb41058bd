// Stand-in for the CAD host's command processor (Autodesk.AutoCAD.ApplicationServices.Core) and the hooks the
// host window sets (Autodesk.AutoCAD.Internal.HostServices). Input (typed, sent by SendCommand /
// SendStringToExecute, or from a menu macro) is split at spaces and line ends; the first word names a command,
// the following words answer its prompts. A command runs with the document events around it: lock mode changed
// (a handler may veto), command will start, command ended (not raised when the command failed).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.Internal
{
    /// <summary>What the host window gives the API: its form, prompt input, messages, docking.</summary>
    public static class HostServices
    {
        /// <summary>The host's main window.</summary>
        public static Form MainForm { get; set; }

        /// <summary>Asks the user (shows the prompt, waits for the typed line); null when cancelled (Esc).</summary>
        public static Func<string, string> Prompt { get; set; }

        /// <summary>Shows text on the host's command line history.</summary>
        public static Action<string> Message { get; set; }

        /// <summary>Called with each new palette set so that the host docks it.</summary>
        public static Action<Windows.PaletteSet> DockPaletteSet { get; set; }

        /// <summary>Called when the COM menus or toolbars change so that the host rebuilds them.</summary>
        public static Action MenusChanged { get; set; }

        internal static void Write(string text)
        {
            var m = Message;
            if (m != null) m(text); else Console.Write(text);
        }

        internal static void OnMenusChanged()
        {
            var m = MenusChanged;
            if (m != null) m();
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class CommandLine
    {
        private static readonly Dictionary<string, Action> s_Commands = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
        private static readonly Queue<string> s_Input = new Queue<string>();
        private static bool s_Running;

        public static IEnumerable<string> CommandNames { get { return s_Commands.Keys.OrderBy(k => k); } }

        public static void Register(string name, Action action) { s_Commands[name] = action; }

        /// <summary>True while a command waits for input.</summary>
        public static bool IsBusy { get { return s_Running; } }

        private static string Clean(string word) { return word.TrimStart('.', '_', '-', '\'').Trim(); }

        internal static IEnumerable<string> Split(string text)
        {
            var sb = new StringBuilder();
            bool pending = false;
            foreach (char c in text ?? string.Empty)
            {
                if (c == ' ' || c == '\n' || c == '\r' || c == ';')
                {
                    if (pending || c != ' ') { yield return sb.ToString(); sb.Clear(); pending = false; }
                    continue;
                }
                sb.Append(c);
                pending = true;
            }
            if (pending) yield return sb.ToString();
        }

        /// <summary>Queues the input; when no command runs, runs the commands it names.</summary>
        public static void Execute(Document doc, string text)
        {
            if (text != null && text.StartsWith("^C^C")) text = text.Substring(4);
            foreach (var w in Split(text)) s_Input.Enqueue(w);
            if (s_Running) return;
            while (s_Input.Count > 0)
            {
                string word = s_Input.Dequeue();
                if (word.Length == 0) continue;
                Run(Application.DocumentManager.MdiActiveDocument ?? doc, word);
            }
        }

        private static void Run(Document doc, string word)
        {
            string name = Clean(word).ToUpperInvariant();
            Action action;
            if (!s_Commands.TryGetValue(name, out action))
            {
                if (Application.SystemVariableNames.Contains(name, StringComparer.OrdinalIgnoreCase))
                {
                    action = () => SetVariable(name);
                }
                else
                {
                    HostServices.Write("Unknown command \"" + word + "\".\n");
                    return;
                }
            }
            if (doc != null && !Application.DocumentManager.RaiseLockModeChanged(doc, name))
            {
                HostServices.Write("*Cancel*\n");
                return;
            }
            s_Running = true;
            bool cancelled = false;
            try
            {
                if (doc != null) doc.RaiseCommand(name, true);
                action();
            }
            catch (System.Exception ex)
            {
                cancelled = true;
                var inner = ex is System.Reflection.TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                HostServices.Write(name + ": " + inner.GetType().Name + ": " + inner.Message + "\n");
            }
            finally
            {
                s_Running = false;
            }
            if (!cancelled && doc != null && Application.DocumentManager.Documents.Contains(doc)) doc.RaiseCommand(name, false);
            Application.UpdateScreen();
        }

        private static void SetVariable(string name)
        {
            string value = Ask("Enter new value for " + name + " <" + Application.GetSystemVariable(name) + ">: ", false);
            if (string.IsNullOrEmpty(value)) return;
            Application.SetSystemVariable(name, value);
        }

        /// <summary>
        /// The next answer: a queued word, else what the user types (whole line when spaces are allowed); null on Esc.
        /// </summary>
        internal static string Ask(string message, bool allowSpaces)
        {
            if (s_Input.Count > 0)
            {
                string w = s_Input.Dequeue();
                HostServices.Write(message + w + "\n");
                return w;
            }
            var prompt = HostServices.Prompt;
            if (prompt == null) return null;
            string answer = prompt(message);
            if (answer == null) return null;
            if (!allowSpaces)
            {
                var words = Split(answer).ToList();
                if (words.Count == 0) return string.Empty;
                foreach (var rest in words.Skip(1)) s_Input.Enqueue(rest);
                return words[0];
            }
            return answer;
        }
    }
}
