/*
 * Forwards sync, role and license calls to an executive object created by reflection in the
 * current AppDomain. The constructor uses the assembly name recorded by ExecutiveClient and its
 * fixed class name. ExecutiveClient.Instance.Initialize must therefore have found the assembly
 * before any proxy is built; otherwise that name is still empty. Every method passes through, with
 * no caching.
 */
using System;
using System.Runtime.Remoting;
using TelneLor.Server.Common.Licensing;
using TelneLor.Server.RoleCentralServer.Common;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects {
  internal class ExecutiveClientProxy {
    private readonly IExecutive _executive;
    public ExecutiveClientProxy() {
      ObjectHandle handle = AppDomain.CurrentDomain.CreateInstance(
        ExecutiveClient.Instance.InterfaceAssemblyName,
        ExecutiveClient.InterfaceClassName);
      // Unwrap returns the created object. The cast throws if that class does not implement
      // IExecutive.
      _executive = (IExecutive)handle.Unwrap();
    }

    /// <summary>
    /// Signal the sync scheduler that the synchronization schedule has been modified.
    /// </summary>
    public void SetSyncSchedulerEvent() {
      _executive.SetSyncSchedulerEvent();
    }

    /// <summary>
    /// Stop an in-progress synchronization for an enumeration.
    /// </summary>
    /// <param name="sourceId">Enumeration ID</param>
    public void StopSynchronization(Guid sourceId) {
      _executive.StopSynchronization(sourceId);
    }

    public bool IsRoleEnabled() {
      return _executive.IsRoleEnabled();
    }

    public bool IsRoleRunning() {
      return _executive.IsRoleRunning();
    }

    internal LicenseInformation GetLicenseInformation(string productCode) {
      return _executive.GetLicenseInformation(productCode);
    }

    internal LicenseStatus GetLicenseStatus(string productCode) {
      return _executive.GetLicenseStatus(productCode);
    }
  }
}
