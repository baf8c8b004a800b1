/*
 * Keeps the gateway's live mobile sessions in a dictionary keyed by session GUID and ends those
 * whose client has been silent for longer than a configurable number of minutes. One shared
 * instance is created lazily, and its syncRoot lock guards both that creation and every access to
 * the dictionary. Start receives a shutdown handle and launches a background thread that wakes
 * once a minute to run the idle cleanup until that handle is signaled. A session is ended by
 * setting its CancelRequested event and removing it from the dictionary, while KeepAlive refreshes
 * the timestamp the cleanup measures against.
 */
#region

using System;
using System.Collections.Generic;
using System.Threading;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleMobileGateway.Common;

#endregion

namespace TelneLor.Server.RoleMobileGateway.Executive
{
    /// <summary>
    /// Mobile gateway session manager
    /// </summary>
    internal class SessionManager
    {
        #region Variables

        private static readonly ISWLogger _log = new SWLogger();
        /// <summary>
        /// Volatile so that a thread reading it outside the lock sees the fully assigned instance.
        /// </summary>
        private static volatile SessionManager instance;
        /// <summary>
        /// Shared lock for lazy creation and for every read or write of _sessions, so all session
        /// operations are serialized against each other.
        /// </summary>
        private static object syncRoot = new Object();
        /// <summary>
        /// Milliseconds: 1000 * 60 = 60000 ms, the interval the cleanup thread waits between
        /// passes.
        /// </summary>
        private const int OneMinute = 1000*60;
        private Dictionary<Guid, SessionInfo> _sessions = new Dictionary<Guid, SessionInfo>();
        /// <summary>
        /// This default stays in force when the setting cannot be read at construction, and the
        /// setting-change handler can replace it at run time.
        /// </summary>
        private int _idleSessionTimeoutMinutes = 15;

        /// <summary>
        /// Holds only the shutdown handle, so index 0 is what the cleanup loop treats as the stop
        /// signal.
        /// </summary>
        private WaitHandle[] _waitevents;

        #endregion

        /// <summary>
        /// Private constructor
        /// </summary>
        private SessionManager()
        {
            // If SettingsCache has not been initialized or the setting cannot be read, the
            // exception is logged and the 15-minute default is kept. When only the read fails, the
            // subscription made first stays in place, so later changes are still picked up.
            try
            {
                SettingsCache.Instance.OnSettingChanged += SettingsCache_OnSettingChanged;
                _idleSessionTimeoutMinutes =
                    SettingsCache.Instance.GetSetting(CommonConstants.MobileGateway_IdleSessionTimeout).
                        GetInt32Value();
            }
            catch (Exception ex)
            {
                _log.Error(
                    "SessionManager - error initializing idle session timeout from business object setting. Default value will be used.",
                    ex);
            }

            _log.InfoFormat("SessionManager - initializing with idle session timeout of {0} minutes",
                _idleSessionTimeoutMinutes);
        }

        #region Singleton Pattern

        /// <summary>
        /// Singleton pattern.
        /// </summary>
        public static SessionManager Instance
        {
            get
            {
                // The outer null check skips the lock once the instance exists. The inner check,
                // made while holding the lock, stops two threads that both saw null from each
                // constructing an instance.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new SessionManager();
                        }
                    }
                }

