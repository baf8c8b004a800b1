/*
 * Runs the mobile gateway's remotable executive, which `ExecutiveSubSystems` hands to the protocol
 * library. It signs in mobile users by checking their credentials and then the "DMG" license's
 * enabled-user limit. It passes session calls on to the `SessionManager` singleton and reports
 * license status and gateway version. It returns host lists as UTF-16 bytes, with the failure
 * reason given through ref parameters. The class keeps no instance state, so every call goes
 * through shared singletons and the service provider.
 */
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common.EventLogger;
using TelneLor.Server.Common.Licensing;
using TelneLor.Server.Common.Services;
using TelneLor.Server.Executive;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleMobileGateway.BusinessObjects;
using static TelneLor.Server.RoleMobileGateway.BusinessObjects.CentralServerForwared;
using TelneLor.Server.RoleMobileGateway.Common;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Permissions;
using System.Text;
using L = TelneLor.Server.Strings.Resources;

namespace TelneLor.Server.RoleMobileGateway.Executive
{
    /// <summary>
    /// Deriving from `MarshalByRefObject` means callers in another application domain reach this
    /// object through a proxy rather than a copy; since it holds no fields, every instance behaves
    /// the same.
    /// </summary>
    public class Executive : MarshalByRefObject, IExecutive
    {
        /// <summary>
        /// The logger is static, so all `Executive` instances write through one logger.
        /// </summary>
        private static readonly ISWLogger _log = new TelneLor.Server.Common.SWLogger();

        public Executive()
        {
            _log.Debug("ctor called");
        }

        /// <summary>
        /// Credentials are checked first and the license only after access is granted.
        /// `returnMessage` is set only on failure paths and is left as passed in on success. Every
        /// exception from either stage lands in the catch below and becomes `false`, including the
        /// `ArgumentOutOfRangeException` thrown for unknown codes.
        /// </summary>
        public bool AuthenticateUser(string loginName, string password, ref string returnMessage)
        {
            try
            {
                AuthenticationResultCode authResult = LicensedUser.Authenticate(loginName, password);
                switch (authResult)
                {
                    case AuthenticationResultCode.AccessGranted:
                        {
                            // License status is recomputed on each successful login, so a change
                            // in enabled users takes effect on the next sign-in.
                            var licenseStatus = GetLicenseStatus();
                            switch (licenseStatus)
                            {
                                case LicenseStatus.LicenseNotFound:
                                    returnMessage = L.AuthenticationFailed_LicenseNotFound;
                                    _log.Error("Authentication failed. No license found. Please apply a valid license to the Gateway.");
                                    EventLogger.Instance.LogWarning("Authentication failed. No license found. Please apply a valid license to the Gateway.", EventLogger.EventId.MobileGateway_ClientConnection);
                                    return false;

                                // Reaching the limit still lets users in; only going over it
                                // blocks them. For example, with a maximum of 10, ten enabled
                                // users give `UsersCountAtMaximum` and `true`, while eleven give
                                // `UsersCountExceeded` and `false`.
                                case LicenseStatus.UsersCountInLimit:
                                case LicenseStatus.UsersCountAtMaximum:
                                    string msg = String.Format("The user [{0}] successfully authenticated to the Gateway.", loginName);
                                    _log.Info(msg);
                                    EventLogger.Instance.LogInfo(msg, EventLogger.EventId.MobileGateway_ClientConnection);
                                    return true;
                                case LicenseStatus.UsersCountExceeded:
                                    returnMessage = L.AuthenticationFailed_UsersCountExceeded;
                                    _log.Error("Authentication failed. You have exceeded the available number of licensed users. All connections are blocked until you reduce the number of enabled users or upgrade your license.");
                                    EventLogger.Instance.LogWarning("Authentication failed. You have exceeded the available number of licensed users. All connections are blocked until you reduce the number of enabled users or upgrade your license.", EventLogger.EventId.MobileGateway_ClientConnection);
                                    return false;
                                default:
                                    // This is thrown inside the `try`, so the caller sees the
                                    // technical-issue message rather than the exception.
                                    throw new ArgumentOutOfRangeException("licenseStatus", String.Format(TelneLor.Server.Strings.Resources.Exception_UnknownLicenseStatus, licenseStatus));
                            }
                        }
                    // Account and credential failures are logged under the `ClientAuthentication`
                    // event id, while license failures use `ClientConnection`.
                    case AuthenticationResultCode.AccountDisabled:
                        returnMessage = L.AuthenticationFailed_AccountDisabled;

                        string s = String.Format("Authentication from mobile client failed. The account for user [{0}] is disabled.", loginName);
                        _log.Info(s);
                        EventLogger.Instance.LogWarning(s, EventLogger.EventId.MobileGateway_ClientAuthentication);
                        return false;
                    case AuthenticationResultCode.InvalidCredentials:
                        returnMessage = L.AuthenticationFailed_InvalidCredentials;

                        // `s` is the variable declared in the previous case, because all sections
                        // of one switch share a single scope.
                        s = String.Format("Authentication from mobile client failed. The credentials for user [{0}] are invalid.", loginName);
                        _log.Info(s);
                        EventLogger.Instance.LogWarning(s, EventLogger.EventId.MobileGateway_ClientAuthentication);
                        return false;
                    default:
                        throw new ArgumentOutOfRangeException("authenticationResult", String.Format(TelneLor.Server.Strings.Resources.Exception_UnknownAuthenticationResult, authResult));
                }
            }
            catch (Exception exc)
            {
                // The inner exception's message wins when present; only one level of nesting is
                // inspected.
                string exceptionMessage = exc.Message;
                if (exc.InnerException != null)
                {
                    exceptionMessage = exc.InnerException.Message;
                }

                // The localized prefix and the raw exception text are joined with a space, so the
                // client sees both.
                returnMessage = L.AuthenticationFailed_TechnicalIssues + " " + exceptionMessage;

                string s = "Authentication from mobile client failed. Gateway is experiencing a technical issue. " + exceptionMessage;
                _log.Error(s);
                EventLogger.Instance.LogWarning(s, EventLogger.EventId.MobileGateway_ClientAuthentication);
                return false;
            }
        }

