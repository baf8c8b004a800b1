using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using TelneLor.Server.Interfaces;
using Resources = TelneLor.Server.Configuration.ConfigurationWizard.Properties.Resources;

namespace TelneLor.Server.Configuration.ConfigurationWizard.Steps
{
    /// <summary>
    /// Modal window showing the progress of work that runs on another thread, either step by step
    /// up to ProgressbarMaximum or, with UseLimitlessProgressbar, as a bar that only shows the
    /// work goes on. Its Cancel button raises Cancel; the owner of the work closes the window.
    /// </summary>
    public class ProgressBarForm : Form
    {
        private IContainer components;
        private Label labelProgress;
        private ProgressBar progressBar;
        private Button buttonCancel;

        /// <summary>
        /// Raised when the user asks to cancel the running work.
        /// </summary>
        public event Action Cancel;

        public ProgressBarForm()
        {
            InitializeComponent();
            InitializeResources();
        }

        private void InitializeResources()
        {
            labelProgress.Text = Resources.DWGUICODE_OH0_8;
            buttonCancel.Text = Resources.DWGUICODE_PH0_11;
        }

        /// <summary>
        /// A limitless bar moves continuously instead of counting steps.
        /// </summary>
        public bool UseLimitlessProgressbar
        {
            get { return progressBar.Style == ProgressBarStyle.Marquee; }
            set { progressBar.Style = value ? ProgressBarStyle.Marquee : ProgressBarStyle.Blocks; }
        }

        public int ProgressbarMaximum
        {
            get { return progressBar.Maximum; }
            set { progressBar.Maximum = Math.Max(value, progressBar.Minimum); }
        }

        public bool IsCancelVisible
        {
            get { return buttonCancel.Visible; }
            set { buttonCancel.Visible = value; }
        }

        /// <summary>
        /// Shows the number of finished steps; values outside the bar's range are held at its ends.
        /// </summary>
        public void SetProgress(int value)
        {
            progressBar.Value = Math.Max(progressBar.Minimum, Math.Min(progressBar.Maximum, value));
        }

        /// <summary>
        /// Runs the function on another thread while a limitless progress window is shown, and
        /// returns its result once it is done. An exception of the function is logged and thrown
        /// again here.
        /// </summary>
        public static T WrapWithProgressBar<T>(Func<T> function, ISWLogger logger)
        {
            T result = default(T);
            ExceptionDispatchInfo failure = null;

            using (var form = new ProgressBarForm())
            {
                form.UseLimitlessProgressbar = true;
                form.IsCancelVisible = false;
                // The work starts once the window is shown, so closing it afterwards always finds
                // an open window.
                form.Shown += (sender, e) =>
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            result = function();
                        }
                        catch (Exception ex)
                        {
                            failure = ExceptionDispatchInfo.Capture(ex);
                        }
                    }).ContinueWith(task => form.BeginInvoke(new Action(form.Close)));

                form.ShowDialog();
            }

            if (failure != null)
            {
                logger.Error("ProgressBarForm: the wrapped work failed.", failure.SourceException);
                failure.Throw();
            }

            return result;
        }

        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            // Cancel is asked once; the window stays until the work ends.
            buttonCancel.Enabled = false;
            Cancel?.Invoke();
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
            this.labelProgress = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelProgress
            // 
            this.labelProgress.Font = new System.Drawing.Font("Arial", 11.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.labelProgress.Location = new System.Drawing.Point(12, 12);
            this.labelProgress.Name = "labelProgress";
            this.labelProgress.Size = new System.Drawing.Size(356, 18);
            this.labelProgress.TabIndex = 0;
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(12, 36);
            this.progressBar.MarqueeAnimationSpeed = 30;
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(356, 20);
            this.progressBar.TabIndex = 1;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(293, 66);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
            // 
            // ProgressBarForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(380, 100);
            this.ControlBox = false;
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.labelProgress);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressBarForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
        }
    }
}
