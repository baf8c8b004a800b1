/*
 * Builds a fixed in-process administrator identity for the central server and wraps it in a
 * ServerIdentity through CreateServerIdentity, since the constructor is internal.
 */
using System;
using System.Reflection;
using Csla;
using TelneLor.Server;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects {
  [AuthenticationSecurity]
  public class CentralServerIdentity : IdentityBase {
    internal CentralServerIdentity()
      : base() {
      using (this.BypassPropertyChecks) {
        this.LoadProperty<AuthenticationResultCode>(ResultCodeProp, AuthenticationResultCode.InvalidCredentials);
        // Host version comes from the reflected name of the assembly running this code.
        this.LoadProperty<Version>(HostVersionProp, Assembly.GetExecutingAssembly().GetName().Version);

        this.IsAdministrator = true;
        this.LoginName = "InternalCentralServerIdentity";
      }
    }

    /// <summary>
    /// Empty on purpose: a username fetch loads nothing and keeps the constructor's values.
    /// </summary>
    protected override void DataPortal_Fetch(Csla.Security.UsernameCriteria criteria) {
    }

    public static ServerIdentity CreateServerIdentity() {
      return new ServerIdentity(new CentralServerIdentity());
    }
  }
}
