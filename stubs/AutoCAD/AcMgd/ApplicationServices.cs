// Stand-in for the CAD host's managed API (Autodesk.AutoCAD.ApplicationServices): the application (system
// variables, dialogs, events), the document manager (open / new from template / activate / save / close) and
// documents with their events. The host window (acad.exe) shows them; see Autodesk.AutoCAD.Internal.HostServices.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public delegate void CommandEventHandler(object sender, CommandEventArgs e);
    public delegate void DocumentBeginCloseEventHandler(object sender, DocumentBeginCloseEventArgs e);
    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);
    public delegate void DocumentDestroyedEventHandler(object sender, DocumentDestroyedEventArgs e);
    public delegate void DocumentLockModeChangedEventHandler(object sender, DocumentLockModeChangedEventArgs e);
    public delegate void SystemVariableChangedEventHandler(object sender, SystemVariableChangedEventArgs e);

    public class CommandEventArgs : EventArgs
    {
        internal CommandEventArgs(string name) { GlobalCommandName = name; }

        public string GlobalCommandName { get; private set; }
    }

    public class DocumentBeginCloseEventArgs : EventArgs
    {
        internal bool Vetoed { get; private set; }

        public void Veto() { Vetoed = true; }
    }

    public class DocumentCollectionEventArgs : EventArgs
    {
        internal DocumentCollectionEventArgs(Document doc) { Document = doc; }

        public Document Document { get; private set; }
    }

    public class DocumentDestroyedEventArgs : EventArgs
    {
        internal DocumentDestroyedEventArgs(string fileName) { FileName = fileName; }

        public string FileName { get; private set; }
    }

    public class DocumentLockModeChangedEventArgs : EventArgs
    {
        internal DocumentLockModeChangedEventArgs(Document doc, string command)
        {
            Document = doc;
            GlobalCommandName = command;
        }

        public Document Document { get; private set; }

        public string GlobalCommandName { get; private set; }

        internal bool Vetoed { get; private set; }

        /// <summary>Stops the command that wanted the lock.</summary>
        public void Veto() { Vetoed = true; }
    }

    public class SystemVariableChangedEventArgs : EventArgs
    {
        internal SystemVariableChangedEventArgs(string name, bool changed)
        {
            Name = name;
            Changed = changed;
        }

        public string Name { get; private set; }
        public bool Changed { get; private set; }
    }

    public sealed class DocumentLock : IDisposable
    {
        private Document m_doc;

        internal DocumentLock(Document doc)
        {
            m_doc = doc;
            doc.m_locks++;
        }

        public void Dispose()
        {
            if (m_doc == null) return;
            m_doc.m_locks--;
            m_doc = null;
        }
    }

    public sealed class Document
    {
        internal int m_locks;
        internal bool m_modified;
        internal Geometry.Point2d m_viewCenter;
        internal double m_viewHeight, m_viewWidth;
        internal List<ObjectId> m_implied = new List<ObjectId>();
        private object m_acadDocument;

        internal Document(Database db, string name, bool readOnly)
        {
            Database = db;
            Name = name;
            IsReadOnly = readOnly;
            Editor = new Editor(this);
            db.Modified += (s, e) => m_modified = true;
        }

        public Database Database { get; private set; }

        public Editor Editor { get; private set; }

        /// <summary>The drawing's full path (a new, unsaved drawing: DrawingN.dwg).</summary>
        public string Name { get; internal set; }

        public bool IsReadOnly { get; private set; }

        internal bool IsModified { get { return m_modified; } }

        /// <summary>The COM document (Autodesk.AutoCAD.Interop.AcadDocument) of this drawing.</summary>
        internal object AcadDocument
        {
            get
            {
                if (m_acadDocument == null) m_acadDocument = Interop.ComFactory.Document(this);
                return m_acadDocument;
            }
        }

        public event DocumentBeginCloseEventHandler BeginDocumentClose;
        public event CommandEventHandler CommandWillStart;
        public event CommandEventHandler CommandEnded;

        public DocumentLock LockDocument() { return new DocumentLock(this); }

        /// <summary>Runs the text as if typed on the command line (after the running command, if any).</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            if (activate) Application.DocumentManager.MdiActiveDocument = this;
            Core.CommandLine.Execute(this, command);
        }

        internal bool RaiseBeginClose()
        {
            var h = BeginDocumentClose;
            if (h == null) return true;
            var e = new DocumentBeginCloseEventArgs();
            h(this, e);
            return !e.Vetoed;
        }

        /// <summary>Raises CommandWillStart (starting) or CommandEnded.</summary>
        internal void RaiseCommand(string name, bool starting)
        {
            var h = starting ? CommandWillStart : CommandEnded;
            if (h != null) h(this, new CommandEventArgs(name));
        }

        /// <summary>A drawing is named by its full path as the caller gave it (on the host's own system a full path is
        /// in the system's own form), so that the caller finds the drawing by the path it opened it with.</summary>
        internal static string NameOf(string given, string full) { return Path.IsPathRooted(given) ? given : full; }

        /// <summary>Writes the drawing to its file (or to fileName) and marks it saved.</summary>
        internal void Save(string fileName)
        {
            if (IsReadOnly && (fileName == null || string.Equals(fileName, Name, StringComparison.OrdinalIgnoreCase)))
                throw new Runtime.Exception(Runtime.ErrorStatus.NotOpenForWrite, "drawing is read-only");
            string target = fileName ?? Name;
            // A save keeps the file's format.
            Database.SaveAs(target, string.IsNullOrEmpty(Database.m_version) ? DwgVersion.Current : (DwgVersion)Enum.Parse(typeof(DwgVersion), Database.m_version));
            Name = NameOf(target, Database.Filename);
            m_modified = false;
            Application.DocumentManager.OnChanged();
        }
    }

    public sealed class DocumentCollection : IEnumerable
    {
        private readonly List<Document> m_docs = new List<Document>();
        private Document m_active;
        private int m_newCount;

        internal DocumentCollection() { }

        public int Count { get { return m_docs.Count; } }

        public Document MdiActiveDocument
        {
            get { return m_active; }
            set
            {
                if (value == null || !m_docs.Contains(value) || m_active == value) return;
                m_active = value;
                OnChanged();
            }
        }

        public event DocumentCollectionEventHandler DocumentCreated;
        public event DocumentDestroyedEventHandler DocumentDestroyed;
        public event DocumentLockModeChangedEventHandler DocumentLockModeChanged;

        /// <summary>Raised for the host when documents are added, closed, activated or saved.</summary>
        internal event EventHandler Changed;

        internal IList<Document> Documents { get { return m_docs; } }

        public IEnumerator GetEnumerator() { return m_docs.ToList().GetEnumerator(); }

        internal void OnChanged()
        {
            var h = Changed;
            if (h != null) h(this, EventArgs.Empty);
        }

        /// <summary>Opens a drawing file (one already open is activated).</summary>
        internal Document Open(string fileName, bool readOnly)
        {
            string full = Path.GetFullPath(fileName);
            var open = m_docs.FirstOrDefault(d => string.Equals(Path.GetFullPath(d.Name), full, StringComparison.OrdinalIgnoreCase));
            if (open != null) { MdiActiveDocument = open; return open; }
            var db = new Database(false, false);
            db.ReadDwgFile(full, FileShare.ReadWrite, true, null);
            return Add(new Document(db, Document.NameOf(fileName, full), readOnly));
        }

        /// <summary>A new drawing: a copy of the template (when it can be read), named DrawingN.dwg.</summary>
        internal Document New(string templateFileName, string name = null)
        {
            var db = new Database(true, false);
            if (!string.IsNullOrEmpty(templateFileName)) db.ReadTemplate(templateFileName);
            name = name ?? Path.Combine(Directory.GetCurrentDirectory(), "Drawing" + (++m_newCount) + ".dwg");
            db.SetFilename(string.Empty);
            return Add(new Document(db, name, false));
        }

        private Document Add(Document doc)
        {
            m_docs.Add(doc);
            doc.m_modified = false;
            var h = DocumentCreated;
            if (h != null) h(this, new DocumentCollectionEventArgs(doc));
            m_active = null;
            MdiActiveDocument = doc;
            return doc;
        }

        /// <summary>Closes a drawing (saving first when asked); false when a BeginDocumentClose handler vetoed.</summary>
        internal bool Close(Document doc, bool save, string fileName)
        {
            if (!m_docs.Contains(doc)) return true;
            if (!doc.RaiseBeginClose()) return false;
            if (save) doc.Save(fileName);
            m_docs.Remove(doc);
            if (m_active == doc) { m_active = null; if (m_docs.Count > 0) MdiActiveDocument = m_docs[m_docs.Count - 1]; }
            doc.Database.Dispose();
            var h = DocumentDestroyed;
            if (h != null) h(this, new DocumentDestroyedEventArgs(doc.Name));
            OnChanged();
            return true;
        }

        /// <summary>Asks for the lock a command needs; false when a handler vetoed the command.</summary>
        internal bool RaiseLockModeChanged(Document doc, string command)
        {
            var h = DocumentLockModeChanged;
            if (h == null) return true;
            var e = new DocumentLockModeChangedEventArgs(doc, command);
            h(this, e);
            return !e.Vetoed;
        }
    }

    public static class DocumentCollectionExtension
    {
        /// <summary>Creates a new drawing from a template file and makes it active.</summary>
        public static Document Add(this DocumentCollection docCol, string templateFileName)
        {
            return docCol.New(templateFileName);
        }
    }

    public static class Application
    {
        private static readonly DocumentCollection s_Docs = new DocumentCollection();
        private static object s_AcadApplication;

        /// <summary>
        /// Only these names plus CTAB, TILEMODE, DBMOD, DWGNAME and DWGPREFIX exist in this stub,
        /// and any other name throws, while AutoCAD has many more system variables (OSMODE, for
        /// one). ACADVER here is a fixed text, not the running release.
        /// </summary>
        private static readonly Dictionary<string, object> s_Vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "BACKGROUNDPLOT", (short)0 }, { "CMDECHO", (short)1 }, { "FILEDIA", (short)1 }, { "FRAME", (short)3 },
            { "MIRRTEXT", (short)0 }, { "PICKFIRST", (short)1 }, { "LWDISPLAY", (short)0 }, { "MENUBAR", (short)1 },
            { "DIMSCALE", 1.0 }, { "ACADVER", "18.0s (stand-in)" }
        };

        public static DocumentCollection DocumentManager { get { return s_Docs; } }

        /// <summary>The host's main window.</summary>
        public static Windows.Window MainWindow
        {
            get { return HostServices.MainForm == null ? null : new Windows.Window(HostServices.MainForm); }
        }

        /// <summary>The COM application object (Autodesk.AutoCAD.Interop.AcadApplication).</summary>
        public static object AcadApplication
        {
            get
            {
                if (s_AcadApplication == null) s_AcadApplication = Interop.ComFactory.App();
                return s_AcadApplication;
            }
        }

        public static event SystemVariableChangedEventHandler SystemVariableChanged;

        /// <summary>Raised when the host is about to quit.</summary>
        public static event EventHandler BeginQuit;

        internal static void RaiseBeginQuit()
        {
            var h = BeginQuit;
            if (h != null) h(null, EventArgs.Empty);
        }

        internal static IEnumerable<string> SystemVariableNames
        {
            get { return s_Vars.Keys.Concat(new[] { "CTAB", "TILEMODE", "DBMOD", "DWGNAME", "DWGPREFIX" }); }
        }

        public static object GetSystemVariable(string name)
        {
            var doc = s_Docs.MdiActiveDocument;
            switch ((name ?? string.Empty).ToUpperInvariant())
            {
                case "CTAB":
                    return doc == null ? Database.ModelLayoutName : doc.Database.CurrentLayoutName;
                case "TILEMODE":
                    return (short)(doc == null || doc.Database.CurrentLayoutName == Database.ModelLayoutName ? 1 : 0);
                case "DBMOD":
                    return (short)(doc != null && doc.IsModified ? 1 : 0);
                case "DWGNAME":
                    return doc == null ? string.Empty : Path.GetFileName(doc.Name);
                case "DWGPREFIX":
                    return doc == null ? string.Empty : (Path.GetDirectoryName(doc.Name) ?? string.Empty) + Path.DirectorySeparatorChar;
            }
            object v;
            if (s_Vars.TryGetValue(name ?? string.Empty, out v)) return v;
            throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "unknown system variable " + name);
        }

        public static void SetSystemVariable(string name, object value)
        {
            var doc = s_Docs.MdiActiveDocument;
            string key = (name ?? string.Empty).ToUpperInvariant();
            object old = GetSystemVariable(key);
            if (key == "CTAB" || key == "TILEMODE")
            {
                if (doc == null) throw new Runtime.Exception(Runtime.ErrorStatus.NoDocument);
                string layout = key == "CTAB" ? Convert.ToString(value)
                    : Convert.ToInt32(value) != 0 ? Database.ModelLayoutName
                    : doc.Database.Layouts.Where(l => !l.ModelType).OrderBy(l => l.TabOrder).Select(l => l.LayoutName).FirstOrDefault() ?? Database.ModelLayoutName;
                doc.Database.CurrentLayoutName = layout;
            }
            else if (key == "DBMOD" || key == "DWGNAME" || key == "DWGPREFIX" || key == "ACADVER")
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable, name + " is read-only");
            }
            else
            {
                s_Vars[key] = old is short ? (object)Convert.ToInt16(value) : old is double ? (object)Convert.ToDouble(value) : value;
            }
            var h = SystemVariableChanged;
            if (h != null) h(null, new SystemVariableChangedEventArgs(key, !Equals(old, GetSystemVariable(key))));
            s_Docs.OnChanged();
        }

        public static DialogResult ShowModalDialog(Form formToShow)
        {
            return ShowModalDialog(HostServices.MainForm, formToShow);
        }

        public static DialogResult ShowModalDialog(IWin32Window owner, Form formToShow)
        {
            return owner == null ? formToShow.ShowDialog() : formToShow.ShowDialog(owner);
        }

        public static void ShowModelessDialog(Form formToShow)
        {
            ShowModelessDialog(HostServices.MainForm, formToShow);
        }

        public static void ShowModelessDialog(IWin32Window owner, Form formToShow)
        {
            if (owner == null) formToShow.Show(); else formToShow.Show(owner);
        }

        /// <summary>Redraws the host's listing of the drawings.</summary>
        public static void UpdateScreen()
        {
            // In this stub it only raises the document collection's Changed event, whereas
            // AutoCAD's UpdateScreen refreshes its drawing display.
            s_Docs.OnChanged();
        }
    }
}
