/*
 * Declares the contract that gateway front ends use for the executive: user authentication and
 * password change, session bookkeeping, licensing, summary figures, role state and host list
 * download. Methods that can fail with an explanation return it through ref parameters.
 */
using TelneLor.Server.Common;
using TelneLor.Server.Common.Licensing;
using System;
using System.Collections.Generic;

namespace TelneLor.Server.RoleMobileGateway.Common
{
  public enum HostListErrorCodes
  {
	  Success,
      CentralizedNotConfigured,
      CentralizedDown,
      LicenseNotFound,
      UsersCountExceededLicense,
      VersionNotSupported,
      FolderDoesNotExist,
      General,
  }

  public interface IExecutive 
  {
    bool AuthenticateUser(string username, string password, ref string returnmessage);
	 
    bool ChangeUserPassword(string username, string password, string currentpassword, ref string returnmessage);
	 
	  void AddSession(SessionInfo ti);
    SessionInfo GetSessionInfo(Guid sessionId);
    SessionInfo GetSessionInfoCloned(Guid sessionId);
    ICollection<SessionInfo> GetSessionInfoList();
    bool CloseSession(Guid sessionId);
    void SessionKeepAlive(Guid sessionId);
    LicenseInformation GetLicenseInformation(string productCode);
	LicenseStatus GetLicenseStatus();
    SummaryInfo GetSummaryInfo();
	bool IsRoleEnabled();
	bool IsRoleRunning();
	/// <summary>
	/// Failures are reported through the ref errorMessage and errorCode. HostListErrorCodes.Success
	/// marks the case where no failure occurred.
	/// </summary>
	byte[] GetHostList(Guid hostListId, ref string errorMessage, ref HostListErrorCodes errorCode);
	Version GatewayVersion { get; }
  }
}
