using System;
using System.Drawing;
using System.Windows.Forms;
#if FENRADEX
using SYNEVAN.FenraDex.Forms;
#endif

// The plug-in (SYNEVAN.FenraDex) compiles this same file with FENRADEX defined; there it is shown
// through the plug-in's own Forms.FrmProgress, which adds the cancel link and the step counter.
#if FENRADEX
namespace SYNEVAN.FenraDex
#else
namespace ezbrowser
#endif
{
	/// <summary>
	/// Shows a topmost "please wait" dialog on its own thread so it keeps painting while the
	/// calling thread is busy. Disposing it closes the dialog.
	/// </summary>
	public class Progress : IDisposable
	{
		public static string s_DataLoading;
		public static string s_FileDownloading;
		public static string s_FileUploading;
		public static string s_WfCreating;
		public static string s_DataSaving;

		/// <summary>
		/// A value of 0 or less selects the marquee style. A positive value is the block-bar
		/// maximum.
		/// </summary>
		int maxStep;
        /// <summary>
        /// Starts at 1, so the bar shows one step filled as soon as it appears.
        /// </summary>
        int step = 1;
		FrmProgress frmProcess;
		System.Threading.Thread m_Thread ;
		string displayText ;
		bool isDisposed = false; 
		Color BackColor = Control.DefaultBackColor;
		
        bool userClosed; 
		public bool UserClosed
		{
			get{return userClosed;}
		}

		/// <summary>
		/// Set when the user confirms the cancel link; the running job polls it and stops.
		/// </summary>
		public bool IsCancel { get; set; }

		/// <summary>
		/// false keeps the dialog from staying above other windows; Active() brings it forward instead.
		/// </summary>
		bool topMost = true;
		/// <summary>
		/// true shows the cancel link, for jobs that poll IsCancel.
		/// </summary>
		bool canCancel;



		/// <summary>
		/// The most recent instance, used by the static Close. Creating a new Progress replaces it
		/// without closing the earlier one.
		/// </summary>
		public static Progress Instance = null;

		public Progress(string displayText) :this(-1,displayText)
		{
        }

		public Progress(string displayText, bool topMost) : this(-1, displayText, topMost, false)
		{
		}

		public Progress(string displayText, bool topMost, bool canCancel) : this(-1, displayText, topMost, canCancel)
		{
		}

		public Progress(int maxStep, string displayText, bool topMost) : this(maxStep, displayText, topMost, false)
		{
		}


		/// <summary>
		/// Blocks until the UI thread has built the form (or seen isDisposed), so the caller can
		/// use frmProcess as soon as this returns. When s_Disable is set, no thread or form is
		/// created and every later call does nothing.
		/// </summary>
		public Progress(int maxStep,string displayText) : this(maxStep, displayText, true, false)
		{
		}

		public Progress(int maxStep, string displayText, bool topMost, bool canCancel)
		{
			if(s_Disable) return;
			this.topMost = topMost;
			this.canCancel = canCancel;
			System.Threading.Monitor.Enter(this);
			this.displayText = displayText;
			this.maxStep = maxStep;
			m_Thread = new System.Threading.Thread(new System.Threading.ThreadStart(ProcessAction));
			m_Thread.Priority = System.Threading.ThreadPriority.Lowest;
			m_Thread.Start();
			Instance = this;
            // Wait releases the monitor, which lets ProcessAction enter it, and returns once that
            // thread pulses.
            System.Threading.Monitor.Wait(this);
		}

		/// <summary>
		/// Runs on the dialog thread. ShowDialog runs this thread's message loop until the form
		/// closes.
		/// </summary>
		private void ProcessAction()
		{
            try
            {
                System.Threading.Monitor.Enter(this);
                if (!isDisposed)
                {
#if FENRADEX
                    frmProcess = new FrmProgress(this);
                    frmProcess.TopMost = topMost;
                    frmProcess.linkCancel.Visible = canCancel;
                    frmProcess.labPercentage.Visible = !canCancel && maxStep > 0;
                    frmProcess.labPercentage.Text = step + "/" + maxStep;
#else
                    frmProcess = new FrmProgress();
#endif
                    frmProcess.BackColor = this.BackColor;
                    frmProcess.StartPosition = FormStartPosition.CenterScreen;
                    if (!string.IsNullOrEmpty(displayText))
                    {
                        frmProcess.LabelProcess.Text = this.displayText;
                    }
                    if (maxStep > 0)
                    {
                        frmProcess.ProgressControl.Style = ProgressBarStyle.Blocks;
                        frmProcess.ProgressControl.Maximum = maxStep;
                        frmProcess.ProgressControl.Value = step;
                    }
                    else
                    {
                        frmProcess.ProgressControl.Style = ProgressBarStyle.Marquee;
                        frmProcess.ProgressControl.MarqueeAnimationSpeed = 20;
                    }
                }

                // The monitor is released before ShowDialog. Holding it there would keep the lock
                // for the whole time the dialog is open.
                System.Threading.Monitor.PulseAll(this);
                System.Threading.Monitor.Exit(this);

                if (frmProcess != null)
                {
                    frmProcess.ShowDialog();
                    // Recorded so Dispose does not try to close a dialog that the user has already
                    // closed.
                    userClosed = frmProcess.DialogResult == DialogResult.Cancel;
                }
			}
			catch(Exception e)
			{
				string s = e.Message ; 
			}
		}

		public static void Close()
		{
			if(Instance != null)
			{
				Instance.Dispose() ;
			}
		}
        /// <summary>
        /// Can be called from any thread. The close is marshalled to the dialog thread with
        /// BeginInvoke, because a form may only be closed on the thread that created it.
        /// </summary>
        public void Dispose()
        {
            try
            {
                isDisposed = true;
                if (!userClosed && frmProcess != null && !frmProcess.IsDisposed)
                {
                    //while not control handle, do not run Invoke
                    while (!frmProcess.IsHandleCreated);

                    frmProcess.BeginInvoke(new MethodInvoker(ProcessClose));
                }
            }
            catch (Exception ex)
            {
            }
        }
		/// <summary>
		/// When the handle does not exist yet, the text change is dropped.
		/// </summary>
		public void SetDisplayText(string displayText)
		{
			try
			{
				if(frmProcess != null && !frmProcess.IsDisposed && frmProcess.IsHandleCreated)
				{
					frmProcess.BeginInvoke(new MethodInvoker(delegate { frmProcess.LabelProcess.Text = displayText ; frmProcess.Refresh();}));
				}
			}
			catch(Exception ex)
			{
			}
		}
		/// <summary>
		/// The counter is raised on the calling thread, and the UI thread reads it later, in
		/// ProcessNext.
		/// </summary>
		public void Next()
		{
			try
			{
				step ++ ;
				if(frmProcess != null && !frmProcess.IsDisposed && frmProcess.IsHandleCreated)
				{
					frmProcess.BeginInvoke(new MethodInvoker(ProcessNext));
				}
			}
			catch(Exception ex)
			{			
			}
		}


		/// <summary>
		/// Sets the bar to value out of maxStep, e.g. a transfer's percentage out of 100.
		/// </summary>
		public void SetStepValue(int maxStep, int value)
		{
			try
			{
				this.maxStep = maxStep;
				step = value;
				if(frmProcess != null && !frmProcess.IsDisposed && frmProcess.IsHandleCreated)
				{
					frmProcess.BeginInvoke(new MethodInvoker(delegate
					{
						frmProcess.ProgressControl.Style = ProgressBarStyle.Blocks;
						frmProcess.ProgressControl.Maximum = maxStep;
						ProcessNext();
					}));
				}
			}
			catch(Exception ex)
			{
			}
		}

		/// <summary>
		/// Brings the open dialog in front again, e.g. when one of the plug-in's forms is activated.
		/// </summary>
		public static void Active()
		{
			Progress p = Instance;
			try
			{
				if(p != null && !p.isDisposed && p.frmProcess != null && !p.frmProcess.IsDisposed && p.frmProcess.IsHandleCreated)
				{
					p.frmProcess.BeginInvoke(new MethodInvoker(p.frmProcess.BringToFront));
				}
			}
			catch(Exception ex)
			{
			}
		}

		/// <summary>
		/// Where the dialog stood before Hide moved it away.
		/// </summary>
		Point shownLocation;
		bool hidden;

		/// <summary>
		/// Puts the dialog back where it stood before Hide.
		/// </summary>
		public void Show()
		{
			try
			{
				if(frmProcess != null && !frmProcess.IsDisposed && frmProcess.IsHandleCreated)
				{
					frmProcess.BeginInvoke(new MethodInvoker(delegate
					{
						if(!hidden) return;
						hidden = false;
						frmProcess.Location = shownLocation;
						frmProcess.TopMost = topMost;
					}));
				}
			}
			catch(Exception ex)
			{
			}
		}

		/// <summary>
		/// Takes the dialog out of sight while the job asks the user something. Form.Hide would end
		/// the dialog's ShowDialog loop, so the window is moved off the screen instead.
		/// </summary>
		public void Hide()
		{
			try
			{
				if(frmProcess != null && !frmProcess.IsDisposed && frmProcess.IsHandleCreated)
				{
					frmProcess.BeginInvoke(new MethodInvoker(delegate
					{
						if(hidden) return;
						hidden = true;
						shownLocation = frmProcess.Location;
						frmProcess.TopMost = false;
						frmProcess.Location = new Point(-32000, -32000);
					}));
				}
			}
			catch(Exception ex)
			{
			}
		}

		private void ProcessClose()
		{
				if(frmProcess != null)
				{
                    try
                    {
                        frmProcess.Close();
                        frmProcess.Dispose();
                    }
                    catch (Exception ex)
                    {
                        string s = ex.Message;
                    }
				}
		}


		private void ProcessNext()
		{
			// Steps beyond maxStep are ignored so that Value stays within the bar's range. Setting
			// Value above Maximum throws.
			if(step <= maxStep)
			{
				frmProcess.ProgressControl.Value = step;
#if FENRADEX
				frmProcess.labPercentage.Text = step + "/" + maxStep;
#endif
			}
			frmProcess.Refresh();
		}
		
		/// <summary>
		/// Default caption strings, which callers may replace before they create a dialog.
		/// </summary>
		static Progress()
		{
			s_DataLoading = "Please Wait...";
			s_FileDownloading = "Download Process";
			s_FileUploading = "Upload Process";
			s_WfCreating = "WF Creating Process";
			s_DataSaving = "Data Saving Process";
			Instance = null;
			s_Disable = false;
		}

		public static bool s_Disable;
	}
}