        public bool ChangeUserPassword(string username, string password, string currentpassword, ref string returnmessage)
        {
            return false;
        }

        public void AddSession(SessionInfo si)
        {
            _log.Debug("AddSession called");
            // Session operations pass straight through to the `SessionManager` singleton; this
            // class adds only debug logging.
            SessionManager.Instance.AddSession(si);
        }

        public SessionInfo GetSessionInfo(Guid sessionId)
        {
            _log.Debug("GetSessionInfo called");
            SessionInfo si = SessionManager.Instance.GetSessionInfo(sessionId);
            return si;
        }

        public SessionInfo GetSessionInfoCloned(Guid sessionId)
        {
            _log.Debug("GetSessionInfoCloned called");
            SessionInfo si = SessionManager.Instance.GetSessionInfoCloned(sessionId);
            return si;
        }

        public ICollection<SessionInfo> GetSessionInfoList()
        {
            _log.Debug("GetSessionInfoList called");
            // The list comes from the session manager's `GetClonedSessionsInfo` call, not from the
            // `GetSessionInfo` lookup.
            ICollection<SessionInfo> siList = SessionManager.Instance.GetClonedSessionsInfo();
            return siList;
        }

        public bool CloseSession(Guid sessionid)
        {
            _log.Debug("CloseSession called");
            // Returns whatever the session manager reports for the removal, and does no further
            // check here.
            bool b = SessionManager.Instance.RemoveSession(sessionid);
            return b;
        }

        public void SessionKeepAlive(Guid sessionId)
        {
            _log.Debug("SessionKeepAlive called for session: " + sessionId);
            SessionManager.Instance.KeepAlive(sessionId);
        }

        public LicenseInformation GetLicenseInformation(string productCode)
        {
            _log.Debug("GetLicenseInformation called");
            return LicensingManager.Instance.GetLicenseInformation(productCode);
        }

        public SummaryInfo GetSummaryInfo()
        {
            _log.Debug("GetSummaryInfo called");
            SummaryInfo result = new SummaryInfo();
            // A fresh `SummaryInfo` is built on each call, and its byte counters are filled in
            // before it is returned.
            result.UpdateBytesSentReceived();
            return result;
        }

        public Version GatewayVersion
        {
            get
            {
                // Reads the version of the assembly containing this code, not that of the calling
                // application.
                return Assembly.GetExecutingAssembly().GetName().Version;
            }
        }

