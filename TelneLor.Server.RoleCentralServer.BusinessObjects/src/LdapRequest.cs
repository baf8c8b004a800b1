/*
 * Fetches all directory groups from an LDAP server through a CSLA command and reports the outcome
 * as a ResponseState. GetAllGroups validates its argument and runs the command under
 * ObservationManager. The command's DataPortal_Execute applies optional configuration overrides,
 * connects with LDAPProvider, caps the number of results, and packs the groups into a byte array
 * with protobuf-net. GetAllGroupsCommand.GetAllGroups then unpacks that array back into
 * ResponseValue whenever the state counts as OK.
 */
using Csla;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.BusinessObjects.Observables;
using TelneLor.Server.Common;
using TelneLor.Server.Common.Configuration;
using TelneLor.Server.Interfaces;
using TelneLor.Server.LDAP;
using TelneLor.Server.LDAP.Filtering;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using ProtoBuf;
using ProtoBuf.Meta;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
    [Serializable]
    public sealed class LdapRequest : BusinessBase<LdapRequest>
    {
        [NonSerialized]
        private static readonly ISWLogger log = new SWLogger();

        private static readonly string AppSettingsKey_LDAPGroupSearchLimit = "LDAPGroupSearchLimit";
        private static readonly string AppSettingsKey_LDAPCustomFilterString = "LDAPCustomFilterString";
        private static readonly string AppSettingsKey_LDAPCustomBaseDN = "LDAPCustomBaseDN";

        /// <summary>
        /// This field is static, so a value read from the LDAPGroupSearchLimit setting replaces the
        /// default for all later calls in the process.
        /// </summary>
        private static int maxGroupsLimit = 50000;

        public static ObservationTicket<LdapResponse<ICollection<IDirectoryGroup>>> GetAllGroups(LdapConnectionInfo connectionInfo,
            Guid? syncSourceIdForPassword = null)
        {
            if (connectionInfo == null)
            {
                throw new ArgumentNullException("connectionInfo");
            }

            return ObservationManager.Invoke<GetAllGroupsCommand, LdapResponse<ICollection<IDirectoryGroup>>>(
                () => GetAllGroupsCommand.GetAllGroups(connectionInfo, syncSourceIdForPassword));
        }

        [Serializable]
        public class LdapResponse<T>
        {
            public T ResponseValue { get; set; }
            public ResponseState State { get; set; }

            public int MaxGroupLimit { get; set; }
            public bool IsStateOK
            {
                get
                {
                    // LimitReached counts as success, because the truncated list is still
                    // returned.
                    return State == ResponseState.OK || State == ResponseState.LimitReached;
                }
            }
        }
        public enum ResponseState
        {
            OK,
            LimitReached,
            InvalidCredentials,
            ServerUnavailable,
            InternalError,
            UntrustedCertificate
        }
        [Serializable]
        private sealed class GetAllGroupsCommand : SecuredCommandBase<GetAllGroupsCommand>
        {
            private byte[] data;
            private LdapResponse<ICollection<IDirectoryGroup>> response;
            private LdapConnectionInfo connectionInfo;
            private Guid? syncSourceIdForPassword;

            /// <summary>
            /// Registers IDirectoryGroup with protobuf-net, with DirectoryGroup as its subtype and
            /// the listed members, so a List&lt;IDirectoryGroup&gt; can be serialized into data and
            /// read back.
            /// </summary>
            static GetAllGroupsCommand()
            {
                RuntimeTypeModel.Default.Add(typeof(IDirectoryGroup), false).AddSubType(1, typeof(DirectoryGroup)).Add(new string[]
                {
                    "CanonicalName",
                    "DistinguishedName",
                    "Name",
                    "Description",
                    "SID",
                    "GUID"
                });
            }

            private GetAllGroupsCommand(LdapConnectionInfo connectionInfo, Guid? syncSourceIdForPassword)
            {
                this.connectionInfo = connectionInfo;
                this.syncSourceIdForPassword = syncSourceIdForPassword;
            }

            public static LdapResponse<ICollection<IDirectoryGroup>> GetAllGroups(LdapConnectionInfo connectionInfo,
                Guid? syncSourceIdForPassword)
            {
                var cmd = DataPortal.Execute<GetAllGroupsCommand>(new GetAllGroupsCommand(connectionInfo, syncSourceIdForPassword));

                // Only success states fill data. On failure, data stays null and
                // DataPortal_Execute has already set ResponseValue to null.
                if (cmd.response.IsStateOK)
                {
                    var inputStream = new MemoryStream(cmd.data);
                    cmd.response.ResponseValue = Serializer.Deserialize<List<IDirectoryGroup>>(inputStream);
                }

                return cmd.response;
            }

            /// <summary>
            /// Results go back as protobuf bytes in data. ResponseValue is emptied before
            /// returning, and GetAllGroups rebuilds it from those bytes.
            /// </summary>
            protected override void DataPortal_Execute()
            {
                string ldapCustomFilterString = null;
                ConfigurationFileSettingsHelper.TryReadAppSetting(AppSettingsKey_LDAPCustomFilterString, out ldapCustomFilterString);
                string ldapCustomBaseDN = null;
                ConfigurationFileSettingsHelper.TryReadAppSetting(AppSettingsKey_LDAPCustomBaseDN, out ldapCustomBaseDN);

                var limit = maxGroupsLimit;
                // Only a successfully read setting changes maxGroupsLimit.
                if (ConfigurationFileSettingsHelper.TryReadAppSetting(AppSettingsKey_LDAPGroupSearchLimit, out limit))
                {
                    maxGroupsLimit = limit;
                }

                response = new LdapResponse<ICollection<IDirectoryGroup>>
                {
                    MaxGroupLimit = maxGroupsLimit
                };

                log.Debug("Executing GetAllGroups command.");

                try
                {
                    if (syncSourceIdForPassword != null)
                    {
                        log.InfoFormat("Getting password from SyncSource with ID: '{0}'", syncSourceIdForPassword.Value);
                        // A stored password from the SyncSource with this id replaces whatever
                        // password the caller supplied.
                        connectionInfo.Password = SyncSource.GetPasswordByID(syncSourceIdForPassword.Value).ConvertToUnsecureString();
                    }
                    if (string.IsNullOrEmpty(ldapCustomBaseDN) == false)
                    {
                        log.WarnFormat("Custom baseDN has been set to '{0}' because key '{1}' is active.", ldapCustomBaseDN, AppSettingsKey_LDAPCustomBaseDN);
                        // The configured base DN replaces the caller's, and it does so by changing
                        // the connectionInfo object itself.
                        connectionInfo.BaseDN = ldapCustomBaseDN;
                    }

                    using (var provider = new LDAPProvider(connectionInfo.ToILDAPSource()))
                    {
                        provider.Connect();
                        if (string.IsNullOrEmpty(ldapCustomFilterString))
                        {
                            response.ResponseValue = provider.GetGroups().ToList();
                        }
                        else
                        {
                            log.WarnFormat("Brace yourself. Custom filter string has been set to '{0}' because key '{1}' is active.", ldapCustomFilterString, AppSettingsKey_LDAPCustomFilterString);
                            // With a custom filter, the query uses that raw filter string for
                            // DirectoryGroup objects instead of the provider's default group
                            // search.
                            var filter = new LDAPFilter(new ValueNode(ldapCustomFilterString));
                            response.ResponseValue = provider.GetObjects<DirectoryGroup>(filter).Cast<IDirectoryGroup>().ToList();
                        }
                        log.InfoFormat("Total number of founded groups: {0}", response.ResponseValue.Count);
                        provider.Disconnect();
                    }

                    response.State = ResponseState.OK;
                    // Example: 60000 groups with a limit of 50000 keeps the first 50000 and sets
                    // the state to LimitReached.
                    if (response.ResponseValue.Count > maxGroupsLimit)
                    {
                        log.WarnFormat("Results has been limited to: {0}", maxGroupsLimit);
                        response.ResponseValue = response.ResponseValue.Take(maxGroupsLimit).ToList();
                        response.State = ResponseState.LimitReached;
                    }

                    var outputStream = new MemoryStream();
                    Serializer.Serialize(outputStream, response.ResponseValue.ToList());
                    data = outputStream.ToArray();
                    // Cleared after serialization; GetAllGroups rebuilds the list from data.
                    response.ResponseValue.Clear();
                }
                catch (TelneLor.Server.LDAP.LDAPException exception)
                {
                    var ErrorCode = exception.LDAPErrorCode;
                    log.Error(string.Format("LDAPException occured during executing GetAllGroups. ExceptionCode: {0} -> {1}, Description: {2}",
                        ErrorCode.ErrorCode, ErrorCode.Name, ErrorCode.Description), exception);
                    // LDAP error names map to states: invalid credentials or insufficient access
                    // become InvalidCredentials, a down server becomes ServerUnavailable, and
                    // anything else becomes InternalError.
                    switch (ErrorCode.Name)
                    {
                        case "LDAP_INVALID_CREDENTIALS":
                        case "LDAP_INSUFFICIENT_ACCESS":
                            response.State = ResponseState.InvalidCredentials;
                            break;
                        case "LDAP_SERVER_DOWN":
                            response.State = ResponseState.ServerUnavailable;
                            break;
                        default:
                            response.State = ResponseState.InternalError;
                            break;
                    }
                }
                catch (LDAPServerInvalidCertificateException invalidCertificateException)
                {
                    log.Error("Invalid server certificate provided during executing ImportUsersFrom.", invalidCertificateException);
                    response.State = ResponseState.UntrustedCertificate;
                }
                catch (Exception exception)
                {
                    log.Error("Exception occured during executing GetAllGroups.", exception);
                    response.State = ResponseState.InternalError;
                }
                finally
                {
                    // Any failure state leaves ResponseValue null, so callers get either a list or
                    // null along with the state.
                    if (response.IsStateOK == false)
                    {
                        response.ResponseValue = null;
                    }
                }
            }
        }
    }
}
