/*
 * Gives callers one directory facade over an ILDAPDriver and passes its Source to every driver
 * call. The driver comes either from the caller or from the LDAPUseProtocolsDriver app setting,
 * and the constructor also sets the page size and initializes the user, group and computer types.
 * Lookups by distinguished name, SID or GUID, and membership queries, are built here as LDAPFilter
 * trees and then run by the driver. Membership queries first resolve the group, and domain groups
 * recognized by their RID get a predefined filter instead of a memberOf test. Connect must run
 * before any search.
 */
using System;
using System.Collections.Generic;
using TelneLor.Server.Common.Configuration;
using TelneLor.Server.Interfaces;
using TelneLor.Server.LDAP.Filtering;
using TelneLor.Server.LDAP.Interfaces;

namespace TelneLor.Server.LDAP
{
    public class LDAPProvider : ILDAPProvider
    {
        static readonly ISWLogger _log = new Common.SWLogger();

        /// <summary>
        /// Name of the boolean app setting that selects LDAPProtocolsDriver when true.
        /// </summary>
        private static readonly string AppSettingsKey_LDAPUseProtocolsDriver = "LDAPUseProtocolsDriver";

        private bool disposed = false;

        private ILDAPDriver driver;

        /// <summary>
        /// Write-only pass-through to the driver. LDAPProtocolsDriver consults the callback while
        /// Connect verifies the server certificate, so it must be set before connecting.
        /// </summary>
        public Func<byte[], bool> ValidateServerCertificateCallback
        {
            set { driver.ValidateServerCertificateCallback = value; }
        }

        public int PageSize
        {
            get { return driver.PageSize; }
            set { driver.PageSize = value; }
        }

        /// <summary>
        /// Passed to every driver call. LDAPProtocolsDriver.Connect fills in its BaseDN when empty,
        /// so connecting can change this same instance.
        /// </summary>
        public ILDAPSource Source { get; set; }

        /// <summary>
        /// Uses the driver chosen by the app setting in GetCurrentDriver.
        /// </summary>
        public LDAPProvider (ILDAPSource source)
            : this(source, GetCurrentDriver())
        {
        }

        /// <summary>
        /// Both arguments must be non-null. The driver is stored before PageSize is set, because
        /// the PageSize setter writes through to it. The three object types are initialized on
        /// every construction, before any search maps entries into them.
        /// </summary>
        public LDAPProvider (ILDAPSource source, ILDAPDriver driver)
        {
            #region Argument checks

            if (source == null)
                throw new ArgumentNullException("source", "Source cannot be null");
            if (driver == null)
                throw new ArgumentNullException("driver", "Driver cannot be null");

            #endregion Argument checks

            _log.InfoFormat("LDAPProvider object is creating with {0}.", source);

            this.driver = driver;
            Source = source;

            // Each paged-search request asks for 1000 entries; callers can change this afterwards.
            PageSize = 1000;

            // Object initializations:
            DirectoryUser.Initialize();
            DirectoryGroup.Initialize();
            DirectoryComputer.Initialize();
        }

        /// <summary>
        /// A true setting selects LDAPProtocolsDriver and anything else selects LDAPSearcherDriver.
        /// The choice is logged.
        /// </summary>
        private static ILDAPDriver GetCurrentDriver ()
        {
            bool useProtocolsDriver = false;
            ConfigurationFileSettingsHelper.TryReadAppSetting(AppSettingsKey_LDAPUseProtocolsDriver,
                out useProtocolsDriver,
                null,
                false, false);
            if (useProtocolsDriver)
            {
                _log.Info("'LDAPProtocolsDriver' driver instance is selected.");
                return new LDAPProtocolsDriver();
            }
            else
            {
                _log.Info("'LDAPSearcherDriver' driver instance is selected.");
                return new LDAPSearcherDriver();
            }
        }

        #region ILDAPProvider Members

        /// <summary>
        /// Connect, Disconnect and FetchBaseDNs each forward to the driver, passing Source where
        /// the driver needs it.
        /// </summary>
        public void Connect ()
        {
            driver.Connect(Source);
        }

        public void Disconnect ()
        {
            driver.Disconnect(Source);
        }

        public IEnumerable<string> FetchBaseDNs ()
        {
            return driver.FetchBaseDNs();
        }
        #endregion

        #region Search

        public T GetObject<T>(LDAPFilter filter) where T : Objects.LDAPObject<T>, new()
        {
            return driver.GetObject<T>(Source, filter);
        }

        /// <summary>
        /// With LDAPProtocolsDriver the returned sequence is lazy: the search runs, and any error
        /// appears, only when it is enumerated, so the connection must still be open at that point.
        /// </summary>
        public IEnumerable<T> GetObjects<T>(LDAPFilter filter) where T : Objects.LDAPObject<T>, new()
        {
            return driver.GetObjects<T>(Source, filter);
        }

