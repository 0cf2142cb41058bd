/*
 * Automates an external comparison window and manages a single cached web-browser form, plus a few
 * WinForms helpers. CompareDWG looks for the comparison window on a pool thread and hands each
 * file path to OpenDWG. OpenDWG queues its own pool work that waits, finds the window again and
 * types the path into its combo box edit field; a shared lock keeps these fill-ins from
 * overlapping. OpenBIMProject reuses the static form while it is alive and otherwise builds one
 * through ShowBIMBrowser. The rest wire grid row numbering and styling, check-box forwarding and a
 * placeholder text box swap.
 */
#region Imports
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SYNEVAN.FenraDex.Forms;
#endregion

#region Namespace SYNEVAN.FenraDex
namespace SYNEVAN.FenraDex
{
    #region Class BIMHelper
    public partial class BIMHelper
    {
        /// <summary>
        /// Held by every OpenDWG work item, so a second path is typed into the window only after
        /// the first fill-in and click have finished.
        /// </summary>
        static object _locker_callback = new object();

        #region Function CompareDWG
        public static void CompareDWG(string baseVersionFile, string compareVersionFile)
        {
            #region Thread
            // Everything runs on a pool thread, so the caller returns at once and the window
            // search never blocks the UI.
            ThreadPool.QueueUserWorkItem((state1) =>
            {
                #region try
                try
                {
                    #region WinForm Operation
                    int max_loop = 5;
                    int sleep_milliseconds = 1000;
                    bool ct_open = false;
                    for (int i = 0; i < max_loop; i++)
                    {
                        // Waits 500 ms (half of 1000) before each check, so up to five checks span
                        // about 2.5 seconds.
                        Thread.Sleep(sleep_milliseconds / 2);
                        IntPtr ct = FindWindow(null, "比较工具（Compare Tool v2016.0.0.0）");
                        if (ct == IntPtr.Zero)
                        {
                            // A window found only under this second title ends the loop without
                            // setting ct_open, so the sequential path below opens both files.
                            ct = FindWindow(null, "比较工具（Compare Tool v2014.0.0.0）");
                            if (ct == IntPtr.Zero)
                            {
                                continue;
                            }
                            break;
                        }
                        ct_open = true;
                        IntPtr btnBaseVersion = FindWindowEx(ct, IntPtr.Zero, "WindowsForms10.BUTTON.app.0.378734ar1", "..");
                        // OpenDWG only queues work and returns at once, so this click is sent
                        // before that work has slept and written the path.
                        OpenDWG(baseVersionFile, sleep_milliseconds, max_loop);
                        SendMessage(btnBaseVersion, WM_CLICK, 0, null);

                        IntPtr btnCompareVersion = FindWindowEx(ct, IntPtr.Zero, "WindowsForms10.BUTTON.app.0.378734a4", "..");
                        // Waits 1500 ms instead of 1000, so this fill-in starts after the base
                        // file's one, which also waits on the shared lock.
                        OpenDWG(compareVersionFile, sleep_milliseconds + 500, max_loop);
                        SendMessage(btnCompareVersion, WM_CLICK, 0, null);
                        break;
                    }
                    if (!ct_open)
                    {
                        // The compare file's OpenDWG is queued from the base file's callback, so
                        // the two fill-ins run one after the other.
                        OpenDWG(baseVersionFile, sleep_milliseconds, max_loop, () =>
                        {

                            OpenDWG(compareVersionFile, sleep_milliseconds, max_loop, () => { });
                        });
                    }
                    #endregion
                }
                #endregion

                #region catch
                catch (Exception ex)
                {
                    Log.Write(ex);
                    ShowMessage(ex.Message);
                }
                #endregion
            });
            #endregion
        }
        #endregion

