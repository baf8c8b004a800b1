using System.Runtime.CompilerServices;

// The product's assemblies that build or read ServerIdentity and ServerPrincipal, fetch the
// certificate identities, or register CslaServiceProtection reach these internal members.
[assembly: InternalsVisibleTo("TelneLor.Server.AdminConsole")]
[assembly: InternalsVisibleTo("TelneLor.Server.Configuration.Tools")]
[assembly: InternalsVisibleTo("TelneLor.Server.ConfigurationWizard.Common")]
[assembly: InternalsVisibleTo("TelneLor.Server.Executive")]
[assembly: InternalsVisibleTo("TelneLor.Server.RoleCentralServer.BusinessObjects")]
[assembly: InternalsVisibleTo("TelneLor.Server.RoleMobileGateway.BusinessObjects")]
[assembly: InternalsVisibleTo("BusinessObjects.Tests")]
