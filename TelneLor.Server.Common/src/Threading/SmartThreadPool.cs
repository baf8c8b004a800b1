using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TelneLor.Server.Common.Threading.Internal;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Common.Threading
{
    /// <summary>
    /// A thread pool of its own: threads are made as work items come, up to the maximum, and a
    /// thread idle for longer than the idle timeout ends while more than the minimum remain. Work
    /// items of higher priority run first.
    /// </summary>
    public class SmartThreadPool : IWorkItemsGroup, IDisposable
    {
        private static readonly ISWLogger log = new SWLogger();

        private readonly int idleTimeout;
        private readonly int maxWorkerThreads;
        private readonly int minWorkerThreads;
        private readonly object syncLock = new object();

        /// <summary>
        /// One queue for each priority, indexed by the priority's value.
        /// </summary>
        private readonly Queue<WorkItem>[] queues;
        private readonly List<Thread> workerThreads = new List<Thread>();
        private int queuedCount;
        private int idleThreads;
        private int inUseThreads;
        private bool started;
        private bool shuttingDown;
        private string name = "SmartThreadPool";

        public event WorkItemsGroupIdleHandler OnIdle;

        /// <param name="idleTimeout">Milliseconds an idle thread waits for work before it ends.</param>
        /// <param name="maxWorkerThreads">Most threads the pool runs at once.</param>
        /// <param name="minWorkerThreads">Threads kept even when idle.</param>
        public SmartThreadPool(int idleTimeout, int maxWorkerThreads, int minWorkerThreads)
        {
            if (maxWorkerThreads <= 0)
            {
                throw new ArgumentOutOfRangeException("maxWorkerThreads");
            }

            if (minWorkerThreads < 0 || minWorkerThreads > maxWorkerThreads)
            {
                throw new ArgumentOutOfRangeException("minWorkerThreads");
            }

            this.idleTimeout = idleTimeout;
            this.maxWorkerThreads = maxWorkerThreads;
            this.minWorkerThreads = minWorkerThreads;

            int priorities = Enum.GetValues(typeof(WorkItemPriority)).Cast<int>().Max() + 1;
            queues = new Queue<WorkItem>[priorities];
            for (int i = 0; i < priorities; i++)
            {
                queues[i] = new Queue<WorkItem>();
            }
        }

        /// <summary>
        /// Names the pool's threads.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Number of threads running a work item now.
        /// </summary>
        public int InUseThreads
        {
            get
            {
                lock (syncLock)
                {
                    return inUseThreads;
                }
            }
        }

        /// <summary>
        /// Starts the minimum number of threads; work items queued before Start run from now on.
        /// </summary>
        public void Start()
        {
            lock (syncLock)
            {
                if (shuttingDown)
                {
                    throw new ObjectDisposedException(name);
                }

                started = true;
                while (workerThreads.Count < minWorkerThreads || (queuedCount > workerThreads.Count && workerThreads.Count < maxWorkerThreads))
                {
                    StartWorkerThread();
                }
            }
        }

        public IWorkItemResult QueueWorkItem(WorkItemCallback callback, object state)
        {
            var workItem = new WorkItem(callback, state, WorkItemPriority.Normal);
            lock (syncLock)
            {
                if (shuttingDown)
                {
                    throw new ObjectDisposedException(name);
                }

                queues[(int)workItem.WorkItemPriority].Enqueue(workItem);
                queuedCount++;

                if (started)
                {
                    // Idle threads take the waiting items; a new thread is made only for items
                    // beyond them.
                    if (queuedCount > idleThreads && workerThreads.Count < maxWorkerThreads)
                    {
                        StartWorkerThread();
                    }
                    else
                    {
                        Monitor.Pulse(syncLock);
                    }
                }
            }
            return workItem;
        }

        /// <summary>
        /// Cancels the work items still queued and waits up to the timeout for running ones to
        /// end; with forceAbort, threads still running then are aborted.
        /// </summary>
        public void Shutdown(bool forceAbort, TimeSpan timeout)
        {
            List<Thread> threads;
            lock (syncLock)
            {
                shuttingDown = true;
                foreach (Queue<WorkItem> queue in queues)
                {
                    while (queue.Count > 0)
                    {
                        queue.Dequeue().Cancel();
                    }
                }
                queuedCount = 0;
                Monitor.PulseAll(syncLock);
                threads = workerThreads.ToList();
            }

            DateTime deadline = DateTime.UtcNow + timeout;
            foreach (Thread thread in threads)
            {
                if (thread == Thread.CurrentThread)
                {
                    continue;
                }

                TimeSpan remaining = deadline - DateTime.UtcNow;
                if (!thread.Join(remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero) && forceAbort)
                {
                    log.WarnFormat("{0} - thread {1} did not end in time and is aborted.", name, thread.Name);
                    thread.Abort();
                }
            }
        }

        public void Dispose()
        {
            Shutdown(true, TimeSpan.Zero);
        }

        /// <summary>
        /// Called with the lock held.
        /// </summary>
        private void StartWorkerThread()
        {
            var thread = new Thread(WorkerThreadLoop)
            {
                IsBackground = true,
                Name = string.Format("{0} #{1}", name, workerThreads.Count + 1)
            };
            workerThreads.Add(thread);
            thread.Start();
        }

        private void WorkerThreadLoop()
        {
            while (true)
            {
                WorkItem workItem;
                lock (syncLock)
                {
                    while (!shuttingDown && queuedCount == 0)
                    {
                        idleThreads++;
                        bool woken = Monitor.Wait(syncLock, idleTimeout);
                        idleThreads--;
                        if (!woken && queuedCount == 0 && workerThreads.Count > minWorkerThreads)
                        {
                            workerThreads.Remove(Thread.CurrentThread);
                            return;
                        }
                    }

                    if (shuttingDown)
                    {
                        workerThreads.Remove(Thread.CurrentThread);
                        return;
                    }

                    workItem = Dequeue();
                    inUseThreads++;
                }

                workItem.Execute();

                bool idle;
                lock (syncLock)
                {
                    inUseThreads--;
                    idle = inUseThreads == 0 && queuedCount == 0;
                }

                WorkItemsGroupIdleHandler handler = OnIdle;
                if (idle && handler != null)
                {
                    handler(this);
                }
            }
        }

        /// <summary>
        /// Takes the first item of the highest priority. Called with the lock held while items
        /// wait.
        /// </summary>
        private WorkItem Dequeue()
        {
            for (int i = queues.Length - 1; i >= 0; i--)
            {
                if (queues[i].Count > 0)
                {
                    queuedCount--;
                    return queues[i].Dequeue();
                }
            }
            throw new InvalidOperationException("No work item is queued.");
        }
    }
}
