/*
 * Runs a per-call WCF service that signs console clients in against licensed user accounts, issues
 * and manages ticket-backed licensed sessions, and opens and stops OTI remote sessions for
 * signed-in users. Authenticate runs a fixed chain: input shape checks, credential check, license
 * status check, session creation, then lookups of list root ids while the new ticket's identity is
 * in scope; it ends by returning the serialized ticket. The other ticket-taking operations first
 * resolve the ticket into a LicensedSession through ValidateInputTicket, then refresh, release or
 * use that session. License data always comes from the GetLicenseMethod delegate, so it must be
 * assigned before any operation that reads license status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using TelneLor.Server.Common;
using TelneLor.Server.Common.AuthenticationHelpers;
using TelneLor.Server.Common.WcfServiceHelpers;
using TelneLor.Server.Common.Licensing;
using TelneLor.Server.Interfaces;
using TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.Interfaces;
using TelneLor.Server.ServiceContracts;
using TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts;
using TelneLor.Server.ServiceContracts.Shared.CommunicationContracts;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.RoleCentralServer.Common;
using TelneLor.Server.RoleCentralServer.BusinessObjects;
using UserLicenseType = TelneLor.Server.RoleCentralServer.BusinessObjects.LicensedUser.UserLicenseType;
using ChangePasswordResult = TelneLor.Server.RoleCentralServer.BusinessObjects.LicensedUser.ChangePasswordResult;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement;

namespace TelneLor.Server.RoleCentralServer.Services.Implementation
{
    /// <summary>
    /// PerCall instancing gives every call a fresh instance, so the constructor and its settings
    /// reads run once per call and instance fields are never shared between calls; only the static
    /// console list is shared.
    /// </summary>
    [ServiceBehavior(
      InstanceContextMode = InstanceContextMode.PerCall,
      ConcurrencyMode = ConcurrencyMode.Multiple, 
      Namespace = "http://www.vendor.example/telnelor/oti/centralserver")]
    public class CentralServer : CentralServerServiceBase, ICentralServer
    {
        /// <summary>
        /// Consoles accepted by ValidateAuthenticateInput. MG can be translated by
        /// TranslateConsoleType but is not listed here, so an MG request to Authenticate is
        /// rejected before any credentials are checked.
        /// </summary>
        private static readonly ConsoleType[] supportedClients = new ConsoleType[2] { ConsoleType.DRS, ConsoleType.MRC };
        /// <summary>
        /// Used only by the constructor to read the TCP server and OTI proxy settings.
        /// </summary>
        private ISettingsCache _settingsCache;
        private string _centralServer_TcpServerAddress;
        private string _otiProxy_Host;
        private int _centralServer_TcpServerPort;
        /// <summary>
        /// Ticket refresh interval sent to the client in ProvisionedSettings; it starts at the
        /// default of 5 minutes unless the property is set before Authenticate runs.
        /// </summary>
        private int _authenticationTicketRefreshIntervalInMinutes = DefaultAuthenticationTicketRefreshIntervalInMinutes;
        public int AuthenticationTicketRefreshIntervalInMinutes
        {
            get { return _authenticationTicketRefreshIntervalInMinutes; }
            set { _authenticationTicketRefreshIntervalInMinutes = value; }
        }

        public static readonly int DefaultAuthenticationTicketRefreshIntervalInMinutes = 5;

        /// <summary>
        /// Number of ticket refresh attempts sent to the client in ProvisionedSettings; it starts
        /// at the default of 3.
        /// </summary>
        private int _authenticationTicketRefreshAttempts = DefaultAuthenticationTicketRefreshAttempts;
        public int AuthenticationTicketRefreshAttempts
        {
            get { return _authenticationTicketRefreshAttempts; }
            set { _authenticationTicketRefreshAttempts = value; }
        }

        public static readonly int DefaultAuthenticationTicketRefreshAttempts = 3;

        /// <summary>
        /// Invoked anew on every license lookup, so each check sees whatever license the delegate
        /// returns at that moment rather than a cached copy.
        /// </summary>
        public Func<ILicense> GetLicenseMethod { get; set; }

        /// <summary>
        /// Maps a user license type to a selector for its status on the current license. Only DRS
        /// and MRC have entries, so for any other type HasValidLicense finds no selector and
        /// reports the license as invalid with an empty message.
        /// </summary>
        private Dictionary<UserLicenseType, Tuple<Func<ILicense, LicenseStatus>>> licenseMap = new Dictionary<UserLicenseType, Tuple<Func<ILicense, LicenseStatus>>>() { { UserLicenseType.DRS, new Tuple<Func<ILicense, LicenseStatus>>(x => x.LicenseStatusDRS) }, { UserLicenseType.MRC, new Tuple<Func<ILicense, LicenseStatus>>(x => x.LicenseStatusMRC) } };

        /// <summary>
        /// Reads the TCP server address, TCP port and OTI proxy host once, so AcquireOtiSession can
        /// copy them into its response without going back to the cache.
        /// </summary>
        public CentralServer(ISettingsCache settingsCache, ISWLogger logger)
            : base(logger)
        {
            _settingsCache = settingsCache;

            ISetting settingTcpIpAddress = _settingsCache.GetSetting(CommonConstants.CentralServer_TcpServerIpAddress);
            _centralServer_TcpServerAddress = settingTcpIpAddress.Value;

            var settingTcpPort = _settingsCache.GetSetting(CommonConstants.CentralServer_TcpServerPort);
            _centralServer_TcpServerPort = settingTcpPort.GetInt32Value();

            var settingOtiProxy_Host = _settingsCache.GetSetting(CommonConstants.CentralServer_OTIProxyCSLAHost);
            _otiProxy_Host = settingOtiProxy_Host.Value;
        }

        /// <summary>
        /// Only MRC selects the MRC information; every other license type, including DRS and the
        /// enum default, gets the DRS information.
        /// </summary>
        private LicenseInformation GetLicenseInformation(UserLicenseType licenseType)
        {
            ILicense license = GetLicenseMethod();
            LicenseInformation result = null;

            if (licenseType == UserLicenseType.MRC)
            {
                result = license.LicenseInformationMRC;
            }
            else
            {
                result = license.LicenseInformationDRS;
            }

            return result;
        }

        /// <summary>
        /// Turns the server-side license information into the contract sent to clients. The license
        /// type goes out as the enum's integer value, Upgradable is always true, and the installed
        /// version comes from BuildInfo rather than from the license.
        /// </summary>
        private LicenseInfo CreateClientLicenseInfo(UserLicenseType licenseType)
        {
            LicenseInformation licInfo = GetLicenseInformation(licenseType);

            var result = new LicenseInfo
            {
                ActivationKey = licInfo.ActivationKey,
                Expiration = licInfo.Expiration,
                ExpirationDaysLeft = licInfo.ExpirationDaysLeft,
                LicenseType = licInfo.Type,
                UserLicenseType = (int)licenseType,
                MaintenanceExpiration = licInfo.MaintenanceExpiration,
                Upgradable = true,
                IsOtiEnabled = licInfo.IsOtiEnabled,
                InstalledProductVersion = BuildInfo.Version,
                InstalledProductVersionSpecification = BuildInfo.ProductVersionSpecification
            };

            return result;
        }

        /// <summary>
        /// Checks the request's shape before any account lookup, in this order: input present,
        /// console type in the supported list, user name non-empty and password non-null, then
        /// computer id non-empty and computer name non-empty. An empty password passes here because
        /// only null is rejected.
        /// </summary>
        private void ValidateAuthenticateInput(AuthenticateInput input)
        {
            if (input == null)
            {
                ThrowAuthenticationError(Strings.Resources.RoleCentralServer_Authenticate_InputIsNotInitialized, AuthenticationErrorCode.General);
                return;
            }

            bool supported = supportedClients.Contains(input.ConsoleType);

            if (!supported)
            {
                ThrowAuthenticationError(Strings.Resources.DWLIBCODE_AS0_7, AuthenticationErrorCode.General);
            }

            if (String.IsNullOrEmpty(input.UserName) || input.Password == null)
            {
                ThrowAuthenticationError(Strings.Resources.RoleCentralServer_Authenticate_UserCredentialsAreImproperlyInitialized, AuthenticationErrorCode.General);
            }

            if (input.ComputerId == null || input.ComputerId.Length == 0 || String.IsNullOrEmpty(input.ComputerName))
            {
                ThrowAuthenticationError(Strings.Resources.RoleCentralServer_Authenticate_ComputerIDIsImproperlyInitialized, AuthenticationErrorCode.General);
            }
        }

        /// <summary>
        /// Turns the result of a password change into a ChangePasswordError fault. Success is the
        /// only value that returns quietly; wrong current password and unknown user get their own
        /// messages, and any other value gets the generic message.
        /// </summary>
        private void VerifyChangePasswordResult(ChangePasswordResult changePasswordResult)
        {
            switch (changePasswordResult)
            {
                case ChangePasswordResult.WrongCurrentPassword:
                    {
                        ThrowAuthenticationError(Strings.Resources.RoleCentralServer_ChangePassword_InvalidCurrentPassword, AuthenticationErrorCode.ChangePasswordError);
                        break;
                    }

                case ChangePasswordResult.UserNotFound:
                    {
                        ThrowAuthenticationError(Strings.Resources.RoleCentralServer_ChangePassword_UserDoesntExist, AuthenticationErrorCode.ChangePasswordError);
                        break;
                    }

                case ChangePasswordResult.Success:
                    {
                        break;
                    }

                default:
                    {
                        ThrowAuthenticationError(Strings.Resources.RoleCentralServer_ChangePassword_UnknownError, AuthenticationErrorCode.ChangePasswordError);
                    }
                    break;
            }
        }

        /// <summary>
        /// Maps the contract console type to the session's console type, with MG becoming
        /// MobileGateway. Any other value throws NotSupportedException; inside Authenticate only
        /// DRS and MRC reach this point, because input validation has already rejected the rest.
        /// </summary>
        private LicensedSession.EConsoleType TranslateConsoleType(TelneLor.Server.ServiceContracts.RoleCentralServer.CentralService.CommunicationContracts.ConsoleType type)
        {
            LicensedSession.EConsoleType result;
            switch (type)
            {
                case ConsoleType.DRS:
                    {
                        result = LicensedSession.EConsoleType.DRS;
                        break;
                    }

                case ConsoleType.MG:
                    {
                        result = LicensedSession.EConsoleType.MobileGateway;
                        break;
                    }

                case ConsoleType.MRC:
                    {
                        result = LicensedSession.EConsoleType.MRC;
                        break;
                    }

                default:
                    {
                        throw new NotSupportedException("Unsupported .");
                    }
            }

            return result;
        }

        /// <summary>
        /// Authenticates by the caller's Windows SID when the helper reports the credentials as
        /// Windows-type, and by user name and password otherwise. It returns the user id and sets
        /// the user's license type and password-change flag through out parameters.
        /// InvalidCredentials gives a credentials fault, AccessGranted and AccountDisabled go on to
        /// the license checks, and any other result code throws NotSupportedException.
        /// </summary>
        private Guid VerifyCredentials(AuthenticateInput input, out UserLicenseType licenseType, out bool isPasswordChangeRequired)
        {
            licenseType = default(UserLicenseType);
            isPasswordChangeRequired = false;
            bool isWindowsAuth = WindowsAuthenticationHelper.IsCredentialsForWindowsAuthType(input.UserName, input.Password);

            var authentication = isWindowsAuth ? LicensedUser.Authenticate(WindowsAuthenticationHelper.GetSid()) : LicensedUser.Authenticate(input.UserName, input.Password);

            if (AuthenticationResultCode.InvalidCredentials == authentication.Code)
            {
                ThrowAuthenticationError(Strings.Resources.DWLIBCODE_AS0_3, AuthenticationErrorCode.General);
            }
            else if (AuthenticationResultCode.AccountDisabled == authentication.Code || authentication.Code == AuthenticationResultCode.AccessGranted)
            {
                // The license type is read for both granted and disabled accounts, so a disabled
                // account still has its console compatibility checked first.
                licenseType = authentication.LicenseType.Value;

                // The same DRS/MRC restriction as supportedClients, checked again so that this
                // method does not rely on prior validation.
                bool supportedClientType = ConsoleType.DRS == input.ConsoleType || ConsoleType.MRC == input.ConsoleType;

                if (!supportedClientType)
                {
                    throw new NotSupportedException("Implementation supports only DRS and MRC consoles.");
                }

                // A DRS console needs a DRS license, while an MRC console accepts either DRS or
                // MRC. For example, an MRC-licensed user opening a DRS console gets the AS0_1
                // fault, but a DRS-licensed user may open either console.
                if (ConsoleType.DRS == input.ConsoleType && licenseType != UserLicenseType.DRS)
                {
                    ThrowAuthenticationError(Strings.Resources.DWLIBCODE_AS0_1, AuthenticationErrorCode.General);
                }
                else if (input.ConsoleType == ConsoleType.MRC && (licenseType != UserLicenseType.DRS && licenseType != UserLicenseType.MRC))
                {
                    ThrowAuthenticationError(Strings.Resources.DWLIBCODE_AS0_2, AuthenticationErrorCode.General);
                }

                // The disabled-account fault comes after the compatibility checks, so a disabled
                // user on an incompatible console sees the compatibility message first.
                if (AuthenticationResultCode.AccountDisabled == authentication.Code)
                {
                    ThrowAuthenticationError(Strings.Resources.DWLIBCODE_AS0_6, AuthenticationErrorCode.General);
                }

                // Only reached for accounts that passed every check above, so the flag is read
                // only on the success path.
                isPasswordChangeRequired = authentication.IsPasswordChangeRequired.Value;
            }
            else
            {
                throw new NotSupportedException(string.Format("Unsupported 'LicensedUser.AuthenticationResultCode': {0}.", authentication.ToString()));
            }

            return authentication.UserId.Value;
        }

        /// <summary>
        /// Reads the status for the given license type from the current license. LicenseNotFound
        /// and UsersCountExceeded return false with their own messages; every other status counts
        /// as valid. A license type with no map entry returns false with an empty message.
        /// </summary>
        private bool HasValidLicense(UserLicenseType licenseType, out string errorMessage)
        {
            bool hasValidLicense = false;
            errorMessage = String.Empty;

            ILicense license = GetLicenseMethod();

            Tuple<Func<ILicense, LicenseStatus>> information;
            if (licenseMap.TryGetValue(licenseType, out information))
            {
                var licenseStatus = information.Item1(license);
                switch (licenseStatus)
                {
                    case LicenseStatus.LicenseNotFound:
                        {
                            errorMessage = Strings.Resources.DWLIBCODE_AS0_17;
                            break;
                        }
                    case LicenseStatus.UsersCountExceeded:
                        {
                            errorMessage = Strings.Resources.DWLIBCODE_OK0_3;
                            break;
                        }
                    default:
                        {
                            hasValidLicense = true;
                            break;
                        }
                }
            }

            return hasValidLicense;
        }

        /// <summary>
        /// When a session is given and the license check fails, the session is released before the
        /// fault is raised, so a refresh that fails does not leave the session open. Authenticate
        /// passes null because no session exists yet at that point.
        /// </summary>
        private void VerifyLicense(LicensedSession session, UserLicenseType licenseType)
        {
            string errorMessage;

            if (!HasValidLicense(licenseType, out errorMessage))
            {
                if (session != null)
                {
                    session.ReleaseLicensedSession();
                }

                ThrowAuthenticationError(errorMessage, AuthenticationErrorCode.General);
            }
        }

        /// <summary>
        /// Reloads the user from the session's user id, so the license check runs against the
        /// user's current license type rather than the type seen at login. If the user no longer
        /// exists, the session is released and the credentials fault is raised.
        /// </summary>
        private void VerifyLicense(LicensedSession session)
        {
            //license-based access
            LicensedUser user = LicensedUser.GetLicensedUser(session.UserId, string.Empty);
            if (user == null)
            {
                session.ReleaseLicensedSession();
                ThrowAuthenticationError(Strings.Resources.DWLIBCODE_AS0_3, AuthenticationErrorCode.General);
            }

            VerifyLicense(session, user.LicenseType);
        }

        /// <summary>
        /// Handles the user's sessions on other computers, matched by byte-wise ComputerId
        /// comparison, and then creates and saves a new session. Sessions on the same computer id
        /// are left alone either way. With the close flag set, other-computer sessions are
        /// released; otherwise their distinct computer names are joined with commas into the fault.
        /// For example, sessions on A, B, B and the current C give "A,B".
        /// </summary>
        private LicensedSession CreateLicensedSession(Guid userId, AuthenticateInput input)
        {
            LicensedSessionList sessionList = LicensedSessionList.GetLicensedSessions(userId);
            if (input.CloseAllSessionsOnAnotherComputers)
            {
                // The Where query is lazy and is only evaluated when the foreach enumerates it.
                var otherSessions = sessionList.Where(testee => !ComparisonHelper.ByteArrayEqual(testee.ComputerId, input.ComputerId));
                foreach (var otherSession in otherSessions)
                {
                    otherSession.ReleaseLicensedSession();
                }
            }
            else
            {
                string[] otherComputerNames = sessionList.Where(testee => !ComparisonHelper.ByteArrayEqual(testee.ComputerId, input.ComputerId)).Select(item => item.ComputerName).Distinct().ToArray();

                bool alreadyLoggedOn = otherComputerNames.Length > 0;
                if (alreadyLoggedOn)
                {
                    var errorMessage = String.Format(Strings.Resources.DWLIBCODE_AS0_4, String.Join(",", otherComputerNames));
                    ThrowAuthenticationError(errorMessage, AuthenticationErrorCode.ExistSessionsOnAnotherComputer);
                }
            }

            LicensedSession.EConsoleType consoleType = TranslateConsoleType(input.ConsoleType);
            LicensedSession session = LicensedSession.CreateLicensedSession(consoleType, userId, input.ComputerName, input.ComputerId);
            // The session is saved before it is returned, so it exists in storage before its
            // ticket goes to the client.
            session.Save();

            return session;
        }

        /// <summary>
        /// Verifies credentials, creates authentication ticket and checks if input computer is already authenticated.
        /// </summary>
        /// <param name="input">Input data for credentials, client type and input computer.</param>
        /// <exception cref="FaultException{AuthenticationErrorFault}">Thrown if client type is not supported or credentials aren't correct</exception>
        public AuthenticateOutput Authenticate(AuthenticateInput input)
        {
            AuthenticateOutput result = null;

            // All of the steps run inside WrapExceptions, and result is only assigned at the end
            // of the lambda after every check has passed.
            WrapExceptions("Authenticate", () =>
            {
                // Input validation
                ValidateAuthenticateInput(input);

                UserLicenseType licenseType;
                bool isPasswordChangeRequired;
                Guid userId = VerifyCredentials(input, out licenseType, out isPasswordChangeRequired);

                // The license is checked before the session is created, so null is passed and
                // there is nothing to release if the check fails.
                VerifyLicense(null, licenseType);

                LicensedSession session = CreateLicensedSession(userId, input);

                // The TryGet calls assign these through their out parameters; their return values
                // are not checked, so whatever they write is what the client receives.
                var personalHostListRootId = Guid.Empty;
                var globalHostListRootId = Guid.Empty;
                var unattendedAgentListRootId = Guid.Empty;

                // The list lookups run while a WcfIdentity built from the new session's ticket is
                // in scope, and that identity is disposed as soon as they finish.
                using (var idn = new WcfIdentity(session.Ticket))
                {
                    HostList.TryGetPersonalHostListId(userId, out personalHostListRootId);
                    HostList.TryGetGlobalHostListId(out globalHostListRootId);
                    UnattendedAgentList.TryGetUnattendedAgentsListId(out unattendedAgentListRootId);
                }

                result = new AuthenticateOutput
                {
                    LicenseInfo = CreateClientLicenseInfo(licenseType),
                    ProvisionedSettings = new ProvisionedSettings()
                    {
                        TicketRefreshIntervalInMinutes = _authenticationTicketRefreshIntervalInMinutes,
                        TicketRefreshAttempts = _authenticationTicketRefreshAttempts
                    },
                    GlobalHostListRootId = globalHostListRootId,
                    PersonalHostListRootId = personalHostListRootId,
                    UnattendedAgentsListRootId = unattendedAgentListRootId,
                    Ticket = TicketHelper.SerializeTicket(session.Ticket),
                    IsPasswordChangeRequired = isPasswordChangeRequired
                };

            });

            return result;
        }

        /// <summary>
        /// The license is rechecked against the user's current record before the session is
        /// refreshed, so a session whose license is no longer valid is released rather than
        /// extended.
        /// </summary>
        public void RefreshAuthenticationTicket(byte[] ticket)
        {
            WrapExceptions("RefreshAuthenticationTicket", delegate ()
            {
                LicensedSession licSession = ValidateInputTicket(ticket);
                VerifyLicense(licSession);
                licSession.RefreshLicensedSession();
            });
        }

        /// <summary>
        /// Releases the session behind the ticket without any license check.
        /// </summary>
        public void CloseAuthenticationTicket(byte[] ticket)
        {
            WrapExceptions("CloseAuthenticationTicket", delegate ()
            {
                LicensedSession licSession = ValidateInputTicket(ticket);
                licSession.ReleaseLicensedSession();
            });
        }

        /// <summary>
        /// Raises a general fault when the user's license information does not enable OTI. A
        /// missing user throws a plain Exception instead of an authentication fault.
        /// </summary>
        private void VerifyLicensePermitsOti(Guid userId)
        {
            LicensedUser user = LicensedUser.GetLicensedUser(userId, string.Empty);
            if(user == null)
            {
                throw new Exception("Session is wrong: user not found.");
            }

            LicenseInformation licInfo = GetLicenseInformation(user.LicenseType);
            if (!licInfo.IsOtiEnabled)
            {
                ThrowGeneralFaultException(Strings.Resources.DWLIBCODE_AS0_15);
            }
        }

        /// <summary>
        /// Validates and refreshes the ticket, checks that the license allows OTI, then creates an
        /// OTI session for the caller's IP address and user id. The response combines the new
        /// session's id and web URL with the TCP server address, port and proxy host read in the
        /// constructor.
        /// </summary>
        public SessionInformation AcquireOtiSession(string userName, byte[] ticket)
        {
            LicensedSession licSession = null;
            WrapExceptions("RefreshAuthenticationTicket", delegate ()
            {
                licSession = ValidateInputTicket(ticket);
                licSession.RefreshLicensedSession();
            });
            VerifyLicensePermitsOti(licSession.UserId);

            SessionInformation oti = null;

            try
            {
                string remoteAddress = WcfServiceTools.GetClientIpAddress();
                OtiSession session = null;
                string agentDownloadUrl = string.Empty;
                int agentConnectivityStatus = 0;
                OtiSession.Create(remoteAddress, licSession.UserId, true, out session, out agentDownloadUrl, out agentConnectivityStatus);

                oti = new SessionInformation();
                oti.SessionId = session.SessionId;
                oti.WebConnectionUrl = session.WebConnectionUrl;
                oti.TcpServerAddress = _centralServer_TcpServerAddress;
                oti.TcpServerPort = _centralServer_TcpServerPort;
                oti.OtiProxyHostAddress = _otiProxy_Host;
                oti.AgentDownloadUrl = agentDownloadUrl;
                oti.AgentConnectivityStatus = agentConnectivityStatus;
                return oti;
            }
            catch (RoleOTIProxy.BusinessObjects.SessionManagement.SessionGeneration.SessionGenerationException ex)
            {
                Logger.Error(ex.Message);
                ThrowGeneralFaultException(ex.Message);
                throw;
            }
            catch (RoleOTIProxy.BusinessObjects.OtiNotAvailableException ex)
            {
                Logger.Error(ex.Message);
                ThrowGeneralFaultException(Strings.Resources.DWLIBCODE_AS0_16);
                throw;
            }
            catch (Exception ex)
            {
                Logger.Error(String.Format("CentralServer - Exception caught during mrc session id creation. Exception message: {0}, stack trace: {1}.",
                                                ex.Message, ex.StackTrace));
                throw;
            }
        }

        /// <summary>
        /// Stops remote OTI session.
        /// </summary>
        /// <param name="sessionId">Remote session identifier</param>
        /// <param name="ticket">Central server ticket</param>
        public void TerminateOtiSession(string sessionId, byte[] ticket)
        {
            // Assigned inside the wrapped delegate so the ownership check below can use the
            // session's user id.
            LicensedSession licSession = null;
            WrapExceptions("RefreshAuthenticationTicket", delegate ()
            {
                licSession = ValidateInputTicket(ticket);
                licSession.RefreshLicensedSession();
            });

            try
            {
                // Only the user the session was created for may stop it.
                if (RoleOTIProxy.BusinessObjects.SessionManagement.OtiSession.Fetch(sessionId).UserId != licSession.UserId)
                {
                    ThrowAuthenticationError(Strings.Resources.RoleCentralServer_TerminateOtiSession_SessionOfAnotherUser);
                }
                RoleOTIProxy.BusinessObjects.SessionManagement.OtiSession.StopSession(sessionId, true);
            }
            catch (Exception ex)
            {
                Logger.Error(String.Format("CentralServer - Exception caught during mrc session drop. Session id: {0}, Exception message: {1}, stack trace: {2}",
                                                sessionId, ex.Message, ex.StackTrace));
                throw;
            }
        }

        /// <summary>
        /// Both passwords must be non-blank, and whitespace-only values count as blank; this is
        /// checked before the ticket is resolved. The user is then loaded from the session and the
        /// current password is verified with the stored login name. Only InvalidCredentials stops
        /// the change at that step. The ticket is resolved but not refreshed.
        /// </summary>
        public void ChangePassword(byte[] ticket, string loginName, string currentPassword, string newPassword)
        {
            WrapExceptions("ChangePassword", delegate ()
            {
                if (string.IsNullOrEmpty(currentPassword) || string.IsNullOrWhiteSpace(currentPassword))
                {
                    ThrowAuthenticationError(Strings.Resources.RoleCentralServer_ChangePassword_InvalidCurrentPassword, AuthenticationErrorCode.ChangePasswordError);
                }

                if (string.IsNullOrEmpty(newPassword) || string.IsNullOrWhiteSpace(newPassword))
                {
                    ThrowAuthenticationError(Strings.Resources.RoleCentralServer_ChangePassword_IncorrectNewPassword, AuthenticationErrorCode.ChangePasswordError);
                }

                LicensedSession licSession = ValidateInputTicket(ticket);

                LicensedUser user = LicensedUser.GetLicensedUser(licSession.UserId, string.Empty);

                // A user record whose id is Guid.Empty is treated the same as a missing user.
                if (user == null || user.UserId.Equals(Guid.Empty))
                {
                    ThrowAuthenticationError(Strings.Resources.RoleCentralServer_ChangePassword_UserDoesntExist, AuthenticationErrorCode.ChangePasswordError);
                }

                var passwordVerifiedResult = LicensedUser.Authenticate(user.LoginName, currentPassword);

                if (AuthenticationResultCode.InvalidCredentials == passwordVerifiedResult.Code)
                {
                    ThrowAuthenticationError(Strings.Resources.DWLIBCODE_AS0_3, AuthenticationErrorCode.General);
                }

                // The change goes through the stored user id and login name, and its outcome is
                // turned into a fault by VerifyChangePasswordResult unless it is Success.
                ChangePasswordResult changePasswordResult = LicensedUser.ChangePassword(user.UserId, user.LoginName, currentPassword, newPassword);
                VerifyChangePasswordResult(changePasswordResult);
            });
        }

        /// <summary>
        /// Returns the interface version constant from ServerSettings; this call needs no ticket
        /// and does not use WrapExceptions.
        /// </summary>
        public int GetInterfaceVersion()
        {
            return ServerSettings.CentralServerWcfInterfaceVersion;
        }


    }
}
