using System.Threading;
using System.Diagnostics;

namespace TelneLor.Server.Common
{
	/// <summary>
	/// Version of PerformanceCounter class that works on multi-process environment. 
	/// </summary>
	/// <remarks>
	/// Provides general API for setting corresponding windows performance counters. 
	/// Resetting of values is consistent across multi-process environment.
	/// </remarks>
	internal class PerformanceCountersMultiProcess : PerformanceCounters
	{
		/// <summary>
		/// Event for synchronized execution of ResetValues method accross all instances in all-processes environment.
		/// </summary>
		private EventWaitHandle globalSyncEvent;

		/// <summary>
		/// Constructs new instance.
		/// </summary>
		/// <param name="categoryName">Name of category to bind to. Must be registered previously.</param>
		/// <param name="counters">A collection of counters definitions that will be used for Performance Counter Category initialization during <i>PerformanceCounters</i> construction if requested category is not yet registered.</param>
		public PerformanceCountersMultiProcess(string categoryName, CounterCreationDataCollection counters)
			: base(categoryName, counters)
		{
		}

		/// <summary>
		/// Constructs new instance.
		/// </summary>
		/// <param name="categoryName">Name of category to bind to. Must be registered previously.</param>
		/// <param name="instanceName">Instance name that will be used for counters binding.</param>
		/// <param name="definitions">A collection of counters definitions that will be used for Performance Counter Category initialization during <i>PerformanceCounters</i> construction if requested category is not yet registered.</param>
		public PerformanceCountersMultiProcess(string categoryName, CounterCreationDataCollection definitions, string instanceName)
			: base(categoryName, definitions, instanceName)
		{
		}

		/// <summary>
		/// Sets an intitial values for all counters bound to the category on construction.
		/// Safe to multi-process environment.
		/// </summary>
		/// <remarks>
		/// Safe to multi-process envitonment. 
		/// Only the first process using this method will actually reset all values, 
		/// others will skip this method body due to synchronization event signal.
		/// </remarks>
		protected override void ResetValues()
		{
			// Since the base.ResetValues method isn't sync safe across all processes on current machine,
			// we use here a globalSyncEvent to guarantee that upon creation only one process will perform values reset.
			// The sync event flow is controlled using global named mutex. This mutex prevents the situation where:
			// 1) monitor finds that globalSyncEvent doesn't exist and goes to reset values
			// 2) meanwhile another monitor, while still in process of resetting it's values sets globalSyncEvent
			// 3) monitor continues to reset values (that obviously are kind of corrupted already by monitor in step2 at this moment)
			//
			// Another appoarch may be to lock on the globalSyncEvent object itself, but synchronization for Event objects 
			//	is a rather slow process and not recommended.

			globalSyncEvent = // name of the wait handle must be the same for all processes
				new EventWaitHandle(false, EventResetMode.ManualReset, this.CategoryName + "E");
			// A zero timeout only tests whether the event is already signaled and never blocks, so
			// every process after the first leaves here without touching the mutex.
			if (globalSyncEvent.WaitOne(0))
				// value already reset, exit
				return;
			// double check with global mutex
			Mutex mutex = new Mutex(false, this.CategoryName + "M");
			// The mutex name is derived from the category name, so every process binding to the
			// same category contends for this one lock.
			mutex.WaitOne();
			try
			{
				// The second check runs under the mutex, because another process may have finished
				// its reset and set the event between the first check and acquiring the lock.
				if (globalSyncEvent.WaitOne(0))
					// uh-oh, another instance has been performed before aquiring a mutex and values are no longer predictible
					return;

				// Only one process at a time can reach this point, and only while the event is
				// still unsignaled.
				base.ResetValues();
				globalSyncEvent.Set();		// this must be set only after base.ResetValues compleated successfuly
			}
			finally
			{
				// The mutex is released in finally so that a throw from base.ResetValues cannot
				// leave other processes blocked forever in WaitOne.
				mutex.ReleaseMutex();
				// Closing only releases this process's handle; the named mutex lives on while any
				// other process still holds one.
				mutex.Close();
			}
		}

		/// <summary>
		/// Releases all unmanaged resources bound to this counter.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing)
		{
			// The event handle is kept open for the instance's whole lifetime, so the signaled
			// state survives for processes that start later.
			base.Dispose(disposing);
			if(globalSyncEvent != null)
			{
				globalSyncEvent.Close();
				globalSyncEvent = null;
			}
		}
	}
}
