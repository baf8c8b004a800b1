/*
 * Disposable watcher contract with Start, Stop and a section-changed event that carries an object.
 */
using System;

namespace TelneLor.Server.Common.Configuration
{
    public interface IConfigurationFileWatcher : IDisposable
    {
        event Action<object> OnSectionChanged;

        void Start();
        void Stop();
    }
}