                return instance;
            }
        }

        #endregion

        /// <summary>
        /// Starts the SessionManager thread instance
        /// </summary>
        /// <param name="shutdownEvent">The shutdown event.</param>
        public void Start(WaitHandle shutdownEvent)
        {
            // The thread runs until the given handle is signaled. A failure to create or start it
            // is logged and rethrown to the caller.
            try
            {
                // The first element is for the shutdown event.
                _waitevents = new WaitHandle[1];

                _waitevents[0] = shutdownEvent;

                // start the monitor thread...
                ThreadStart monitorstart = IdleSessionCleanupThreadProc;
                var monitorthread = new Thread(monitorstart);
                monitorthread.Name = "IdleSessionCleanupThread";
                monitorthread.Start();
            }
            catch (Exception ex)
            {
                _log.Error("Start() failed to initialize Idle Session Cleanup thread.", ex);
                throw;
            }
        }

        /// <summary>
        /// Sessions to drop are gathered first and removed in a second pass, because the dictionary
        /// cannot be changed while its values are being enumerated. RemoveSession takes syncRoot
        /// again, which works because the lock is reentrant for the thread that already holds it.
        /// Exceptions are logged and swallowed, so the cleanup loop keeps running.
        /// </summary>
        public void DoIdleSessionCleanup()
        {
            try
            {
                List<SessionInfo> doomedSessions = new List<SessionInfo>();

                // One timestamp is taken before the scan so that every session is judged against
                // the same moment.
                DateTime utcNow = DateTime.UtcNow;
                
                lock (syncRoot)
                {
                    // find doomed sessions
                    foreach (SessionInfo session in _sessions.Values)
                    {
                        TimeSpan timeSinceLastCommunication = utcNow - session.LastCommunicationByClient;

                        // The comparison is strict. With a 15-minute timeout, a session last heard
                        // from 15.5 minutes ago is removed, but one at exactly 15.0 is not.
                        // Because this runs about once a minute, a session can outlive the timeout
                        // by up to roughly a minute.
                        if (timeSinceLastCommunication.TotalMinutes > _idleSessionTimeoutMinutes)
                        {
                            // this session has exceeded the idle timeout, we will force kill it
                            doomedSessions.Add(session);
                        }
                    }

                    // remove them
                    foreach (SessionInfo doomedSession in doomedSessions)
                    {
                        _log.InfoFormat(
                            "DoIdleSessionCleanup() will delete session {0} to target {1} due to inactivity. Last client communicate was UTC {2}.",
                            doomedSession.ID,
                            doomedSession.TargetName,
                            doomedSession.LastCommunicationByClient);

                        RemoveSession(doomedSession.ID);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("DoIdleSessionCleanup() failed.", ex);
            }
        }


        /// <summary>
        /// Runs on the thread created by Start. With a single handle, WaitAny returns 0 when
        /// shutdown is signaled and WaitTimeout when the minute passes, so each wake-up either ends
        /// the loop or runs one cleanup pass. An exception escaping the loop is logged and ends the
        /// thread, and no further cleanup runs after that.
        /// </summary>
        public void IdleSessionCleanupThreadProc()
        {
            try
            {
                var serviceRunning = true;
                while (serviceRunning)
                {
                    int eventIndex;

                    eventIndex = WaitHandle.WaitAny(_waitevents, OneMinute, false);

                    switch (eventIndex)
                    {
                        case 0:
                            _log.Info("SessionManager was requested to shutdown.");
                            serviceRunning = false;
                            break;

                        case WaitHandle.WaitTimeout:
                            _log.Info(
                                "SessionManager will perform resource and dead session check as a timeout interval elapsed");

                            DoIdleSessionCleanup();
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("IdleSessionCleanupThreadProc() failed. Message: " + ex.Message);
            }
        }

        /// <summary>
        /// Guid.Empty and duplicate IDs are rejected with exceptions before anything is stored. The
        /// performance counter instance is added only after a successful insert, outside the lock.
        /// </summary>
        public void AddSession(SessionInfo session)
        {
            lock (syncRoot)
            {
                if (session.ID == Guid.Empty)
                {
                    throw new ArgumentNullException("session.ID", "A null GUID cannot be passed to the AddSession() method.");
                }

                if (_sessions.ContainsKey(session.ID))
                {
                    throw new ArgumentException(
                        string.Format("The gateway service session manager already contains a session with that ID."));
                }

                _sessions.Add(session.ID, session);
            }

            GatewayPerfMonCounters.Instance.AddSessionInstance(session.ID);
        }

        /// <summary>
        /// When the ID is unknown, this only logs a warning and returns false, so removing the same
        /// session twice is harmless. Otherwise the session's CancelRequested event is set before
        /// the entry is removed, so anything waiting on that event can stop its work.
        /// </summary>
        public bool RemoveSession(Guid sessionId)
        {
            lock (syncRoot)
            {
                if (!_sessions.ContainsKey(sessionId))
                {
                    _log.WarnFormat("RemoveSession - The gateway service session manager does not contain a session with ID [{0}].", sessionId);
                    return false;
                }

                _sessions[sessionId].CancelRequested.Set();

                _log.Info(
                    "The session with ID: " + sessionId.ToString()
                        + " from client IP Address: "
                        + _sessions[sessionId].ClientIPAddress
                        + " connected to Target: "
                        + _sessions[sessionId].TargetName
                        + " has been closed and removed from the session manager.");
                _sessions.Remove(sessionId);
                return true;
            }
        }

        /// <summary>
        /// Close all active sessions
        /// </summary>
        public void CloseAllSessions()
        {
            // Every cancellation event is set in a first pass. Entries are then removed while
            // iterating a copied key list, because removing from the dictionary while enumerating
            // its own Keys would throw.
            lock (syncRoot)
            {
                _log.Debug("Closing all " + _sessions.Count + " sessions");

                foreach (Guid sessionId in _sessions.Keys)
                {
                    SessionInfo session = _sessions[sessionId];
                    session.CancelRequested.Set();
                }

                foreach (Guid sessionId in new List<Guid>(_sessions.Keys))
                {
                    SessionInfo session = _sessions[sessionId];
                    _sessions.Remove(sessionId);
                    _log.Debug("The session with ID: " + sessionId.ToString()
                               + " connected to Target: "
                               + session.TargetName
                               + " has been closed and removed from the session manager.");
                }
            }
        }

        /// <summary>
        /// Each entry goes through SessionInfo.Clone while the lock is held, and the results are
        /// gathered in a new list, so callers never receive the dictionary itself.
        /// </summary>
        public ICollection<SessionInfo> GetClonedSessionsInfo()
        {
            var sessionBag = new List<SessionInfo>();

            lock (syncRoot)
            {
                foreach (SessionInfo sessionInfo in _sessions.Values)
                {
                    SessionInfo clonedInfo = sessionInfo.Clone();
                    sessionBag.Add(clonedInfo);
                }
            }

            return sessionBag;
        }

        /// <summary>
        /// Returns the stored object itself, or null when the ID is unknown. Changes made through
        /// the returned reference therefore reach the live session outside the lock.
        /// </summary>
        public SessionInfo GetSessionInfo(Guid sessionId)
        {
            lock (syncRoot)
            {
                SessionInfo sessionInfo = null;

                _sessions.TryGetValue(sessionId, out sessionInfo);

                return sessionInfo;
            }
        }

        /// <summary>
        /// Does the same lookup as GetSessionInfo but returns the result of Clone, or null when the
        /// ID is not found.
        /// </summary>
        public SessionInfo GetSessionInfoCloned(Guid sessionId)
        {
            lock (syncRoot)
            {
                SessionInfo sessionInfo = null;
                SessionInfo clonedInfo = null;

                _sessions.TryGetValue(sessionId, out sessionInfo);

                if (sessionInfo != null)
                {
                    clonedInfo = sessionInfo.Clone();
                }

                return clonedInfo;
            }
        }

        /// <summary>
        /// Used to update the time in order to keep a session alive
        /// </summary>
        /// <param name="sessionId">Session ID</param>
        public void KeepAlive(Guid sessionId)
        {
            // Setting LastCommunicationByClient to the current UTC time restarts the idle period
            // that DoIdleSessionCleanup measures. An unknown ID changes nothing and is only
            // reported as an error.
            bool sessionFound = false;

            lock (syncRoot)
            {
                if (_sessions.ContainsKey(sessionId))
                {
                    sessionFound = true;
                    _sessions[sessionId].LastCommunicationByClient = DateTime.UtcNow;
                }
            }

            // log after we exit lock
            if (!sessionFound)
            {
                _log.Error("KeepAlive - Session with ID " + sessionId + " does not exist.");
            }
        }

        /// <summary>
        /// Reacts only to the idle-timeout setting, and the new value takes effect from the next
        /// cleanup pass. A value that cannot be converted is logged, and the previous timeout
        /// stays.
        /// </summary>
        private void SettingsCache_OnSettingChanged(ISettingChangedEventArgs e)
        {
            try
            {
                if (e.SettingName != CommonConstants.MobileGateway_IdleSessionTimeout)
                {
                    return;
                }

                _idleSessionTimeoutMinutes = e.NewSetting.GetInt32Value();

                _log.InfoFormat("SessionManager - Received change notification for idle session timeout setting, new value is '{0}'",
                    _idleSessionTimeoutMinutes);
            }
            catch (Exception ex)
            {
                _log.Error("SessionManager - error changing idle session timeout setting.", ex);
            }
        }
    }
}
