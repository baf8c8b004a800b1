using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Collections.Generic;
using TelneLor.Server.Common;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using TelneLor.Server.Interfaces;
using TelneLor.Server.BusinessObjects.Observables;

namespace TelneLor.Server.AdminConsole
{
    public partial class ObserverProgressForm : Form
    {
        #region Private classes, enums ...

        public enum ResultType
        {
            Ok,
            SomeErrors,
            Canceled
        }

        public class BulkResult<T>
        {
            public BulkResult(IEnumerable<T> results, int totalCommandsCount, ResultType resultStatus)
            {
                if (results == null) throw new ArgumentNullException("results");

                this.Results = new ReadOnlyCollection<T>(results.ToList());
                this.TotalCommandsCount = totalCommandsCount;
                this.ResultStatus = resultStatus;
            }

            public int TotalCommandsCount { get; private set; }
            public int CompletedComandsCount
            {
                get { return Results.Count(); }
            }
            public ResultType ResultStatus { get; private set; }
            public IEnumerable<T> Results { get; private set; }
        }

        private readonly Guid observationTicketID;
        private static readonly TimeSpan BulkOperationRefreshPeriod = TimeSpan.FromSeconds(0.2);
        private static readonly ISWLogger log = new SWLogger();
        public bool CancelButtonEnabled
        {
            get { return this.buttonCancel.Enabled; }
            set { this.buttonCancel.Enabled = this.ControlBox = value; }
        }

        public bool CancelButtonVisible
        {
            get { return this.buttonCancel.Visible; }
            set { this.buttonCancel.Visible = value; }
        }

        public string ProgressMessage
        {
            get { return this.ultraLabelProgressMessage.Text; }
            set { this.ultraLabelProgressMessage.Text = value; }
        }

        public string IterationMessage
        {
            get { return this.ultraLabelIterationMessage.Text; }
            set { this.ultraLabelIterationMessage.Text = value; }
        }

        public string Title
        {
            get { return this.Text; }
            set { this.Text = value; }
        }

        public ProgressBarStyle ProgressStyle
        {
            get { return this.progressBar.Style; }
            set { this.progressBar.Style = value; }
        }

        #endregion

        private ObserverProgressForm(Guid ticketID, bool isCancellable)
        {
            InitializeComponent();
            this.ProgressMessage = string.Empty;
            this.IterationMessage = string.Empty;
            this.observationTicketID = ticketID;
            this.CancelButtonVisible = isCancellable;
        }


        public static BulkResult<TResult> WrapBulkOperationWithProgressBar<TResult>(Expression<Func<TResult>> operation, object[][] parametersForCalls, string messageText = null)
        {
            if (parametersForCalls == null) { throw new ArgumentNullException("parametersForCalls"); }

            ResultType status;

            var ticket = ObservationManager.InvokeBulk(operation, parametersForCalls);
            ticket.UpdateInterval = BulkOperationRefreshPeriod;
            var results = BulkWrapWithProgressBar(ticket, Form.ActiveForm, progressMessage: messageText);

            if (ticket.IsCanceled)
            {
                status = ResultType.Canceled;
            }
            else if (results.Count() == parametersForCalls.Length)
            {
                status = ResultType.Ok;
            }
            else
            {
                status = ResultType.SomeErrors;
            }

            return new BulkResult<TResult>(results, parametersForCalls.Length, status);
        }

