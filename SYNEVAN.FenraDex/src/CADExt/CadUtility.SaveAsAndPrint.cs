/*
 * Drives AutoCAD-side workflows for printing, collecting layer text and filling in a Save As
 * dialog. Print shows a modal print form and hooks its closing and after-print events. Those
 * handlers close extra drawings and pass the print parameters to a new BIM session.
 * GetUtilityString subscribes a handler to CadApp.EventHandler only while a multi-cut pass raises
 * it for database objects, then joins the matching text. SetSavesAsCheckBox runs on a thread-pool
 * thread: it finds the Save As window by its title and drives its controls through window
 * messages, then can wait for the saved file before invoking a callback on the panel's thread.
 */
using System;
using System.Linq;
using System.Text;
using SYNEVAN.FenraDex.CADExt.Forms;
using SYNEVAN.FenraDex;
using SYNEVAN.FenraDex.Model;
using System.Windows.Forms;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Internal;
using System.Threading;
using System.IO;
using Newtonsoft.Json;
using System.ComponentModel;
using CommandEndTransactionHandler = SYNEVAN.FenraDex.CADExt.DwgHelper.AfterGetEntityRecord;

namespace SYNEVAN.FenraDex.CADExt
{
    public static partial class CadUtility
    {
        public static void Print(CadApp cadApp)
        {
            // When cadApp.IsValid is false nothing happens; exceptions thrown while building or
            // showing the form are logged and shown to the user.
            if (cadApp.IsValid)
            {
                try
                {
                    FrmPrint frmPrint = new FrmPrint(cadApp);

                    frmPrint.FormClosing += new FormClosingEventHandler((ss, ee) => {
                        try
                        {
                            if (frmPrint.DwgFilePaths != null && frmPrint.DwgFilePaths.Length > 0)
                            {
                                // Files in NeedCloseFiles are closed only when the form reports
                                // more than one drawing path; with one path or none they stay
                                // open.
                                if (frmPrint.DwgFilePaths.Length > 1)
                                {
                                    foreach (string fn in frmPrint.NeedCloseFiles)
                                    {
                                        CadUtility.Close(fn);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Write(ex);
                        }
                    });

                    // AfterPrint is separate from closing, so the session is updated only for a
                    // finished print that produced PrintParams.
                    frmPrint.AfterPrint += new EventHandler((ss, ee) =>
                    {
                        try
                        {
                            if (frmPrint.PrintParams != null)
                            {
                                // The form's title text is stored under the print file name key
                                // before the parameters are handed to the session.
                                frmPrint.PrintParams[Constants.Keys.PrintFileName] = frmPrint.Text;

                                BIMSession currentSession = BIMSession.Create();
                                currentSession.DoAfterPrint(frmPrint.PrintParams);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Write(ex);
                            BIMHelper.ShowMessage("更新打印流程失败：" + ex.Message);
                        }
                    });

                    frmPrint.StartPosition = FormStartPosition.CenterParent;
                    // ShowDialog blocks until the form closes, so both handlers above have to be
                    // attached before this call for them to run.
                    frmPrint.ShowDialog(CadApp.AcadMainWindow);
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    BIMHelper.ShowMessage(ex.Message);
                }
            }
        }

        public static string GetUtilityString(string layerName)
        {
            StringBuilder result = new StringBuilder();

            // Collects the text of MText and DBText objects whose layer equals layerName, ignoring
            // case; other object types and layers leave text null.
            CommandEndTransactionHandler eventHandler = new CommandEndTransactionHandler((DwgTransaction t, BlockTable bt, BlockTableRecord br, DBObject dbObj, string spn, CancelEventArgs args) =>
            {
                string text = null;
                if (dbObj is MText)
                {
                    MText mText = dbObj as MText;
                    if (layerName.Equals(mText.Layer, StringComparison.OrdinalIgnoreCase))
                    {
                        text = DwgHelper.GetMTextText(mText);
                    }
                }
                else if (dbObj is DBText)
                {
                    DBText dbText = dbObj as DBText;
                    if (layerName.Equals(dbText.Layer, StringComparison.OrdinalIgnoreCase))
                    {
                        text = dbText.TextString;
                    }
                }

                // Null or empty text is skipped, and the full-width comma is added only once the
                // result already holds something; e.g. matches "A" then "B" give "A，B", and no
                // match gives an empty string.
                if (!string.IsNullOrEmpty(text))
                {
                    text = DwgHelper.ResetText(text);
                    if (result.Length > 0)
                    {
                        result.Append("，");
                    }
                    result.Append(text);
                }
            });
            // The handler collects only while ExecMultiCut runs and is removed right after, so
            // later entity events do not append to this result.
            CadApp.EventHandler += eventHandler;

            CurrentBuildCadData.ExecMultiCut();

            CadApp.EventHandler -= eventHandler;

            return result.ToString();
        }

        public static void SetSavesAsCheckBox(SYNEVAN.FenraDex.Forms.BIMDesignPanel bdp = null, MethodInvoker doComplated = null)
        {
            string s_tz_saveas_title_1 = "另存为";
            // The path is read once on the calling thread and captured by the worker, which uses
            // it both as the dialog's file name and as the file to wait for.
            string saveFilePath = CadApp.GetProperty("FilePath");

            // Queued to the thread pool so the caller returns at once while the dialog is still
            // opening.
            ThreadPool.QueueUserWorkItem(new WaitCallback((state1) =>
            {
                try
                {
                    int count = 0;
                    int icount = 10;
                    int iTimeInterval = 1000;
                    while (true)
                    {
                        // count runs from 1 to 10 with a 500 ms sleep each time, so the window is
                        // searched for about five seconds before the worker stops without any
                        // message.
                        if (++count > icount) break;

                        Thread.Sleep(iTimeInterval / 2);

                        IntPtr h_my_1 = BIMHelper.FindWindow(null, s_tz_saveas_title_1);
                        if (h_my_1 == IntPtr.Zero)
                        {
                            // A second lookup is made straight away; if it finds the window, the
                            // loop ends without filling in the dialog.
                            h_my_1 = BIMHelper.FindWindow(null, s_tz_saveas_title_1);
                            if (h_my_1 == IntPtr.Zero)
                            {
                                continue;
                            }
                            break;
                        }

                        Thread.Sleep(500);

                        BIMHelper.SetForegroundWindow(h_my_1);
                        IntPtr h_my_0 = BIMHelper.FindWindowEx(h_my_1, IntPtr.Zero, "Edit", null);
                        IntPtr h_my_0_1 = FindWindowEx(h_my_1, h_my_0, "ComboBox", null);
                        IntPtr h_my_0_1_1 = FindWindowEx(h_my_0_1, IntPtr.Zero, "Edit", null);

                        IntPtr h_my_0_1_1_2 = FindWindowEx(h_my_0_1_1, IntPtr.Zero, null, null);
                        // Message 12 carries saveFilePath as text to the first child found under
                        // the combo box's edit control.
                        BIMHelper.SendMessage(h_my_0_1_1_2, 12, 0, new StringBuilder(saveFilePath));

                        BIMHelper.SetForegroundWindow(h_my_1);
                        var h_my_0_1_1_4 = FindWindowEx(h_my_1, IntPtr.Zero, "ComboBox", "文件类型(&T):");
                        var h_my_0_1_1_5 = FindWindowEx(h_my_1, h_my_0_1_1_4, "ComboBox", null);

                        int n;
                        // When message 326 returns n above zero, message 334 is sent with n - 1;
                        // e.g. n = 4 sends index 3.
                        n = BIMHelper.SendMessage(h_my_0_1_1_5, 326, 0, null);
                        if (n > 0)
                        {
                            BIMHelper.SendMessage(h_my_0_1_1_5, 334, n - 1, null);
                        }

                        BIMHelper.SetForegroundWindow(h_my_1);
                        BIMHelper.SetForegroundWindow(h_my_1);
                        var h_my_0_1_1_8 = FindWindowEx(h_my_1, IntPtr.Zero, "Button", "工具(&I)");
                        var h_my_0_1_1_9 = FindWindowEx(h_my_1, h_my_0_1_1_8, "Button", null);
                        // The same message 334 is sent to the control after the Tools button, with
                        // index 2.
                        BIMHelper.SendMessage(h_my_0_1_1_9, 334, 2, null);//工具-选项

                        BIMHelper.SetForegroundWindow(h_my_1);
                        var h_my_0_1_1_9_1 = FindWindowEx(h_my_1, IntPtr.Zero, "#32768", "工具(&I)");
                        var h_my_0_1_1_9_1_1 = FindWindowEx(h_my_1, h_my_0_1_1_9_1, "ComboBox", null);
                        BIMHelper.SendMessage(h_my_0_1_1_9_1_1, 334, 0, null);//菜单-保 存 选 项

                        BIMHelper.SetForegroundWindow(h_my_1);
                        var h_my_0_1_1_A = FindWindowEx(h_my_1, IntPtr.Zero, "#32768", null);
                        BIMHelper.SendMessage(h_my_0_1_1_A, 241, 1, null);

                        int i = 0;
                        IntPtr t2 = IntPtr.Zero;
                        // Up to 1000 tries 100 ms apart, roughly 100 seconds, looking for a button
                        // labelled &Save; message 0x00F5 is sent to it once, then the wait ends.
                        while (t2 == IntPtr.Zero && i < 1000)
                        {
                            Thread.Sleep(100);
                            i++;
                            BIMHelper.SetForegroundWindow(h_my_1);
                            t2 = FindWindowEx(h_my_1, IntPtr.Zero, "Button", "&Save");
                            if (t2 != IntPtr.Zero)
                            {
                                BIMHelper.SendMessage(t2, 0x00F5, 0x0000, null);
                                break;
                            }
                        }

                        // The file watcher starts only when both the panel and the callback are
                        // supplied; otherwise nothing reports completion.
                        if (doComplated != null && bdp != null)
                        {
                            ThreadPool.QueueUserWorkItem(new WaitCallback((state2) =>
                            {
                                // Polls once a second with no limit until SavedFileExists reports the path;
                                // the callback then runs through the panel's thread.
                                while (!SavedFileExists(saveFilePath))
                                {
                                    System.Threading.Thread.Sleep(1000);
                                }

                                // TryInvoke runs the callback through bdp, so it executes on the
                                // panel's thread rather than on this pool thread.
                                CadApp.TryInvoke(bdp, () => doComplated());
                            }));
                        }
                        // After one pass with the window found, the outer loop ends whatever the
                        // individual control lookups returned.
                        break;
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(ex);
                    BIMHelper.ShowMessage(ex.Message);
                }
            }));
        }

        /// <summary>
        /// 另存的文件是否已写到磁盘
        /// </summary>
        private static bool SavedFileExists(string filePath)
        {
            // Only existence is checked, so a file already present at that path before the save
            // ends the wait immediately.
            return File.Exists(filePath);
        }
    }
}
