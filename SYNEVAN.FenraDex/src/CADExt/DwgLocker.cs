/*
 * Holds an AutoCAD document lock for one drawing and hands out per-file monitor objects for code
 * that must serialize its work on a drawing. Each instance takes the document's lock in Initialize
 * and gives it back in Dispose. Dispose is called either by the owner or by a Windows Forms timer
 * when a positive timeout is given. A static list of document names, guarded by objLock, lets only
 * one instance hold a given document at a time; later instances for the same name stay empty. The
 * static GetGlobalLocker overloads reduce each input to a file path and map that path to one
 * shared monitor object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using System.Windows.Forms;

namespace SYNEVAN.FenraDex.CADExt
{
    public class DwgLocker : IDisposable
    {
        private Autodesk.AutoCAD.ApplicationServices.Document doc;
        private Autodesk.AutoCAD.ApplicationServices.DocumentLock docLock;
        private Timer timer;
        /// <summary>
        /// Guards lockList and each instance's take and release steps, so Initialize and Dispose
        /// running on different threads see a consistent list.
        /// </summary>
        private static Object objLock = new object();
        /// <summary>
        /// Names of documents currently held by some instance; a name is added in Initialize and
        /// removed in Dispose.
        /// </summary>
        private static List<string> lockList = new List<string>();
        /// <summary>
        /// Fallback monitor returned whenever no file path is known, so all such callers serialize
        /// against each other.
        /// </summary>
        private static Object docLockObj = new object();
        private static Object docLockCreate = new object();
        /// <summary>
        /// One monitor per path string, created on first request and not removed anywhere in this
        /// class. Keys compare with the default ordinal comparer, so paths that differ only in
        /// letter case get separate monitors.
        /// </summary>
        private static Dictionary<string, Object> docLockDictionary = new Dictionary<string, object>();

        public DwgLocker(string dwgFilePath)
            : this(dwgFilePath, -1)
        {
        }

        /// <summary>
        /// A timeout of zero or less, which is what the one-argument constructors pass, means the
        /// lock is held until Dispose is called.
        /// </summary>
        public DwgLocker(string dwgFilePath, int timeout_seconds)
            : base()
        {
            doc = null;
            docLock = null;

            Autodesk.AutoCAD.ApplicationServices.Document acadDoc = DwgHelper.GetArxDocument(dwgFilePath);

            Initialize(acadDoc, timeout_seconds);
        }

        public DwgLocker(Autodesk.AutoCAD.ApplicationServices.Document arxDoc)
            : this(arxDoc, -1)
        {
        }

        public DwgLocker(Autodesk.AutoCAD.ApplicationServices.Document arxDoc, int timeout_seconds)
            : base() 
        {
            // A constructor that takes Document object as the input argument.  
            doc = null;
            docLock = null;

            Initialize(arxDoc, timeout_seconds);
        }

        private void Initialize(Autodesk.AutoCAD.ApplicationServices.Document acadDoc, int timeout_seconds)
        {
            bool access = true;

            // Lock document
            if (access)
            {
                lock (objLock)
                {
                    if (acadDoc == null)
                    {
                        return;
                    }

                    // A document already held by another instance is left alone: this instance
                    // keeps doc and docLock null, so its Document property returns null and its
                    // Dispose returns at once.
                    if (lockList.Contains(acadDoc.Name))
                    {
                        return;
                    }

                    lockList.Add(acadDoc.Name);

                    doc = acadDoc;
                    // The name is recorded before the lock is taken, and Dispose later removes it
                    // by doc.Name.
                    docLock = acadDoc.LockDocument();

                    // set timeout to release document lock if  timeout_seconds is positive
                    if (timeout_seconds > 0)
                    {
                        // A Windows Forms timer raises Tick through the message loop of the thread
                        // that created it, so the timed release runs on that thread; for example,
                        // timeout_seconds 30 gives an Interval of 30000 ms.
                        timer = new System.Windows.Forms.Timer();
                        timer.Interval = timeout_seconds * 1000;
                        timer.Tick += new EventHandler(T_Tick);
                        timer.Start();
                    }
                }
            }
        }

        private void T_Tick(object sender, EventArgs e)
        {
            Dispose();
        }

        public Autodesk.AutoCAD.ApplicationServices.Document Document
        {
            get { return doc; }
        }

        public Autodesk.AutoCAD.ApplicationServices.DocumentLock DocumentLock
        {
            get { return docLock; }
        }

        #region IDisposable Members

        /// <summary>
        /// Releases in this order: the name from the shared list, then the timer so it cannot fire
        /// again, then the document lock.
        /// </summary>
        public void Dispose()
        {
            lock (objLock)
            {
                if (doc == null)
                {
                    return;
                }

                lockList.Remove(doc.Name);

                if (timer != null)
                {
                    timer.Stop();
                    timer.Dispose();
                    timer = null;
                }

                if (docLock != null)
                {
                    // Disposing the lock is tried up to five times, with count running from 1 to
                    // 5. Exceptions from earlier attempts are ignored and retried; an exception on
                    // the fifth attempt is logged and ends the loop, leaving docLock set.
                    int max = 5;
                    int count = 0;
                    while (docLock != null && count <= max)
                    {
                        try
                        {
                            count++;
                            docLock.Dispose();
                            docLock = null;
                        }
                        catch (System.Exception ex)
                        {
                            if (count >= max)
                            {
                                Log.Write(ex);
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method returns a lock object associated with a AutoCAD dwg file.  
        /// For the same dwg document, the lock object
        /// remains the same but different from the lock objects for other dwg files.
        /// </summary>
        /// <param name="dbObj"></param>
        /// <returns></returns>
        public static object GetGlobalLocker(Autodesk.AutoCAD.DatabaseServices.DBObject dbObj)
        {
            // A missing object, or an object with no database, falls back to the shared fallback
            // monitor.
            if (dbObj == null || dbObj.Database == null)
            {
                return DwgLocker.GetGlobalLocker();
            }

            return DwgLocker.GetGlobalLocker(dbObj.Database.Filename);
        }

        public static object GetGlobalLocker(Autodesk.AutoCAD.Interop.AcadDocument acadDoc)
        {
            if (acadDoc == null)
            {
                return DwgLocker.GetGlobalLocker();
            }

            return DwgLocker.GetGlobalLocker(acadDoc.FullName); 
        }

        public static object GetGlobalLocker(Autodesk.AutoCAD.ApplicationServices.Document arxDoc)
        {
            if (arxDoc == null)
            {
                return DwgLocker.GetGlobalLocker();
            }

            return DwgLocker.GetGlobalLocker(arxDoc.Name);
        }

        public static object GetGlobalLocker(Autodesk.AutoCAD.DatabaseServices.Database db)
        {
            if (db == null)
            {
                return DwgLocker.GetGlobalLocker();
            }
            else
            {
                return DwgLocker.GetGlobalLocker(db.Filename);
            }
        }

        /// <summary>
        /// This method returns a lock object associated with a file.  For the same file, the lock object
        /// remains the same but different from the lock objects for other files.
        /// </summary>
        /// <param name="dwgFilePath"></param>
        /// <returns></returns>
        public static object GetGlobalLocker(string dwgFilePath)
        {
            // Null or empty paths share the fallback monitor rather than getting a dictionary
            // entry.
            if (string.IsNullOrEmpty(dwgFilePath))
            {
                return DwgLocker.GetGlobalLocker();
            }

            // docLockCreate makes the check and the insert one step, so two threads asking for the
            // same new path receive the same object.
            lock (docLockCreate)
            {
                if (!docLockDictionary.ContainsKey(dwgFilePath))
                {
                    docLockDictionary[dwgFilePath] = new object();
                }

                return docLockDictionary[dwgFilePath];
            }
        }

        /// <summary>
        /// This is a global DWG lock that locks all dwg files from being modified.  This method
        /// can be run in both non CAD and CAD threads.
        /// </summary>
        /// <returns></returns>
        public static object GetGlobalLocker()
        {
            // The same object is returned to every caller, because the field is only assigned in
            // its initializer.
            return docLockObj;
        }

        #endregion
    }
}
