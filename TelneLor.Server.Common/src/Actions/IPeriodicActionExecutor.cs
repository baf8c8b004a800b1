/*
 * Contract for a runner with Start and Stop, to which actions are attached and detached by string
 * id, each with a string predicate.
 */
using System;

namespace TelneLor.Server.Common.Actions
{
    public interface IPeriodicActionExecutor
    {
        void Start();
        void Stop();

        void AttachAction(string actionId, Action<string> action, Predicate<string> allowNextRun);
        void DetachAction(string actionId);
    }
}
