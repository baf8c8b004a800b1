/*
 * Holds the state that the wizard's steps share while it runs: the settings loaded for the central
 * server, the current step and mode, the database connection and transaction in use, and the
 * pairing passwords entered for the remote roles. It has no behaviour of its own, and any holder
 * can set every property.
 */
namespace TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement
{
    using System.Data;

    using Common.WizardComponents.Step;

    using TelneLor.Server.Configuration.Tools.Registry;

    public class ConfigurationWizardState
    {
        public CentralServerSettings ServerSettings { get; set; }

        public ConfigurationWizardMode ConfigurationWizardMode { get; set; }

        public bool IsFinished { get; set; }

        public ConfigurationWizardStepBase Current { get; set; }

        public InstalledComponentsData InstalledComponents { get; set; }

        public string HostName { get; set; }

        public IDbConnection DbConnection { get;  set; }

        public IDbTransaction Transaction { get; set; }
        public string ConnectionString { get; set; }

        public string OtiProxyPairingPassword { get; set; }

        public string MobileGatewayPairingPassword { get; set; }
    }
}
