using System;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects {
  /// <summary>
  /// This singleton class locates the loaded central server executive assembly that is used
  /// to create an instance of the <see cref="IExecutive"/>.
  /// </summary>
  public sealed class ExecutiveClient {

    /// <summary>
    /// The class constant for the central server executive interface to create an instance of.
    /// </summary>
    public const string InterfaceClassName = "TelneLor.Server.RoleCentralServer.Executive.Executive";

    private static readonly ISWLogger _log = new SWLogger();
    private static readonly ExecutiveClient _instance = new ExecutiveClient();

    /// <summary>
    /// A string (<see cref="AssemblyName.FullName"/>) of the name and version of the server executive assembly.
    /// </summary>
    private string _assemblyFullName = string.Empty;

    /// <summary>
    /// Private default constructor.
    /// </summary>
    private ExecutiveClient() {}

    /// <summary>
    /// Initializes the client with stuff needed to operate.
    /// </summary>
    public void Initialize() {
      // Must run after the executive assembly is loaded; assemblies loaded later are not seen.
      AppDomain domain = AppDomain.CurrentDomain;
      foreach (System.Reflection.Assembly assembly in domain.GetAssemblies()) {
        string lowerFullName = assembly.FullName.ToLowerInvariant();
        // Matches case-insensitively on the assembly name and skips the integration-test assembly,
        // whose name also contains the executive name.
        if (lowerFullName.Contains("telnelor.server.rolecentralserver.executive") && !lowerFullName.Contains("telnelor.server.rolecentralserver.executive.integration.tests")) {
          this._assemblyFullName = assembly.FullName;
          _log.Debug("ExecutiveClientObject::Initialize() full assembly name: " + _assemblyFullName);
          // Only the first matching assembly is used; if none is loaded, the name stays empty.
          return;
        }
      }
    }

    /// <summary>
    /// Get an instance of this singleton
    /// </summary>
    public static ExecutiveClient Instance {
      get {
        return _instance;
      }
    }

    /// <summary>
    /// Get the full name of the assembly used to create an instance of the executive class.
    /// </summary>
    public string InterfaceAssemblyName {
      get {
        return this._assemblyFullName;
      }
    }
  }
}
