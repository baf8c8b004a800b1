/*
 * Contract for the in-memory registry of admitted sessions: admit, look up, stop one or all, list
 * ids, report current and allowed counts and expose the settings cache; disposable.
 */
using System;
using System.Collections.Generic;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.SessionEngine.Interfaces
{
    public interface ISessionEngine : IDisposable
    {
        ISessionConnectionInfo GetSessionConnectionInfo(string sessionId);

        void AllowConnectionForSessionId(OtiSession session);

        void StopConnection(string sessionId);

        void Shutdown();

        IEnumerable<string> GetActiveSessionList();

        int SessionCount { get; }

        int AllowedSessionCount { get; }

        ISettingsCache SettingsCache { get; }
    }
}