        #region Function OpenDWG
        /// <summary>
        /// Polls up to max_loop times, sleeping sleep_milliseconds before each try. With the
        /// defaults, that is up to 10 seconds. Each try looks for the window, writes the path and
        /// clicks the button. Any callback runs after the lock is released, even if an exception
        /// was logged.
        /// </summary>
        public static void OpenDWG(string dwfFilePath,
           int sleep_milliseconds = 2000, int max_loop = 5,
           MethodInvoker callback = null)
        {
            #region Thread
            ThreadPool.QueueUserWorkItem((state2) =>
            {
                lock (_locker_callback)
                {
                    #region try
                    try
                    {
                        #region WinForm Operation

                        for (int i = 0; i < max_loop; i++)
                        {
                            Thread.Sleep(sleep_milliseconds);

                            IntPtr ct = FindWindow(null, "比较工具（Compare Tool v2016.0.0.0）");
                            if (ct == IntPtr.Zero)
                            {
                                ct = FindWindow(null, "比较工具（Compare Tool v2014.0.0.0）");
                            }
                            if (ct == IntPtr.Zero)
                            {
                                continue;
                            }
                            SetForegroundWindow(ct);
                            // FindWindowEx returns zero when nothing matches, and the next search
                            // then starts from the first child of the window.
                            IntPtr pl1 = FindWindowEx(ct, IntPtr.Zero, null, "WindowsForms10.Window.8.app.0.378734a");

                            // Walks ComboBoxEx32, then ComboBox, then Edit, so WM_SETTEXT reaches
                            // the inner edit control that holds the path.
                            IntPtr pl2 = FindWindowEx(ct, pl1, "ComboBoxEx32", null);
                            pl2 = FindWindowEx(pl2, IntPtr.Zero, "ComboBox", null);
                            pl2 = FindWindowEx(pl2, IntPtr.Zero, "Edit", null);
                            SendMessage(pl2, WM_SETTEXT, 0, new StringBuilder(dwfFilePath));

                            IntPtr btnBaseVersionBrowse = FindWindowEx(ct, IntPtr.Zero, "WindowsForms10.BUTTON.app.0.378734ar1", "..");
                            SendMessage(btnBaseVersionBrowse, WM_CLICK, 0, null);
                            break;
                        }

                        #endregion
                    }
                    #endregion

                    #region catch
                    catch (Exception ex)
                    {
                        Log.Write(ex);
                        ShowMessage(ex.Message);
                    }
                    #endregion

                }
                // Outside both the lock and the try, so the callback runs once the loop has ended,
                // whether the window was found, never found or an exception was logged.
                if (callback != null)
                {
                    callback();
                }
            });
            #endregion
        }
        #endregion

        #region Function OpenBIMProject
        /// <summary>
        /// Only one browser form is kept. A disposed or null reference means a new one is built on
        /// the next call.
        /// </summary>
        static FrmWebBrowser _frmWebBrowser;

        public static void OpenBIMProject(
            string url,
            EventHandler documentCompleted,
            EventHandler formClosed,
            BIMProjectPanel bpp)
        {
            // Wraps formClosed and swallows its exceptions. When bpp is set, the call is posted to
            // bpp's thread.
            EventHandler closed = new EventHandler((s, e) =>
            {
                try
                {
                    if (formClosed != null)
                    {
                        if (bpp == null)
                        {
                            formClosed(s, e);
                        }
                        else
                        {
                            bpp.BeginInvoke(new MethodInvoker(() =>
                            {
                                formClosed(s, e);
                            }));
                        }
                    }
                }
                catch { }
            });

            if (_frmWebBrowser == null || _frmWebBrowser.IsDisposed)
            {
                ShowBIMBrowser(url, documentCompleted, closed, bpp);
            }
            else
            {
                // An existing form is brought forward, and a minimized one is maximized rather
                // than restored.
                _frmWebBrowser.Activate();
                if (_frmWebBrowser.WindowState == FormWindowState.Minimized)
                {
                    _frmWebBrowser.WindowState = FormWindowState.Maximized;
                }
                if (documentCompleted != null)
                {
                    // No navigation happens on reuse, so documentCompleted is raised here with
                    // null sender and args, posted through the form itself.
                    _frmWebBrowser.BeginInvoke(new MethodInvoker(() =>
                    {
                        documentCompleted(null, null);
                    }));
                }
            }
        }

