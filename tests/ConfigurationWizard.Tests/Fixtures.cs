/*
 * Provides the wizard tests' fixtures. WizardDatabase creates a fresh database file in its own
 * temporary folder, keeps one ConfigurationWizardState on it and runs command flows through
 * FlowExecutor; its query helpers open a separate connection for each read. JournalCommand records
 * its execute, rollback and save calls in a shared list and fails when asked. FakeView implements
 * all the step view interfaces with do-nothing methods and plain properties. A test creates a
 * WizardDatabase, usually calls Load, then runs flows and reads back, and disposing the instance
 * deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

using TelneLor.Server.Common;
using TelneLor.Server.Common.PortForwarding;
using TelneLor.Server.Configuration.Tools.Database;
using TelneLor.Server.Configuration.Tools.Registry;
using TelneLor.Server.Configuration.Tools.Services;
using TelneLor.Server.ConfigurationWizard.Common.Commands;
using TelneLor.Server.ConfigurationWizard.Common.Services;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.UI.Views;
using TelneLor.Server.Interfaces;
using Xunit;

// Certificate stores, port bindings and ServicePointManager are process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelneLor.Server.ConfigurationWizard.Tests
{
    /// <summary>
    /// A new server database, made by the product's database setup in a temporary folder, and a
    /// wizard state on it for a machine with the server installed.
    /// </summary>
    public sealed class WizardDatabase : IDisposable
    {
        /// <summary>
        /// One static logger shared by the fixtures, the commands and the tests.
        /// </summary>
        public static readonly ISWLogger Log = new SWLogger();
        /// <summary>
        /// A new GUID in "N" form, 32 hex digits without hyphens, gives each instance its own
        /// folder, so the databases of different tests never share a file.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ConfigurationWizardTests-" + Guid.NewGuid().ToString("N"));

        public WizardDatabase()
        {
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "TelneLorDB.sdf");
            DatabaseOperations.CreateDatabase(file, Log);
            ConnectionString = "Data Source=" + file;
            // The state marks the server as installed and uses localhost until a test sets
            // HostName. ServerSettings starts as a fresh CentralServerSettings with the shared
            // logger.
            State = new ConfigurationWizardState
            {
                ConnectionString = ConnectionString,
                HostName = "localhost",
                InstalledComponents = new InstalledComponentsData { IsServerInstalled = true },
                ServerSettings = new CentralServerSettings(Log)
            };
        }

        public string ConnectionString { get; private set; }

        public ConfigurationWizardState State { get; private set; }

        /// <summary>
        /// Runs the commands as the wizard does: one flow, its connection and transaction first.
        /// </summary>
        internal bool Run(params Func<ConfigurationWizardState, BaseCommand>[] commands)
        {
            // Each Run builds a new list, so the commands of one call are never mixed with those
            // of another.
            var list = new List<BaseCommand> { new CreateDatabaseConnectionCommand(true, State, Log) };
            foreach (var command in commands)
            {
                // Each factory is called with the shared State in the given order, so every
                // command in this flow, and in later Runs, works on the same object.
                list.Add(command(State));
            }
            var executor = new FlowExecutor(list, Log);
            // Success is read as the executor not being cancelled; in the tests, a failing command
            // makes Run return false.
            executor.Execute();
            return !executor.IsCancelled;
        }

        /// <summary>
        /// Loads the settings from the database into the state.
        /// </summary>
        public void Load()
        {
            // Load asserts success, so a failed load stops the test at this point instead of
            // leaving stale settings in the state.
            Assert.True(Run(s => new LoadSettingsCommand(s, Log)));
        }

        public object Query(string sql, params object[] values)
        {
            using (var connection = new SqlCeConnection(ConnectionString))
            {
                connection.Open();
                using (var command = new SqlCeCommand(sql, connection))
                {
                    for (int i = 0; i < values.Length; i++)
                    {
                        command.Parameters.AddWithValue("@p" + i, values[i]);
                    }
                    return command.ExecuteScalar();
                }
            }
        }

        public string Setting(string name)
        {
            // A missing setting gives null. The value is cast, not converted, so the column must
            // hold a string.
            return (string)Query("SELECT [Value] FROM [Settings] WHERE [Name] = @p0", name);
        }

        public bool RoleEnabled(string role)
        {
            // A missing role row yields null, which Convert.ToBoolean turns into false.
            return Convert.ToBoolean(Query("SELECT [Status] FROM [RoleConfiguration] WHERE [Role] = @p0", role));
        }

        public void Dispose()
        {
            try
            {
                // Deletes the folder together with the database file in it. Only IOException is
                // caught, so other failures still surface.
                Directory.Delete(folder, true);
            }
            catch (IOException)
            {
                // A file still held open stays in the temporary folder.
            }
        }
    }

    /// <summary>
    /// A command that writes what is done with it into a shared journal and fails on request.
    /// </summary>
    internal sealed class JournalCommand : BaseCommand
    {
        private readonly string _name;
        private readonly List<string> _journal;
        private readonly bool _fails;

        /// <summary>
        /// The base command gets a fresh state of its own, which this class never touches. The
        /// journal list is shared with the test, which reads the entries afterwards.
        /// </summary>
        internal JournalCommand(string name, List<string> journal, bool fails = false)
            : base(new ConfigurationWizardState(), WizardDatabase.Log)
        {
            _name = name;
            _journal = journal;
            _fails = fails;
        }

        /// <summary>
        /// An optional hook, run inside Execute after the entry is recorded and before success is
        /// set. The tests use it to look at the machine's state in the middle of a flow.
        /// </summary>
        internal Action OnExecute { get; set; }

        public override void Execute()
        {
            // Entries are added under a lock on the list itself, so writers that lock the same
            // list add one entry at a time.
            lock (_journal) { _journal.Add("execute " + _name); }
            OnExecute?.Invoke();
            // With fails set, the command reports failure with an InvalidOperationException
            // carrying its name; otherwise it reports success and no exception. Name "check", for
            // example, records "execute check" and, when failing, gives the exception message
            // "check".
            ExecutionSuccess = !_fails;
            LastException = _fails ? new InvalidOperationException(_name) : null;
        }

        public override void Rollback()
        {
            lock (_journal) { _journal.Add("rollback " + _name); }
        }

        public override void SaveState()
        {
            lock (_journal) { _journal.Add("save " + _name); }
        }
    }

    /// <summary>
    /// Stands in for every step window: the steps only set and read these members.
    /// </summary>
    public sealed class FakeView : IWelcomeView, IInfoView, IExpressProgressBarView, IComponentConfigurationView,
        IExpressFinishView, IInternetProxyVerificationView, IAdvancedFinishView
    {
        /// <summary>
        /// The lifecycle methods do nothing, so a step entering, leaving, pausing or cancelling
        /// changes no view state.
        /// </summary>
        public void OnStepRollback() { }
        public void OnStepEnter() { }
        public void OnStepExit() { }
        public void Pause() { }
        public void Resume() { }
        public void Cancel() { }

        /// <summary>
        /// Delegates stay null until a step assigns them, and the fake never calls them itself.
        /// </summary>
        public Action<ConfigurationWizardMode> OnConfigurationWizardModeChange { get; set; }
        public Func<ConfigurationWizardMode> GetConfigurationWizardMode { get; set; }
        public Action<ProgressBar> Setup { get; set; }
        public Action<Exception> ReportException { get; set; }
        public Func<IList<string>, DialogResult> ShowContinueAndRestartServiceMessage { get; set; }
        public Func<CentralServerSettings> GetServerSettings { get; set; }
        public Func<CentralServerSettings> GetServerSettingCollection { get; set; }
        public Func<NetworkCredential> GetConsoleUserCredentials { get; set; }
        public Func<NetworkCredential> GetAdminConsoleCredentials { get; set; }

        public event Func<string, bool> TestConnection;
        public event Action StateUpdated;
        /// <summary>
        /// Values are plain auto-properties holding null, zero or false until they are set.
        /// </summary>
        public string InternetSessionUrl { get; set; }
        public string OverridenInternetSessionUrl { get; set; }
        public string HelpSetInternetSessionUrlLink { get; set; }
        public string WhyTestConnectionLink { get; set; }
        public string HelpFirewallSettings { get; set; }
        public Func<string> GetSavedInternetSessionUrl { get; set; }
        public Action<string> SaveUrl { get; set; }

        public event Action GetComponentsState;
        public event Action UpdateNow;
        public event Action SaveCentralServerSettings;
        public event Action<bool> SaveInternetProxySettings;
        public event Action<bool> SaveMobileGatewaySettings;
        public event Func<string, int, string, ConnectionResult> TestInternetProxyConnection;
        public event Func<string, int, string, ConnectionResult> TestMobileGatewayConnection;
        public event Action<IDictionary<string, RoleState>> ExecuteSwitchRoleState;
        public Action CancelCurrentAction { get; set; }
        public Action ExecuteExitCommands { get; set; }
        public Action RefreshView { get; set; }
        public Action<int> ReportProgress { get; set; }
        public Action DisplayIPv6Error { get; set; }
        public Action<bool> ShowProgressBar { get; set; }
        public Action HideProgressBar { get; set; }
        public Func<int, X509Certificate2, UnknownCertificateUsageState> NotifyAboutUnknownCerificate { get; set; }
        public Action ReloadState { get; set; }
        public Func<bool> AskToRestart { get; set; }
        public bool IsCentralServerEnabled { get; set; }
        public bool IsInternetProxyEnabled { get; set; }
        public bool IsMobileGatewayEnabled { get; set; }
        public bool IsCentralServerReachable { get; set; }
        public bool IsInternetProxyReachable { get; set; }
        public bool IsMobileGatewayReachable { get; set; }
        public bool IsInternetProxyRemotelyConfigured { get; set; }
        public bool IsMobileGatewayRemotelyConfigured { get; set; }
        public bool IsLocalProxyConnectedToCentralServer { get; set; }
        public bool IsLocalGatewayConnectedToCentralServer { get; set; }
        public string CentalServerHost { get; set; }
        public int CentalServerPort { get; set; }
        public int CommunicationPort { get; set; }
        public int MrcListeningPort { get; set; }
        public MrcForwardingType MrcForwardingType { get; set; }
        public string InternetProxyHost { get; set; }
        public int InternetProxyPort { get; set; }
        public string InternetProxyPairingPassword { get; set; }
        public bool ProxySessionUrlVerified { get; set; }
        public string MobileGatewayHost { get; set; }
        public int MobileGatewayPort { get; set; }
        public string MobileGatewayPairingPassword { get; set; }
        public string WebConnectionBaseUrl { get; set; }
        public int MobileGatewayCommunicationPort { get; set; }
        public string OverridenInternetProxyUrl { get; set; }
        public int ActionsCount { get; set; }
    }
}
