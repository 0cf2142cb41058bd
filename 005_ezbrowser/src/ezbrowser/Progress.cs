using System;
using System.Drawing;
using System.Windows.Forms;

namespace ezbrowser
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
		/// The most recent instance, used by the static Close. Creating a new Progress replaces it
		/// without closing the earlier one.
		/// </summary>
		public static Progress Instance = null;

		public Progress(string displayText) :this(-1,displayText)
		{
        }


		/// <summary>
		/// Blocks until the UI thread has built the form (or seen isDisposed), so the caller can
		/// use frmProcess as soon as this returns. When s_Disable is set, no thread or form is
		/// created and every later call does nothing.
		/// </summary>
		public Progress(int maxStep,string displayText)
		{
			if(s_Disable) return;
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
                    frmProcess = new FrmProgress();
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


		public void Show()
		{
		}

		public void Hide()
		{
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
