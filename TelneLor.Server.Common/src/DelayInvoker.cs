/*
 * Holds back a handler until calls stop arriving: each CheckPoint throws away the pending timer
 * and starts a fresh one, so Elapsed is raised once, Milliseconds after the last CheckPoint. With
 * a synchronizing object the timer raises its callback through it; otherwise the callback runs on
 * a timer thread. After Close, CheckPoint does nothing.
 */
using System;
using System.ComponentModel;
using System.Timers;

namespace TelneLor.Server.Common
{
    /// <summary>
    /// Provides delayed invocation of handler. 
    /// Use CheckPoint method to "register" an event and start to wait.
    /// </summary>
    /// <remarks>
    /// Methods are threads safe.
    /// </remarks>
    public class DelayInvoker
    {
        private readonly object _lock = new object();
        private Timer _timer;
        private bool _disposed;
        private readonly ISynchronizeInvoke _synchronizeObject;
        private object _lastSender;
        private EventArgs _lastArguments;

        public DelayInvoker(long milliseconds)
        {
            Milliseconds = milliseconds;
        }

        public DelayInvoker(long milliseconds, ISynchronizeInvoke synchronizeObject)
            :this(milliseconds)
        {
            _synchronizeObject = synchronizeObject;
        }

        public long Milliseconds
        {
            get; 
            private set;
        }

        public void CheckPoint()
        {
            if(_disposed)
            {
                return;
            }

            lock(_lock)
            {
                RemoveTimer();
                // A new timer on every call restarts the full delay; SynchronizingObject stays
                // null when the one-argument constructor was used.
                _timer = new Timer(Milliseconds) {SynchronizingObject = _synchronizeObject};
                _timer.Elapsed += Timer_Elapsed;
                _timer.Start();
            }
        }

        public void CheckPoint(object sender, EventArgs e)
        {
            if (_disposed)
            {
                return;
            }

            lock (_lock)
            {
                RemoveTimer();
                _timer = new Timer(Milliseconds) { SynchronizingObject = _synchronizeObject };
                // The sender and arguments are kept so that Elapsed reports the last call, not the
                // first one.
                _lastSender = sender;
                _lastArguments = e;
                _timer.Elapsed += Timer_Elapsed;
                _timer.Start();
            }
        }

        public void Reset()
        {
            RemoveTimer();
        }

        public void Close()
        {
            _disposed = true;
            RemoveTimer();
        }

        private void RemoveTimer()
        {
            lock (_lock)
            {
                if (_timer != null)
                {
                    _timer.Stop();
                    _timer.Elapsed -= Timer_Elapsed;
                    _timer.Dispose();
                    _timer = null;
                }
            }
        }

        public event EventHandler Elapsed;

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (_lock)
            {
                // Removing the timer first makes this fire only once, even though the timer
                // repeats by default; the nested lock in RemoveTimer is re-entered on the same
                // thread.
                RemoveTimer();

                if (Elapsed != null)
                {
                    Elapsed(_lastSender ?? this, _lastArguments ?? e);
                }
                // Clearing these stops a later parameterless CheckPoint from reporting an old
                // sender; that call passes the invoker itself and the timer's ElapsedEventArgs
                // instead.
                _lastArguments = null;
                _lastSender = null;
            }
        }
    }
}
