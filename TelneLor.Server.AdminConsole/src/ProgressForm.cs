/*
 * Provides a modal progress dialog with a message, a bar and an optional Cancel button. Closing it
 * before the bar reaches 100 raises OnCancelProgress. Setting Progress to 100 closes it
 * automatically. WrapWithProgressBar runs a function on a background task and waits up to
 * DelayForWrapWithProgressBar milliseconds. Only if the function is still running does the UI
 * thread show a marquee dialog that cannot be closed by the user. The two threads share a lock and
 * a skipShow flag so that the dialog is either never created or is always closed by the background
 * task once the function ends.
 */
using System;
using System.Windows.Forms;
using Infragistics.Win.Misc;
using System.Threading.Tasks;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.AdminConsole
{
	public class ProgressForm : Form
	{
		private readonly static ISWLogger _log = new SWLogger();

		private System.ComponentModel.IContainer components;
		private UltraButton buttonCancel;
		private UltraLabel ultraLabelProgressMessage;
		private ProgressBar progressBar;

		public bool IsOpen { get; private set; }

		public event EventHandler OnCancelProgress;

		public bool CancelButtonEnabled
		{
			get { return buttonCancel.Enabled; }
			// Disabling Cancel also removes the title-bar control box, so the form cannot be
			// closed from there either.
			set { buttonCancel.Enabled = ControlBox = value; }
		}

		public bool CancelButtonVisible
		{
			get { return buttonCancel.Visible; }
			set { buttonCancel.Visible = value; }
		}

		public string Title
		{
			get { return ultraLabelProgressMessage.Text; }
			set { ultraLabelProgressMessage.Text = value; }
		}

		public ProgressBarStyle ProgressStyle
		{
			get { return progressBar.Style; }
			set { progressBar.Style = value; }
		}

		public int Progress
		{
			get { return progressBar.Value; }
			set
			{
				// Only the upper end is clamped. For example, 150 becomes 100, and if the form is
				// open it closes without raising OnCancelProgress.
				progressBar.Value = Math.Min(100, value);

				if (progressBar.Value == 100 && IsOpen)
					Close();
			}
		}

		public bool UseLimitlessProgressbar
		{
			get { return this.progressBar.Style == ProgressBarStyle.Marquee; }
			set { this.progressBar.Style = value ? ProgressBarStyle.Marquee : ProgressBarStyle.Continuous; }
		}

		/// <summary>
		/// Milliseconds to wait before showing a dialog, so short actions return without a form
		/// ever appearing.
		/// </summary>
		private const int DelayForWrapWithProgressBar = 500;

		public static T WrapWithProgressBar<T>(Func<T> action, string title = null)
		{
			T result = default(T);
			ISWLogger log = new SWLogger();
			object syncObject = new object();
			bool skipShow = false;
			ProgressForm progressBar = null;
			// Cancels every close attempt while the action runs. The background task detaches it
			// before forcing the close.
			FormClosingEventHandler ignoreClose = (a, b) => { b.Cancel = true; };

			var backGroundTask = Task.Factory.StartNew(() =>
			{
				log.Debug("WrapWithProgressBar-BackgroundThread: Starting.");
				try
				{
					return action.Invoke();
				}
				finally
				{
					log.Debug("WrapWithProgressBar-BackgroundThread: Waiting for lock.");
					lock (syncObject)
					{
						log.DebugFormat("WrapWithProgressBar-BackgroundThread: Entering lock. IsProgressBarCreated: {0}", progressBar != null);
						if (progressBar != null)
						{
							log.Debug("WrapWithProgressBar-BackgroundThread: Waiting for progressBar.Visible = true");
							// Closing before ShowDialog has made the form visible could leave the
							// later ShowDialog open with nothing left to close it.
							while (!progressBar.Visible)
							{
								System.Threading.Thread.Sleep(10);
							}
							log.Debug("WrapWithProgressBar-BackgroundThread: progressBar.Visible set to true");

							//Didn't get it to close nicely.  Using the force
							progressBar.FormClosing -= ignoreClose;
							// Invoke runs Close on the UI thread that owns the form.
							progressBar.Invoke(new Action(progressBar.Close));
							log.Debug("WrapWithProgressBar-BackgroundThread: progressBar was closed.");
						}
						// Under the lock, this tells the UI thread not to create a form if it has
						// not done so yet.
						skipShow = true;
					}
				}
			});

			log.Debug("WrapWithProgressBar: Waiting for task complete.");
			backGroundTask.Wait(DelayForWrapWithProgressBar);
			if (!backGroundTask.IsCompleted)
			{
				log.Debug("WrapWithProgressBar: Waiting for lock");
				lock (syncObject)
				{
					log.DebugFormat("WrapWithProgressBar: Checking thread for status. skipShow: {0}", skipShow);
					// The action finished between the timed wait and taking the lock, so no dialog
					// is needed.
					if (skipShow)
						return backGroundTask.Result;

					// The form is created inside the lock, so the background task sees it either
					// as null, and sets skipShow, or as this form.
					progressBar = new ProgressForm();
				}
				progressBar.Title = title;
				progressBar.UseLimitlessProgressbar = true;
				progressBar.CancelButtonEnabled = false;
				progressBar.CancelButtonVisible = false;
				progressBar.FormClosing += ignoreClose;

				log.Debug("WrapWithProgressBar: Showing progressBar");
				// ShowDialog blocks here while still pumping messages, which lets the background
				// Invoke reach this thread.
				progressBar.ShowDialog();
				log.Debug("WrapWithProgressBar: progressBar was closed.");
			}

			log.Debug("WrapWithProgressBar: Returning result.");
			// Result waits if needed and rethrows any exception from the action wrapped in an
			// AggregateException.
			return backGroundTask.Result;
		}

		public ProgressForm()
		{
			InitializeComponent();

			progressBar.Minimum = 0;
			progressBar.Maximum = 100;
			progressBar.Value = 0;

			Load += ProgressForm_Load;
		}

		private void ProgressForm_Load(object sender, EventArgs e)
		{
			IsOpen = true;
		}

		private void ProgressForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			IsOpen = false;

			//if Progress Bar completed progress, no action is required
			if (progressBar.Value == 100) return;
			if(OnCancelProgress != null) OnCancelProgress(this, e);
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressForm));
			this.buttonCancel = new UltraButton();
			this.ultraLabelProgressMessage = new UltraLabel();
			this.progressBar = new ProgressBar();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			// 
			// ultraLabelProgressMessage
			// 
			resources.ApplyResources(this.ultraLabelProgressMessage, "ultraLabelProgressMessage");
			this.ultraLabelProgressMessage.Name = "ultraLabelProgressMessage";
			// 
			// progressBar
			// 
			resources.ApplyResources(this.progressBar, "progressBar");
			this.progressBar.Name = "progressBar";
			// 
			// ProgressForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.ultraLabelProgressMessage);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProgressForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new FormClosingEventHandler(this.ProgressForm_FormClosing);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