        private static TResult BulkWrapWithProgressBar<TResult>(ObservationTicket<TResult> ticket,
            Form owner = null,
            bool isCancellable = true,
            string title = null,
            string progressMessage = null,
            bool marqueeProgress = false)
        {

            var syncObject = new object();
            var skipShow = false;
            ObserverProgressForm progressBar = null;

            FormClosingEventHandler ignoreClose = (a, b) => { b.Cancel = true; };

            var backgroundThread = Task.Factory.StartNew(
                () =>
                {
                    log.Debug("BulkWrapWithProgressBar-BackgroundThread: Starting.");
                    try
                    {
                        return ticket.WaitForResult();
                    }
                    finally
                    {
                        log.Debug("BulkWrapWithProgressBar-BackgroundThread: Waiting for lock.");
                        lock (syncObject)
                        {
                            log.DebugFormat("BulkWrapWithProgressBar-BackgroundThread: Entering lock. IsProgressBarCreated: {0}", progressBar != null);

                            if (progressBar != null)
                            {
                                log.Debug("BulkWrapWithProgressBar-BackgroundThread: Waiting for progressBar.IsHandleCreated = true");
                                // mitigation of the situation where we tryied to close form before it appeared
                                while (!progressBar.IsHandleCreated)
                                {
                                    Thread.Sleep(10);
                                }
                                log.Debug("BulkWrapWithProgressBar-BackgroundThread: progressBar.IsHandleCreated set to true");
                                progressBar.FormClosing -= ignoreClose;
                                progressBar.Invoke(new Action(progressBar.Close));
                                log.Debug("BulkWrapWithProgressBar-BackgroundThread: progressBar was closed.");
                            }
                            skipShow = true;
                        }

                    }
                });
            log.Debug("BulkWrapWithProgressBar: Waiting for task complete.");
            backgroundThread.Wait(500);

            if (!backgroundThread.IsCompleted)
            {
                log.Debug("BulkWrapWithProgressBar: Waiting for lock");
                lock (syncObject)
                {
                    log.DebugFormat("BulkWrapWithProgressBar: Checking thread for status. skipShow: {0}", skipShow);
                    if (skipShow)
                    {
                        //Task has complete.
                        return backgroundThread.Result;
                    }
                    progressBar = new ObserverProgressForm(ticket.ID, isCancellable);
                }

                if (marqueeProgress)
                {
                    progressBar.ultraLabelIterationMessage.Visible = false;
                    progressBar.progressBar.Style = ProgressBarStyle.Marquee;
                }

                if (progressMessage != null)
                {
                    progressBar.ProgressMessage = progressMessage;
                }
                if (title != null)
                {
                    progressBar.Title = title;
                }
                if (owner != null)
                {
                    progressBar.Owner = owner;
                    progressBar.ShowInTaskbar = false;
                    progressBar.StartPosition = FormStartPosition.CenterParent;
                }
                if (!marqueeProgress)
                {
                    ticket.UpdateLoopDelegate = progressBar.UpdateLoop;
                }
                progressBar.FormClosing += ignoreClose;
                log.Debug("BulkWrapWithProgressBar: Showing progressBar");
                progressBar.ShowDialog();
                log.Debug("BulkWrapWithProgressBar: progressBar was closed.");
            }
# if DEBUG
            else
            {
                log.Debug("BulkWrapWithProgressBar: Task has complete. Showing result.");
            }
#endif
            log.Debug("BulkWrapWithProgressBar: Returning result.");
            return backgroundThread.Result;
        }



        public static TResult ObserveWithProgressBar<TResult>(ObservationTicket<TResult> ticket, Form owner = null, bool isCancellable = true, string title = null, string progressMessage = null, bool marqueeProgress = false)
        {
            TResult result;

            var form = new ObserverProgressForm(ticket.ID, isCancellable);
            form.FormClosing += form_FormClosing;
            log.Debug("ObserverProgressForm created.");

            if (marqueeProgress)
            {
                form.ultraLabelIterationMessage.Visible = false;
                form.progressBar.Style = ProgressBarStyle.Marquee;
            }

            if (progressMessage != null)
            {
                form.ProgressMessage = progressMessage;
            }
            if (title != null)
            {
                form.Title = title;
            }
            if (owner != null)
            {
                form.Owner = owner;
                form.ShowInTaskbar = false;
                form.StartPosition = FormStartPosition.CenterParent;
            }
            else
            {
                form.ShowInTaskbar = false;
                form.StartPosition = FormStartPosition.CenterScreen;
            }

            if (!marqueeProgress)
            {
                ticket.UpdateLoopDelegate = form.UpdateLoop;
            }

            result = default(TResult);

            var observation = Task.Factory.StartNew(() =>
            {
                log.Info("ObserverProgressForm is starting observation in a new thread.");
                try
                {
                    result = ticket.WaitForResult();
                }
                finally
                {
                    // wait until the dialog's window exists before closing it
                    while (!form.IsHandleCreated)
                    {
                        Thread.Sleep(10);
                    }
                    form.Invoke((Action) (() =>
                    {
                        form.FormClosing -= form_FormClosing;
                        form.Close(); 
                    }));
                }
            });

            form.ShowDialog(owner);
            log.Info("ObserverProgressForm closed.");

            // An exception of the observation reaches the caller here, not a default result.
            observation.GetAwaiter().GetResult();
            return result;
        }

        static void form_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = true;
        }

        public void UpdateLoop(ObservationStatus status)
        {
            log.DebugFormat("ObserverProgressForm received observation status on execution ID: '{0}'",
                            this.observationTicketID);

            //Refresh ProgressBar value.
            this.progressBar.Invoke(
                (Action)(() =>
                {
                    this.progressBar.Maximum = status.TotalIterations;
                    this.progressBar.Value = status.CurrentIteration;
                }));

            //Refresh ProgressBar message.
            this.ultraLabelIterationMessage.Invoke(
                (Action) (() =>
                {
                    this.IterationMessage = string.Format("{0} / {1} ({2} %)", status.CurrentIteration,
                                                              status.TotalIterations, status.Percentage);
                }));
        }


        private void buttonCancel_Click(object sender, EventArgs e)
        {
            log.DebugFormat("ObserverProgressForm cancel pressed. Requesting cancel on execution ID: '{0}'",
                            this.observationTicketID);

            this.CancelButtonEnabled = false;
            ObservationManager.Cancel(this.observationTicketID);

            log.Debug("ObserverProgressForm cancel request sent.");
        }
    }
}