        private static void ShowBIMBrowser(
            string url,
            EventHandler documentCompleted,
            EventHandler formClosed,
            BIMProjectPanel bpp)
        {
            FrmWebBrowser form = new FrmWebBrowser("BIM轻量级协同平台");
            form.StartPosition = FormStartPosition.WindowsDefaultLocation;

            // Fires for every document the browser finishes loading, frames included, so
            // documentCompleted may run more than once.
            form.Browser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler((s, e) =>
            {
                // documentCompleted is marshalled through bpp here, so bpp must not be null when
                // that handler is supplied.
                if (documentCompleted != null)
                    bpp.BeginInvoke(new MethodInvoker(() =>
                    {
                        documentCompleted(s, e);
                    }));
            });
            form.FormClosed += (s, e) =>
            {
                if (formClosed != null)
                {
                    // Without bpp the handler runs at once on the form's thread. With bpp it is
                    // posted to bpp's thread, and the wrapper from OpenBIMProject posts through
                    // bpp again.
                    if (bpp == null)
                    {
                        formClosed(s, e);
                        return;
                    }
                    bpp.BeginInvoke(new MethodInvoker(() =>
                    {
                        formClosed(s, e);
                    }));
                }
            };
            // Navigation starts only after the form is first displayed.
            form.Shown += (s, e) =>
            {
                form.Browser.Navigate(url);
            };
            _frmWebBrowser = form;
            form.Show();
        }
        #endregion

        #region Function BindCheckChanged
        public static void BindCheckChanged(CheckBox chk, EventHandler doCheckChanged)
        {
            chk.CheckedChanged += (s, e) =>
            {
                // doCheckChanged is read when the event fires, so a null handler throws a
                // NullReferenceException only then.
                doCheckChanged(s, e);
            };
        }
        #endregion

        #region DataGridView
        public static void FormatDataGridView(DataGridView dgv)
        {
            #region Row PostPaint
            dgv.RowPostPaint += (s, e) =>
            {
                // The text box starts 6 px right of the row's left edge and is 6 px narrower than
                // the header.
                Rectangle rect = new Rectangle(e.RowBounds.Location.X + 6, e.RowBounds.Location.Y, dgv.RowHeadersWidth - 6, e.RowBounds.Height);
                // Row numbers are 1-based: row index 0 is drawn as "1".
                TextRenderer.DrawText(e.Graphics, (e.RowIndex + 1).ToString(), dgv.RowHeadersDefaultCellStyle.Font, rect, dgv.RowHeadersDefaultCellStyle.ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            };
            #endregion

            #region Row CellFormatting
            dgv.CellFormatting += (s, e) =>
            {
                DataGridViewRow row = dgv.Rows[e.RowIndex];
                if (row != null && row.DataBoundItem is DataRowView)
                {
                    string flag = ScndoryDataSchema.compType;
                    DataRowView drView = row.DataBoundItem as DataRowView;
                    // Compares the column's text with the delete constant's integer as a string.
                    // Rows of tables without that column are skipped.
                    if (drView.Row.Table.Columns.Contains(flag) && drView[flag].ToString() == ((int)Consts.COMP_TYPE_DELETE).ToString())
                    {
                        // Sets the gray on the row style and never resets it here, so the row
                        // keeps it for as long as the row object exists.
                        row.DefaultCellStyle.ForeColor = Color.DarkGray;
                    }
                }
            };
            #endregion
        }
        #endregion

        #region PlaceHolder
        public static void PlaceHolder(TextBox txtPlaceHolder, Control txt, Control parent)
        {
            txt.LostFocus += (s, e) =>
            {
                // Whitespace-only text counts as empty. CheckIsZero can also hide the real
                // control.
                if (string.IsNullOrEmpty(txt.Text.Trim()) || CheckIsZero(txt))
                {
                    parent.SuspendLayout();
                    txt.Visible = false;
                    txtPlaceHolder.Visible = true;
                    // The placeholder takes the real control's spot, so the two appear in the same
                    // place.
                    txtPlaceHolder.Location = txt.Location;
                    parent.ResumeLayout(true);
                }
            };
            txtPlaceHolder.GotFocus += (s, e) =>
            {
                parent.SuspendLayout();
                txt.Visible = true;
                txtPlaceHolder.Visible = false;
                // Focus moves on to the real control, so the user types into it instead of into
                // the placeholder.
                txt.Focus();
                parent.ResumeLayout(true);
            };
        }
        #endregion
    }
    #endregion
}
#endregion
