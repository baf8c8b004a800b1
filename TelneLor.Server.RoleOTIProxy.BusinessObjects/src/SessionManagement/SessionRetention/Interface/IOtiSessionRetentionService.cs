/*
 * Contract for a background service that is started, stopped and then disposed.
 */
using System;

namespace TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.SessionRetention.Interface
{
    public interface IOtiSessionRetentionService : IDisposable
    {
        void Start();

        void Stop();
    }
}
