using System;
using System.Windows.Forms;
using TelneLor.Server;
using TelneLor.Server.AdminConsole.AppManagement;
using TelneLor.Server.AdminConsole.Properties;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using Csla;
using TelneLor.Server.Common.ServiceProvider;
using System.Net.Security;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace TelneLor.Server.AdminConsole
{
  static class Program
  {
    internal static readonly string CertificateValidationResponseKey = "CertificateValidationResponse";
    private static readonly ISWLogger _log = new SWLogger();

    [STAThread]
    static void Main()
    {
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);

      SWLogger.Configure(string.Empty);

      ServiceProvider.Instance.RegisterService(typeof(AppExceptionHandler), new AppExceptionHandler());

      ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

      //make sure that all secure web service calls validate the certificate.
      ServicePointManager.ServerCertificateValidationCallback += ValidateRemoteCertificate;

      ISWLogger log = new SWLogger();
      var appversion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
      log.InfoFormat("Administration console starting. Version: [{0}]", appversion);

      using (LoginForm login = new LoginForm())
      {
        if (login.ShowDialog() != DialogResult.OK)
        {
          return;
        }
        Csla.ApplicationContext.User = login.Principal;
        Csla.ApplicationContext.LocalContext[CertificateValidationResponseKey] = login.CertificateValidationResult;
      }

      // show wait dialog while MainForm is loading
      var waitDialog = ShowWaitDialog();
      var cts = new CancellationTokenSource();
      var mainForm = new MainForm(cts.Token);
      mainForm.BeforeShown += (sender, args) => { CloseWaitDialog(waitDialog); };
      Application.Run(mainForm);

      cts.Cancel();
    }

    private static Form ShowWaitDialog()
    {
      var progressForm = new ProgressForm
      {
        Text = Resources.DWGUICODE_OK0_10,
        Title = Resources.DWGUICODE_AS0_48,
        ProgressStyle = ProgressBarStyle.Marquee,
        CancelButtonEnabled = false,
        CancelButtonVisible = false
      };

      new System.Threading.Thread(() => Application.Run(progressForm))
      {
        Name = "Main form loading wait dialog UI thread",
        ApartmentState = System.Threading.ApartmentState.STA
      }.Start();

      return progressForm;
    }

    private static void CloseWaitDialog(Form waitDialog)
    {
      waitDialog.Invoke((Action) (() => { waitDialog.Close(); }));
    }

    public static bool ValidateRemoteCertificate(object sender, X509Certificate cert,
    X509Chain chain, SslPolicyErrors policyErrors)
    {
      if (policyErrors == SslPolicyErrors.None || CertificateValidation.VerifyServerCertificate(chain))
      {
        //the certificate is valid, we're good to go
        return true;
      }

      //there are errors with the certificate
      //check to see if we've already recorded a response
      if (Csla.ApplicationContext.LocalContext.Contains(CertificateValidationResponseKey))
      {
        var response = (DialogResult) Csla.ApplicationContext.LocalContext[CertificateValidationResponseKey];
        if (response == DialogResult.Cancel)
        {
          //they don't trust the cert so we stop trying
          throw new HandledException(Resources.DWGUICODE_LK0_50);
        }

        //only the certificate the user has already chosen to trust is accepted without asking again
        if (IsCertificateInTrustedPeopleStore(cert))
        {
          return true;
        }
      }

      X509Certificate2 server = new X509Certificate2(cert);
      if (server == null)
      {
        throw new ArgumentException("The server certificate is null.");
      }

      using (var cvForm = new CertificateValidationForm(server))
      {
        DialogResult result = cvForm.ShowDialog();
        Csla.ApplicationContext.LocalContext[CertificateValidationResponseKey] = result;
        if (result == DialogResult.OK)
        {
          //the user has chosen to trust the certificate
          //add the cert to the trusted people store on this system so that we don't 
          //repeat this process on every request
          X509Store store = new X509Store(StoreName.TrustedPeople, StoreLocation.CurrentUser);
          // ReadWrite as well: Mono opens a store read-only for MaxAllowed alone.
          store.Open(OpenFlags.ReadWrite | OpenFlags.MaxAllowed);
          _log.Info("Opened store for adding certificates to local trusted people store for current user");
          store.Add(server);
          _log.Info("Added server certificate to local trusted people store for current user");

          //recheck the certificate validity
          return CertificateValidation.VerifyServerCertificate(server);
        }
        else
        {
          _log.Info("The request to connect to the server was aborted by the user.");
        }

        //they don't trust the cert so we stop trying
        throw new HandledException(Resources.DWGUICODE_LK0_50);
      }
    }

    private static bool IsCertificateInTrustedPeopleStore(X509Certificate cert)
    {
      if (cert == null)
      {
        return false;
      }

      var thumbprint = new X509Certificate2(cert).Thumbprint;
      var store = new X509Store(StoreName.TrustedPeople, StoreLocation.CurrentUser);
      store.Open(OpenFlags.ReadOnly);
      try
      {
        return store.Certificates.Find(X509FindType.FindByThumbprint, thumbprint, false).Count > 0;
      }
      finally
      {
        store.Close();
      }
    }
  }
}
