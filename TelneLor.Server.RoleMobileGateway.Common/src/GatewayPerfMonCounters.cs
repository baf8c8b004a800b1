/*
 * Tracks gateway traffic in Windows performance counters: one counter set per session, plus one
 * shared "_Total" set under the category "TelneLor Mobile Gateway". GatewayPerfMonCounters is a
 * lazily created singleton that maps session IDs to GatewayPerfMonInstance objects under one lock.
 * Each GatewayPerfMonInstance adds every increment to both its own set and the shared totals.
 * Reading Instance before adding sessions is what creates the totals set.
 * DeletePerformanceCounters drops every session entry, the totals and the whole category.
 */
using System.Collections.Generic;
using System.Diagnostics;
using TelneLor.Server.Common;
using TelneLor.Server.Strings;
using TelneLor.Server.RoleMobileGateway.Common.Util;

namespace TelneLor.Server.RoleMobileGateway.Common
{
	public class GatewayPerfMonCounters
	{
		private Dictionary<System.Guid, GatewayPerfMonInstance> _counterInstances = new Dictionary<System.Guid, GatewayPerfMonInstance>();
		private static volatile GatewayPerfMonCounters instance;
		private static object _syncRoot = new object();

		public static GatewayPerfMonCounters Instance
		{
			get{
				if (instance == null) 
				{
					// The null test is repeated inside the lock so that a thread which waited on
					// the lock does not replace a singleton that another thread just created. The
					// shared "_Total" set is created here, under the same lock.
					lock (_syncRoot) {
						if (instance == null) 
							instance = new GatewayPerfMonCounters();
						GatewayPerfMonInstance.CreateTotalsInstance();
					}
				}

				return instance;
			}
		}

		public void AddSessionInstance(System.Guid sessionID) 
		{
			// The counter set is built outside the lock, so the lock covers only the dictionary
			// insert. Dictionary.Add throws ArgumentException if sessionID is already registered.
			GatewayPerfMonInstance pi = GatewayPerfMonInstance.CreateInstance(sessionID);
			lock(_syncRoot) 
			{
				_counterInstances.Add(sessionID, pi);
			}
		}

		public GatewayPerfMonInstance GetSessionInstance(System.Guid sessionID) 
		{
			GatewayPerfMonInstance ret;
			lock(_syncRoot) 
			{
				// TryGetValue leaves ret null for an unknown or cleared session, so callers must
				// check for null.
				_counterInstances.TryGetValue(sessionID, out ret);
			}

			return ret;
		}
        
	    public void DeletePerformanceCounters()
	    {
	        lock (_syncRoot)
	        {
	            _counterInstances.Clear();
	            // Runs under the same lock as the add and lookup methods, so no session can be
	            // registered while the category is being removed.
	            GatewayPerfMonInstance.DeletePerformanceCounters();
	        }
	    }
	}

	public class GatewayPerfMonInstance
	{
		public enum CounterNames {
			BytesToAgent,
			BytesToAgentPerSecond,
			BytesToClient,
			BytesToClientPerSecond
		}

		private const string CategoryName = "TelneLor Mobile Gateway";
		private PerformanceCounters _performanceCounters;
		private static PerformanceCounters _totalsCounters;

		public void IncrementBy(CounterNames counter, long value) 
		{
			// Each increment also goes to the totals set, so the "_Total" instance holds the sum
			// over all sessions. This relies on _totalsCounters having been created through
			// Instance.
			_performanceCounters.IncrementBy(CounterName(counter), value);
			_totalsCounters.IncrementBy(CounterName(counter), value);
		}

		public long GetValue(CounterNames counter) 
		{
			return _performanceCounters.GetValue(CounterName(counter));
		}

		public static long GetTotalsValue(CounterNames counter)
		{
			// Returns 0 when no totals set exists, for example before Instance is first read or
			// after the counters are deleted.
			if (_totalsCounters == null)
				return(0);

			return _totalsCounters.GetValue(CounterName(counter));
		}

	    internal static void DeletePerformanceCounters()
	    {
	        _totalsCounters = null;
	        PerformanceCounters.Delete(CategoryName);
	    }

	    private GatewayPerfMonInstance(PerformanceCounters performanceCounters) 
		{
			_performanceCounters = performanceCounters;
		}

		internal static GatewayPerfMonInstance CreateInstance(System.Guid sessionID)
		{
			return CreateInstance(sessionID.ToString());
		}

		internal static void CreateTotalsInstance()
		{
			// Only the underlying counter set is kept. The wrapper object is discarded, because
			// totals are reached only through the static methods.
			_totalsCounters = CreateInstance("_Total")._performanceCounters;
		}

		private static GatewayPerfMonInstance CreateInstance(string instanceName)
		{
			CounterCreationDataCollection counters = new CounterCreationDataCollection();
			// Defines two cumulative 64-bit byte counts and two per-second rates. The enum member
			// names serve as counter names, for example "BytesToClient".
			counters.Add(new CounterCreationData(CounterName(CounterNames.BytesToAgent),
				Resources.PerformanceCounter_BytesToAgent,PerformanceCounterType.NumberOfItems64));
			counters.Add(new CounterCreationData(CounterName(CounterNames.BytesToAgentPerSecond),
				Resources.PerformanceCounter_BytesToAgentPerSecond, PerformanceCounterType.RateOfCountsPerSecond32));
			counters.Add(new CounterCreationData(CounterName(CounterNames.BytesToClient),
				Resources.PerformanceCounter_BytesToClient, PerformanceCounterType.NumberOfItems64));
			counters.Add(new CounterCreationData(CounterName(CounterNames.BytesToClientPerSecond),
				Resources.PerformanceCounter_BytesToClientPerSecond,PerformanceCounterType.RateOfCountsPerSecond32));

			PerformanceCounters performanceCounters =
				new PerformanceCounters(CategoryName, counters, instanceName, PerformanceCounterInstanceLifetime.Process);
      
			performanceCounters.Initialize(100);
      
			return new GatewayPerfMonInstance(performanceCounters);
		}

		private static string CounterName(CounterNames counter) 
		{
			// Both creation and lookup go through this method, so counter names always match the
			// enum member names, for example BytesToAgentPerSecond becomes
			// "BytesToAgentPerSecond".
			return System.Enum.GetName(typeof(CounterNames), counter);
		}

	}
}
