// Stand-in for part of BrideTra's native half (not in the source tree): the scoped lock its C++/CLI
// code takes on a managed object.
using System;
using System.Threading;

namespace BrideTra
{
    /// <summary>
    /// Holds the object's monitor from construction until Dispose, so a using block is a critical
    /// section on that object.
    /// </summary>
    internal sealed class Lock : IDisposable
    {
        private readonly object m_lockedObject;

        public Lock(object lockedObject)
        {
            m_lockedObject = lockedObject;
            Monitor.Enter(m_lockedObject);
        }

        public void Dispose()
        {
            Monitor.Exit(m_lockedObject);
        }
    }
}