        /// <summary>
        /// Builds an equality filter on the attribute that matches the identifier kind. The value
        /// is escaped first, and the emptiness check is applied to the escaped value.
        /// </summary>
        private LDAPFilter PrepareIdentityFilter(DirectoryIdentifier identifier, string identityValue)
        {
            #region Argument checks

            identityValue = FormatHelper.EscapeStringForLDAPFilter(identityValue);
            if (string.IsNullOrEmpty(identityValue))
                throw new ArgumentException("identityValue", "identityValue (Distinguished Name, SID or GUID) cannot be null or empty.");

            #endregion Argument checks

            ValueNode node;
            switch (identifier)
            {
                case DirectoryIdentifier.DistinguishedName:
                    node = new ValueNode("distinguishedName", LogicalOperator.EQUAL, identityValue);
                    break;
                case DirectoryIdentifier.SID:
                    // The SID string is compared as given, after escaping.
                    node = new ValueNode("objectSid", LogicalOperator.EQUAL, identityValue);
                    break;
                case DirectoryIdentifier.GUID:
                    // objectGuid is compared as an octet string built from the GUID's binary form,
                    // so the GUID text is converted rather than matched directly.
                    string octetGUID = FormatHelper.BinaryToOctetString(FormatHelper.GUIDStringToBinary(identityValue));
                    node = new ValueNode("objectGuid", LogicalOperator.EQUAL, octetGUID);
                    break;
                default:
                    // Any other identifier kind is rejected before a filter is built.
                    throw new NotSupportedException(string.Format("DirectoryIdentifier '{0}' is not supported.", identifier.ToString()));
            }

            return new LDAPFilter(node);
        }

        /// <summary>
        /// Builds a memberOf equality test on the escaped group DN. Unlike PrepareIdentityFilter,
        /// the emptiness check runs before escaping.
        /// </summary>
        private LDAPFilter PrepareMemberOfIdentityFilter(string identityDN, bool isChaining)
        {
            #region Argument checks

            if (string.IsNullOrEmpty(identityDN))
                throw new ArgumentException("identityDN", "identityDN (Distinguished Name) cannot be null or empty.");

            #endregion Argument checks

            identityDN = FormatHelper.EscapeStringForLDAPFilter(identityDN);

            ValueNode node = new ValueNode("memberOf", LogicalOperator.EQUAL, identityDN);
            // IN_CHAIN makes an Active Directory server also match indirect members through nested
            // groups.
            if (isChaining)
                node.MatchingRule = MatchingRule.IN_CHAIN;

            return new LDAPFilter(node);
        }
        #endregion Search

        #region Single Object Members

        /// <summary>
        /// Each of these returns every object of one type. With LDAPProtocolsDriver the only
        /// narrowing is the objectClass and objectCategory filter it adds.
        /// </summary>
        public IEnumerable<IDirectoryUser> GetUsers()
        {
            // without property filter
            return driver.GetObjects<DirectoryUser>(Source, LDAPFilter.Empty);
        }

        public IEnumerable<IDirectoryGroup> GetGroups()
        {
            // without property filter
            return driver.GetObjects<DirectoryGroup>(Source, LDAPFilter.Empty);
        }

        public IEnumerable<IDirectoryComputer> GetComputers()
        {
            // without property filter
            return driver.GetObjects<DirectoryComputer>(Source, LDAPFilter.Empty);
        }

        /// <summary>
        /// Returns null when nothing matches. The argument checks in PrepareIdentityFilter run
        /// before any request is sent.
        /// </summary>
        public IDirectoryUser GetUser(DirectoryIdentifier identifier, string identityValue)
        {
            return driver.GetObject<DirectoryUser>(Source, PrepareIdentityFilter(identifier, identityValue));
        }

        public IDirectoryGroup GetGroup(DirectoryIdentifier identifier, string identityValue)
        {
            return driver.GetObject<DirectoryGroup>(Source, PrepareIdentityFilter(identifier, identityValue));
        }

        public IDirectoryComputer GetComputer(DirectoryIdentifier identifier, string identityValue)
        {
            return driver.GetObject<DirectoryComputer>(Source, PrepareIdentityFilter(identifier, identityValue));

        }

        #endregion Single Object Members

        #region Multiple Objects Members

        public IEnumerable<IDirectoryUser> GetUsersOf(DirectoryIdentifier identifier, string identityValue)
        {
            return GetUsersOf(identifier, identityValue, false);
        }

