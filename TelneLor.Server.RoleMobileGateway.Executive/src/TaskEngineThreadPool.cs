/*
 * Runs mobile client message processing on a pool of worker threads and refuses new work once the
 * number of busy threads reaches a configurable limit. One shared instance is created lazily, and
 * its syncRoot lock guards creation, the pool and the limit. Start launches a thread that creates
 * and starts the pool, then checks the shutdown handle every second and traces the busy-thread
 * count until the handle is signaled. AddTaskInfo queues each TaskInfo for MobileClientTask, which
 * passes it to GatewayLibrary, and Stop shuts the pool down.
 */
#region

using System;
using System.Threading;
using TelneLor.Server.Common;
using TelneLor.Server.Common.Threading;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleMobileGateway.Common;
using BrideTra;

#endregion

namespace TelneLor.Server.RoleMobileGateway.Executive
{
    internal class TaskEngineThreadPool
    {
        #region Variables

        private static readonly ISWLogger _log = new SWLogger();
        private static volatile TaskEngineThreadPool instance;
        private static object syncRoot = new Object();
        /// <summary>
        /// Null until AsyncStart runs on the thread launched by Start. AddTaskInfo depends on it
        /// existing, while Stop checks it for null first.
        /// </summary>
        private SmartThreadPool _stpool;

        private WaitHandle[] _waitevents;
        /// <summary>
        /// Upper bound on busy pool threads that AddTaskInfo enforces. The value 100 stays in force
        /// when the setting cannot be read.
        /// </summary>
        private int _max_sessions = 100;

        #endregion

        private TaskEngineThreadPool()
        {
            // If the settings cache is missing or the setting cannot be read, the error is logged
            // and the default limit is kept.
            try
            {
                SettingsCache.Instance.OnSettingChanged += SettingsCache_OnSettingChanged;
                _max_sessions =
                    SettingsCache.Instance.GetSetting(CommonConstants.MobileGateway_MaxThreadPoolSize)
                        .GetInt32Value();
                _log.DebugFormat("Maximum number of threadpool threads: {0}", _max_sessions);
            }
            catch (Exception ex)
            {
                _log.Error(
                    "TaskEngineThreadPool - error initializing max sessions from business object setting. Default value will be used.",
                    ex);
            }

            _log.InfoFormat("TaskEngineThreadPool - initializing with max sessions count = {0}", _max_sessions);
        }

        /// <summary>
        /// Singleton pattern.
        /// </summary>
        public static TaskEngineThreadPool Instance
        {
            get
            {
                // Double-checked creation: the second check, made while holding the lock, keeps
                // concurrent first callers from each building an instance.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new TaskEngineThreadPool();
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Starts the task engine thread pool instance.
        /// </summary>
        /// <param name="shutdownEvent"></param>
        public void Start(WaitHandle shutdownEvent)
        {
            // The first element is for the shutdown event.
            _waitevents = new WaitHandle[1];

            _waitevents[0] = shutdownEvent;

            // start the monitor thread...
            ThreadStart monitorstart = AsyncStart;
            var monitorthread = new Thread(monitorstart);
            monitorthread.Name = "TaskEngineThreadPool";
            monitorthread.Start();
        }

        /// <summary>
        /// Running the thread instance
        /// </summary>
        public void AsyncStart()
        {
            // The pool is created under syncRoot, so AddTaskInfo and Stop, which take the same
            // lock, wait while it is set up. The loop wakes every 1000 ms, and index 0 means
            // shutdown was signaled and the loop ends. Ending the loop does not shut the pool
            // down, which is left to Stop. Exceptions are logged and rethrown on this thread.
            try
            {
                lock (syncRoot)
                {
                    _stpool = new SmartThreadPool(100, 100, 0);
                    _stpool.Name = "TaskEngineThreadPool";
                    _stpool.Start();
                    _log.Info("****Task Thread Pool started****");
                }

                var serviceRunning = true;
                while (serviceRunning)
                {
                    int waitret = WaitHandle.WaitAny(_waitevents, 1000, false);


                    if (waitret == 0)
                    {
                        serviceRunning = false;
                    }
                    else if (waitret == WaitHandle.WaitTimeout)
                    {
                        _log.TraceFormat("Task Thread Pool is currently running ({0}) tasks.",
                            _stpool.InUseThreads.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Error starting task engine thread pool.", ex);
                throw;                
            }            
        }

        /// <summary>
        /// Stop all operation
        /// </summary>
        public void Stop()
        {
            // Does nothing if AsyncStart never created the pool. Any error raised while shutting
            // down is logged, not thrown.
            try
            {
                lock (syncRoot)
                {
                    if (_stpool != null)
                    {
                        // shut it down        
                        var shutdown_wait = new TimeSpan(0, 0, 15); // wait 15 seconds for threads to shutdown
                        _stpool.Shutdown(true, shutdown_wait);
                    }
                }
            }
            catch(Exception ex)
            {
                _log.Error(ex.Message);
            }
        }

        public void AddTaskInfo(TaskInfo taskInfo)
        {
            lock (syncRoot)
            {
                // With a limit of 100, a call made while 100 threads are busy throws
                // MaxTheadPoolLimitException, while at 99 busy threads the item is queued.
                if (_stpool.InUseThreads >= _max_sessions)
                {
                    throw new MaxTheadPoolLimitException();
                }

                _stpool.QueueWorkItem(new WorkItemCallback(MobileClientTask), taskInfo);
            }
        }

        /// <summary>
        /// This is what the threads in the thread pool will execute.
        /// </summary>
        /// <param name="state">The TaskInfo to process.</param>
        /// <returns>The processed TaskInfo, or null if processing failed with an error.</returns>
        private object MobileClientTask(object state)
        {
            try
            {
                // A false result from ProcessClientMessages is logged, but the TaskInfo is still
                // returned as the work item result.
                var tInfo = (TaskInfo) state;

                if (!GatewayLibrary.Instance.ProcessClientMessages(tInfo))
                {
                    _log.Error("Unable to process client messages for " + tInfo.ClientSocketWrapper.RemoteIpAddress);
                }

                return tInfo;
            }
            catch (Exception ex)
            {
                _log.Error("Error processing client messages.", ex);
                return null;
            }
        }

        /// <summary>
        /// Handles only the max-thread-pool-size setting. The new limit is stored and the busy
        /// count read while holding the lock. Running tasks are never stopped, so a lower limit
        /// only blocks new work. For example, lowering it to 50 while 70 threads are busy logs that
        /// it will not take immediate effect, and AddTaskInfo then rejects calls until fewer than
        /// 50 threads are busy.
        /// </summary>
        private void SettingsCache_OnSettingChanged(ISettingChangedEventArgs e)
        {
            try
            {
                if (e.SettingName != CommonConstants.MobileGateway_MaxThreadPoolSize)
                {
                    return;
                }

                int current = 0;
                lock (syncRoot)
                {
                    _max_sessions = e.NewSetting.GetInt32Value();
                    current = _stpool.InUseThreads;
                }

                if (_max_sessions >= current)
                {
                    
                    _log.InfoFormat(
                        "TaskEngineThreadPool - Received change notification for max sessions setting, new value is '{0}'",
                        _max_sessions);
                }
                else
                {
                    _log.InfoFormat(
                        "TaskEngineThreadPool - Received change notification for max sessions setting, but new value of {0} is lower than current session count {1} and will not take immedeiate effect.",
                        _max_sessions, current);
                }
            }
            catch (Exception ex)
            {
                _log.Error("TaskEngineThreadPool - error changing max sessions setting.", ex);
            }
        }
    }
}
