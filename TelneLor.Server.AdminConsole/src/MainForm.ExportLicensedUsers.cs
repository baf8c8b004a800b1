/*
 * Exports licensed users to a CSV file the user picks, running the export on a background task
 * while a progress form shows its progress. A single `cancel` flag is shared by three parties: the
 * progress form's cancel button, the progress callback (which folds in `cancellationToken`), and
 * `ExportCsv`, which receives it by ref. The callbacks run off the UI thread, so every form update
 * goes through `Invoke`. On an exception the progress form is closed, and an error box is shown
 * unless the exception is a cancellation.
 */
using System;
using System.Windows.Forms;
using System.ServiceModel;
using System.Threading.Tasks;

using Csla;

using TelneLor.Server;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.AdminConsole.AppManagement;
using TelneLor.Server.Interfaces;
using TelneLor.Server.LDAP;
using TelneLor.Server.Strings;

using Infragistics.Win.UltraWinTree;
using TelneLor.Server.AdminConsole.RoleCentralServer;
using Infragistics.Win.UltraWinToolbars;
using TelneLor.Server.AdminConsole.Properties;
using Resources = TelneLor.Server.AdminConsole.Properties.Resources;

namespace TelneLor.Server.AdminConsole
{
  public partial class MainForm : Form
  {
    private static readonly ISWLogger _log = new SWLogger();

    private void mniExportLicensedUsers_Click(object sender, System.EventArgs e)
    {
      var fileDialog = new SaveFileDialog()
      {
        Filter = Resources.DWGUICODE_MX0_57 + " (*.csv)|*.csv",
        OverwritePrompt = true,
        Title = Resources.DWGUICODE_MX0_58,
      };

      if (fileDialog.ShowDialog(this) == DialogResult.OK)
      {
        bool cancel = false;
        //show progress form
        var progressForm = new ProgressForm
        {
          Owner = this,
          Text = Resources.DWGUICODE_OK0_10,
          Title = Resources.DWGUICODE_OX0_57,
          Progress = 0
        };
        // The handler writes to the captured local, which is the same variable `ExportCsv` sees
        // through `ref`, so a click reaches the running export.
        progressForm.OnCancelProgress += (dialogS, dialogE) => { cancel = true; };
        progressForm.Show();
        Task.Factory.StartNew(() =>
        {
          try
          {
            var export = new ImportExportLicensedUsers();

            // If cancellation was already requested, this throws `OperationCanceledException`
            // before any file work, and the catch block closes the progress form without an error
            // box.
            cancellationToken.ThrowIfCancellationRequested();
            export.ExportCsv(fileDialog.FileName, ref cancel,
              percentage =>
              {
                // Merges token cancellation into the shared flag, so the export only has to check
                // one flag.
                cancel |= cancellationToken.IsCancellationRequested;
                Invoke(new MethodInvoker(() => { progressForm.Progress = percentage; }));
              },
              (exported, total) =>
              {
                // After a cancel, the completion callback logs and returns, so no result box is
                // shown.
                if (cancel)
                {
                  _log.InfoFormat("Exporting has been canceled");
                  return;
                }

                _log.InfoFormat("Successfully exported {0} out of {1} user(s).", exported, total);
                Invoke(new MethodInvoker(() =>
                {
                  // With nothing to export the bar is set to 100, so the dialog doesn't show 0
                  // next to the result.
                  if (exported == 0 && total == 0)
                  {
                    progressForm.Progress = 100;
                  }
                  MessageBox.Show(
                    string.Format(Resources.DWGUICODE_OK0_57, exported, total),
                    Resources.DWGUICODE_OK0_10,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information
                  );
                }));
              }
            );

            Invoke(new MethodInvoker(() => { ControlBox = true; }));
          }
          catch (Exception ex)
          {
            _log.Error("Exception occured durring exporting users from the Central Server.", ex);
            Invoke(new MethodInvoker(() =>
            {
              progressForm.Close();
              ControlBox = true;
              // Cancellations are logged above but not shown to the user as errors.
              if (!(ex is OperationCanceledException))
              {
                MessageBox.Show(
                  ex.Message,
                  Resources.DWGUICODE_OK0_10,
                  MessageBoxButtons.OK,
                  MessageBoxIcon.Error
                );
              }
            }));
          }
        });
      }
    }

    delegate void Action();
  }
}