        /// <summary>
        /// Resolves the group first so its SID and distinguished name are known. A group that is
        /// not found raises LDAPNoSuchContainerException.
        /// </summary>
        public IEnumerable<IDirectoryUser> GetUsersOf(DirectoryIdentifier identifier, string identityValue, bool chainSearch)
        {
            IDirectoryGroup group = GetGroup(identifier, identityValue);
            if (group == null)
                throw new LDAPNoSuchContainerException(string.Format("Container (Group) with {0} = '{1}' has not been found.", identifier.ToString(), identityValue));
            
            // Check for default groups
            var filter = CheckForBuildInGroups(group.SID);
            // A recognized domain group replaces the memberOf test, and chainSearch is then
            // ignored. Otherwise the group's DN drives the memberOf filter.
            var result = driver.GetObjects<DirectoryUser>(Source, filter ?? PrepareMemberOfIdentityFilter(group.DistinguishedName, chainSearch));
            return result;
        }

        public IEnumerable<IDirectoryGroup> GetGroupsOf(DirectoryIdentifier identifier, string identityValue)
        {
            return GetGroupsOf(identifier, identityValue, false);
        }

        public IEnumerable<IDirectoryGroup> GetGroupsOf(DirectoryIdentifier identifier, string identityValue, bool chainSearch)
        {
            // A distinguished name goes straight into the memberOf filter without looking up the
            // group. An unknown DN therefore yields no results instead of
            // LDAPNoSuchContainerException, and the domain-group check is not applied.
            if (DirectoryIdentifier.DistinguishedName == identifier)
                return driver.GetObjects<DirectoryGroup>(Source, PrepareMemberOfIdentityFilter(identityValue, chainSearch));

            IDirectoryGroup group = GetGroup(identifier, identityValue);
            if (group == null)
            {
                var ex = new LDAPNoSuchContainerException(
                    string.Format("Container (Group) with {0} = '{1}' has not been found.", identifier.ToString(), identityValue));
                _log.Warn("Exception occured during membership search.", ex);
                throw ex;
            }
            return driver.GetObjects<DirectoryGroup>(Source, PrepareMemberOfIdentityFilter(group.DistinguishedName, chainSearch));
        }

        public IEnumerable<IDirectoryComputer> GetComputersOf(DirectoryIdentifier identifier, string identityValue)
        {
            return GetComputersOf(identifier, identityValue, false);
        }

        /// <summary>
        /// Same flow as GetUsersOf but returns computers; here the not-found case is also logged
        /// before it is thrown.
        /// </summary>
        public IEnumerable<IDirectoryComputer> GetComputersOf(DirectoryIdentifier identifier, string identityValue, bool chainSearch)
        {
            IDirectoryGroup cont = GetGroup(identifier, identityValue);
            if (cont == null)
            {
                var ex = new LDAPNoSuchContainerException(
                    string.Format("Container (Group) with {0} = '{1}' has not been found.", identifier.ToString(), identityValue));
                _log.Warn("Exception occured during membership search.", ex);
                throw ex;
            }

            // Check for default groups
            var filter = CheckForBuildInGroups(cont.SID);
            return driver.GetObjects<DirectoryComputer>(Source, filter ?? PrepareMemberOfIdentityFilter(cont.DistinguishedName, chainSearch));
        }

        /// <summary>
        /// Maps domain SIDs (prefix S-1-5-21-) by their final RID: 515 is Domain Computers, 516 is
        /// Domain Controllers and 513 is Domain Users. Anything else returns null so callers fall
        /// back to memberOf. Example: S-1-5-21-11-22-33-513 ends in -513 and gets
        /// LDAPFilter.DomainUsers, while a SID ending in -1513 matches none. In Active Directory,
        /// membership in a primary group such as Domain Users is not listed in memberOf.
        /// </summary>
        private LDAPFilter CheckForBuildInGroups(string identitySID)
        {
            if (identitySID.StartsWith("S-1-5-21-", StringComparison.InvariantCultureIgnoreCase))
            {
                if (identitySID.EndsWith("-515", StringComparison.InvariantCultureIgnoreCase))
                    return LDAPFilter.DomainComputers;
                else if (identitySID.EndsWith("-516", StringComparison.InvariantCultureIgnoreCase))
                    return LDAPFilter.DomainControllers;
                else if (identitySID.EndsWith("-513", StringComparison.InvariantCultureIgnoreCase))
                    return LDAPFilter.DomainUsers;
            }
            return null;
        }

        #endregion Multiple Objects Members


        #region IDisposable Members

        public void Dispose ()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the driver only on the managed path. The finalizer passes false, so a driver
        /// that was never disposed is not released from there.
        /// </summary>
        protected virtual void Dispose (bool managed)
        {
            if (!disposed)
            {
                if (managed)
                    if (driver != null)
                        driver.Dispose();
            }
        }

        ~LDAPProvider ()
        {
            Dispose(false);
        }

        #endregion
    }
}