        /// <summary>
        /// Returns `LicenseNotFound` when no "DMG" license is loaded. Otherwise it compares the
        /// count of enabled users with the license's `MaxEnabledUsers`: equal gives
        /// `UsersCountAtMaximum`, greater gives `UsersCountExceeded`, and fewer gives
        /// `UsersCountInLimit`. For example, with a maximum of 5, three users are in limit, five
        /// are at maximum and six have exceeded it.
        /// </summary>
        public LicenseStatus GetLicenseStatus()
        {
            _log.Debug("GetLicenseStatus called");
            // Check Number of Users
            LicenseInformation dmgLicense = GetLicenseInformation("DMG");
            if (dmgLicense == null)
            {
                _log.Debug("License not found.");
                return LicenseStatus.LicenseNotFound;
            }
            // `Convert.ToInt32` throws if the license value cannot be converted; during sign-in
            // that surfaces as a technical-issue failure.
            int maxEnabledUsers = Convert.ToInt32(dmgLicense.MaxEnabledUsers);
            _log.DebugFormat("MaxEnabledUsers {0}", maxEnabledUsers);

            // Only enabled users are counted, so disabled accounts do not use up license seats.
            int enabledUsersCount = LicensedUser.GetUsersCount(LicensedUser.CountRestriction.EnabledUsers);
            if (enabledUsersCount == maxEnabledUsers)
            {
                return LicenseStatus.UsersCountAtMaximum;
            }
            else if (enabledUsersCount > maxEnabledUsers)
            {
                return LicenseStatus.UsersCountExceeded;
            }
            return LicenseStatus.UsersCountInLimit;
        }

        public bool IsRoleEnabled()
        {
            // Both role queries resolve the `ExecutiveSubSystems` instance from the service
            // provider on each call and read its current flags.
            IExecutiveSubSystems ess = TelneLor.Server.Common.ServiceProvider.ServiceProvider.Instance.GetService<ExecutiveSubSystems>();
            return ess.Enabled;
        }

        public bool IsRoleRunning()
        {
            IExecutiveSubSystems ess = TelneLor.Server.Common.ServiceProvider.ServiceProvider.Instance.GetService<ExecutiveSubSystems>();
            return ess.IsRunning;
        }

        /// <summary>
        /// Returns `null` on every failure path and sets `errorMessage` and `errorCode` to say why.
        /// On success only `errorCode` is set, and `errorMessage` keeps its incoming value.
        /// </summary>
        public byte[] GetHostList(Guid hostListId, ref string errorMessage, ref HostListErrorCodes errorCode)
        {
            _log.Info("Host List requested from Mobile Gateway executive.");
            try
            {
                string infoJson = HostList.GetHostList(hostListId);
                // A null or empty JSON result is treated as the requested folder no longer
                // existing, not as an empty list.
                if (string.IsNullOrEmpty(infoJson))
                {
                    _log.Info("The current folder has changed and is not valid any more. Please refresh your folder to see the changes.");

                    errorMessage = L.DWLIBCODE_LK0_4;
                    errorCode = HostListErrorCodes.FolderDoesNotExist;
                    return null;
                }

                errorCode = HostListErrorCodes.Success;
                // `Encoding.GetEncoding("UTF-16")` is little-endian, and `GetBytes` adds no
                // byte-order mark, so the receiver must assume that encoding.
                return Encoding.GetEncoding("UTF-16").GetBytes(infoJson);
            }
            catch (CentralizedNotConfiguredException)
            {
                // Each known exception maps to its own error code and message, then falls through
                // to the shared `null` return at the end.
                _log.Warn("CentralizedNotConfiguredException occured during getting host list for mobile device.");
                errorMessage = L.DWLIBCODE_LK0_22;
                errorCode = HostListErrorCodes.CentralizedNotConfigured;
            }
            catch (CentralizedDownException)
            {
                _log.Error("CentralizedDownException occured during getting host list for mobile device.");
                errorMessage = L.DWLIBCODE_LK0_23;
                errorCode = HostListErrorCodes.CentralizedDown;
            }
            catch (LicenseNotFoundException)
            {
                _log.Error("LicenseNotFoundException occured during getting host list for mobile device.");
                errorMessage = L.DWLIBCODE_LK0_24;
                errorCode = HostListErrorCodes.LicenseNotFound;

            }
            catch (UsersCountExceededLicenseException)
            {
                _log.Error("UsersCountExceededLicenseException occured during getting host list for mobile device.");
                errorMessage = L.DWLIBCODE_LK0_25;
                errorCode = HostListErrorCodes.UsersCountExceededLicense;
            }
            catch (VersionNotSupportedException ex)
            {
                _log.Error("VersionNotSupportedException occured during getting host list for mobile device.", ex);
                errorMessage = L.DWLIBCODE_LK0_27;
                errorCode = HostListErrorCodes.VersionNotSupported;
            }
            catch (Exception ex)
            {
                // This catch-all comes last so the specific handlers above take precedence;
                // anything else is reported as `General`.
                _log.Error("Exception occured during getting host list for mobile device.", ex);
                errorMessage = L.DWLIBCODE_LK0_26;
                errorCode = HostListErrorCodes.General;
            }
            // Reached only after one of the catch blocks has set the error outputs.
            return null;
        }
    }
}
