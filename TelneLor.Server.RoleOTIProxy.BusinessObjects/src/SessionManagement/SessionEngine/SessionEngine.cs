/*
 * Keeps the admitted sessions in a repository keyed by session id and ties each one to traffic
 * logging. Admission adds a SessionConnectionInfo and attaches the session to the traffic logger;
 * stopping detaches it, shuts its connections down and removes it. A ReaderWriterLockSlim guards
 * the repository: lookups and counts take the read lock, changes take the write lock, and Shutdown
 * holds an upgradeable read lock while it stops each session in turn. The allowed session count is
 * read from the settings cache on each access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TelneLor.Server.Common;
using TelneLor.Server.Common.Repository;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.TrafficLogging.Interfaces;

namespace TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.SessionEngine
{
    public sealed class SessionEngine : Interfaces.ISessionEngine 
    {
        #region Variables/Properties

        private IRepository<string, Interfaces.ISessionConnectionInfo> _sessionRepository;
        private ISWLogger _logger;
        private ISettingsCache _settingsCache;
        /// <summary>
        /// Created with the default no-recursion policy, which shapes how Shutdown nests its locks.
        /// </summary>
        private readonly ReaderWriterLockSlim _accessLockSync = new ReaderWriterLockSlim();
        private IOtiSessionTrafficLogger _trafficLogger;

        #endregion

        #region Constructor

        public SessionEngine(IRepository<string, Interfaces.ISessionConnectionInfo> sessionRepository, 
            IOtiSessionTrafficLogger trafficLogger, 
            ISettingsCache settingsCache, 
            ISWLogger logger)
        {
            _trafficLogger = trafficLogger;
            _sessionRepository = sessionRepository;
            _logger = logger;
            _settingsCache = settingsCache;
        }

        #endregion

        #region ISessionEngine Members
        public Interfaces.ISessionConnectionInfo GetSessionConnectionInfo(string sessionId)
        {
            Interfaces.ISessionConnectionInfo connectionInfo = null;

            _accessLockSync.EnterReadLock();
            try
            {
                _sessionRepository.TryFind(sessionId, out connectionInfo);
            }
            finally
            {
                _accessLockSync.ExitReadLock();
            }

            return connectionInfo;
        }

        public void AllowConnectionForSessionId(OtiSession session)
        {
            _accessLockSync.EnterWriteLock();
            try
            {
                _sessionRepository.Add(session.SessionId,
                                       new SessionConnectionInfo(session));
                // Both steps run under the write lock, so readers see the session only after it is
                // also attached for traffic logging.
                _trafficLogger.AttachLogger(session);
            }
            finally
            {
                _accessLockSync.ExitWriteLock();
            }
        }

        public void StopConnection(string sessionId)
        {
            _accessLockSync.EnterWriteLock();
            try
            {
                try
                {
                    Interfaces.ISessionConnectionInfo sessionConnectionInfo;
                    if (!_sessionRepository.TryFind(sessionId, out sessionConnectionInfo))
                    {
                        // Unknown or already stopped ids are a no-op; the outer finally still
                        // releases the lock.
                        return;
                    }
                    // Detaching first stops traffic updates for the session before its connections
                    // close; Remove comes last, so an exception in either earlier step leaves the
                    // entry in place.
                    _trafficLogger.DetachLogger(sessionId);
                    sessionConnectionInfo.Shutdown(_logger);
                    _sessionRepository.Remove(sessionId);
                }
                catch (Exception ex)
                {
                    _logger.Error(string.Format("SessionEngine - Exception caught during session connection shutdown. Session id: {0}, Exception message: {1}, Stack trace: {2}.",
                   sessionId, ex.Message, ex.StackTrace));

                    // Rethrown after logging so the caller sees the failure.
                    throw;
                }
            }
            finally
            {
                _accessLockSync.ExitWriteLock();
            }
        }

        public void Shutdown()
        {
            // An upgradeable read lock lets each StopConnection call on this thread enter the
            // write lock; under the no-recursion policy a plain read lock here would make
            // EnterWriteLock throw LockRecursionException.
            _accessLockSync.EnterUpgradeableReadLock();
            try
            {
                try
                {
                    // ToList copies the keys first because StopConnection removes entries while
                    // the loop runs.
                    var sessionIdsToBeClosed = _sessionRepository.GetKeys().ToList();
                    foreach (var sessionId in sessionIdsToBeClosed)
                    {
                        StopConnection(sessionId);
                    }
                }
                catch (Exception ex)
                {
                    // An exception from one session ends the loop here, so later ids in the copy
                    // are not stopped in this call.
                    _logger.Error(string.Format("SessionEngine - Exception caught during global session connection shutdown. Exception message: {0}, Stack trace: {1}.",
                   ex.Message, ex.StackTrace));
                }
            }
            finally
            {
                _accessLockSync.ExitUpgradeableReadLock();
            }
        }

        public IEnumerable<string> GetActiveSessionList()
        {
            _accessLockSync.EnterReadLock();
            try
            {
                return _sessionRepository.GetKeys();
            }
            finally
            {
                _accessLockSync.ExitReadLock();
            }
        }

        public int SessionCount
        {
            get
            {
                int totalCount = 0;
                _accessLockSync.EnterReadLock();
                try
                {
                    totalCount = _sessionRepository.Count;
                }
                finally
                {
                    _accessLockSync.ExitReadLock();
                }

                return totalCount;
            }
        }

        public int AllowedSessionCount
        {
            get
            {
                int lResult = int.MaxValue;
                ISetting cachedSetting = null;
                ISetting foundSetting = _settingsCache.GetSetting(CommonConstants.OTIProxy_TcpServerMaxConnections);
                cachedSetting = foundSetting;

                // A missing setting or a value that is not an integer throws; for example a stored
                // value "50" gives 50, while "abc" fails TryParse and throws.
                if (cachedSetting == null
                    || !int.TryParse(cachedSetting.Value, out lResult))
                {
                    throw new ArgumentNullException(string.Format("SessionEngine - Cannot load setting: {0} from database.",
                                                                  CommonConstants.
                                                                      OTIProxy_TcpServerMaxConnections));
                }

                return lResult;
            }
        }

        public ISettingsCache SettingsCache
        {
            get { return _settingsCache; }
        }
        #endregion

        /// <summary>
        /// Drops references only; the lock, settings cache and traffic logger are left as they are.
        /// </summary>
        public void Dispose()
        {
            _sessionRepository = null;
            _logger = null;
        }
    }
}
