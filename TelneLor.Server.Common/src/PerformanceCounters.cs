/*
 * Wraps the Windows performance counters of one category and optional instance, so callers can
 * update counters by name and failures are logged, not thrown. The constructor only stores its
 * arguments. Initialize must run before any update takes effect: it lets a registry value override
 * Disabled, then, on a thread-pool thread, registers the category if needed and opens one writable
 * counter per definition while the caller waits up to a timeout. Until that succeeds, or while
 * Disabled is set, updates are dropped and GetValue returns -1. AvgTimeMeasure times a scope and
 * hands its elapsed ticks to a callback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Microsoft.Win32;
using ValteMex.Logging;

namespace TelneLor.Server.Common
{
	public class PerformanceCounters : IDisposable
	{
		/// <summary>
		/// Times one scope, usually through a using block: the stopwatch starts in the constructor
		/// unless disabled, and Dispose reports the elapsed ticks.
		/// </summary>
		public sealed class AvgTimeMeasure : IDisposable
		{
			private readonly Action<long> invokeOnDispose;

			/// <summary>
			/// Null when created disabled or after Dispose; that null is what makes Stop return 0
			/// and Dispose do nothing.
			/// </summary>
			private Stopwatch watch;

			public AvgTimeMeasure(Action<long> invokeOnDispose, bool disabled)
			{
				if (invokeOnDispose == null)
				{
					throw new ArgumentNullException("invokeOnDispose");
				}
				this.invokeOnDispose = invokeOnDispose;
				if (!disabled)
				{
					watch = Stopwatch.StartNew();
				}
			}

			/// <summary>
			/// Returns Stopwatch ticks, not TimeSpan ticks; a second call returns the same total
			/// because the watch stays stopped.
			/// </summary>
			public long Stop()
			{
				if (watch == null)
				{
					return 0L;
				}
				if (watch.IsRunning)
				{
					watch.Stop();
				}
				return watch.ElapsedTicks;
			}

			public void Dispose()
			{
				if (watch != null)
				{
					// Clearing watch after the callback makes a repeated Dispose a no-op.
					long elapsedTicks = Stop();
					invokeOnDispose.Invoke(elapsedTicks);
					watch = null;
				}
			}
		}

		private static readonly Log log = new Log();

		private readonly CounterCreationDataCollection definitions;

		private readonly string categoryName;

		private readonly string instanceName;

		private readonly PerformanceCounterInstanceLifetime lifeTime;

		/// <summary>
		/// Set only by InitializeCounters after all counters were opened and reset; cleared by
		/// Dispose.
		/// </summary>
		private bool initialized;

		private bool disposed;

		public string CategoryName
		{
			get
			{
				return categoryName;
			}
		}

		public string InstanceName
		{
			get
			{
				return instanceName;
			}
		}

		public bool Disabled { get; set; }

		/// <summary>
		/// Keyed by the counter names from the definitions; replaced during initialization and
		/// emptied on Dispose.
		/// </summary>
		private Dictionary<string, PerformanceCounter> counters = new Dictionary<string, PerformanceCounter>();

		/// <summary>
		/// Checked first by every update, so calls made before Initialize succeeds are silently
		/// ignored.
		/// </summary>
		private bool Inactive
		{
			get
			{
				if (!Disabled)
				{
					return !initialized;
				}
				return true;
			}
		}

		/// <summary>
		/// An empty instance name means the category is registered as SingleInstance and counters
		/// open without an instance.
		/// </summary>
		public PerformanceCounters(string categoryName, CounterCreationDataCollection counters)
			: this(categoryName, counters, string.Empty)
		{
		}

		public PerformanceCounters(string categoryName, CounterCreationDataCollection definitions, string instanceName)
			: this(categoryName, definitions, instanceName, PerformanceCounterInstanceLifetime.Process)
		{
		}

		public PerformanceCounters(string categoryName, CounterCreationDataCollection definitions, string instanceName, PerformanceCounterInstanceLifetime lifeTime)
		{
			// An empty category name is rejected like null; instanceName may be null or empty, and
			// both mean single-instance.
			if (string.IsNullOrEmpty(categoryName))
			{
				throw new ArgumentNullException("categoryName");
			}
			if (definitions == null)
			{
				throw new ArgumentNullException("definitions");
			}
			this.categoryName = categoryName;
			this.instanceName = instanceName;
			this.definitions = definitions;
			this.lifeTime = lifeTime;
		}

		public bool Initialize(TimeSpan waitTimeout)
		{
			// TotalMilliseconds is truncated, e.g. 1.9 ms becomes 1.
			return Initialize((int)waitTimeout.TotalMilliseconds);
		}

		/// <summary>
		/// Returns true only when initialized by the time the wait ends; false when already
		/// initialized or disabled. A registry value that parses as a bool overrides any Disabled
		/// set by the caller, while a missing value leaves it unchanged.
		/// </summary>
		public bool Initialize(int waitTimeout)
		{
			bool? registryDisabled = IsDisabled(string.Empty);
			if (registryDisabled.HasValue)
			{
				Disabled = registryDisabled.Value;
			}
			if (initialized || Disabled)
			{
				return false;
			}
			// The work item sets the event in its finally block whether it succeeds or fails. If
			// WaitOne times out, initialization keeps running and may set initialized later, so
			// this can return false while counters become active afterwards.
			ManualResetEvent manualResetEvent = new ManualResetEvent(initialState: false);
			ThreadPool.QueueUserWorkItem(InitializeCounters, manualResetEvent);
			manualResetEvent.WaitOne(waitTimeout);
			return initialized;
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Clearing initialized first makes Inactive true, so later updates are ignored; the
		/// disposed flag turns repeat calls into no-ops.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				initialized = false;
				disposed = true;
				foreach (PerformanceCounter value in counters.Values)
				{
					value.Close();
				}
				counters.Clear();
			}
		}

		/// <summary>
		/// Returns true also when the category did not exist; any exception is logged and yields
		/// false.
		/// </summary>
		public static bool Delete(string categoryName)
		{
			try
			{
				if (PerformanceCounterCategory.Exists(categoryName))
				{
					PerformanceCounterCategory.Delete(categoryName);
				}
				return true;
			}
			catch (Exception ex)
			{
				log.ErrorFormat("Can't delete category {0}. Error: {1}, StackTrace: {2}", categoryName, ex.Message, ex.StackTrace);
			}
			return false;
		}

		/// <summary>
		/// Here and in the other setters an unknown name throws KeyNotFoundException inside the try
		/// and is only logged.
		/// </summary>
		public void Decrement(string counterName)
		{
			if (!Inactive)
			{
				try
				{
					counters[counterName].Decrement();
				}
				catch (Exception ex)
				{
					HandleError(counterName, ex);
				}
			}
		}

		public void Increment(string counterName)
		{
			if (!Inactive)
			{
				try
				{
					counters[counterName].Increment();
				}
				catch (Exception ex)
				{
					HandleError(counterName, ex);
				}
			}
		}

		public void IncrementBy(string counterName, long value)
		{
			if (!Inactive)
			{
				try
				{
					counters[counterName].IncrementBy(value);
				}
				catch (Exception ex)
				{
					HandleError(counterName, ex);
				}
			}
		}

		public void SetValue(string counterName, long value)
		{
			if (!Inactive)
			{
				try
				{
					counters[counterName].RawValue = value;
				}
				catch (Exception ex)
				{
					HandleError(counterName, ex);
				}
			}
		}

		/// <summary>
		/// Unlike the setters this does not catch, so an unknown name throws KeyNotFoundException.
		/// </summary>
		public long GetValue(string counterName)
		{
			if (Inactive)
			{
				return -1L;
			}
			return counters[counterName].RawValue;
		}

		/// <summary>
		/// The callback still passes through Inactive, so nothing is recorded if the counters are
		/// inactive at Dispose. E.g. three scopes of 100, 200 and 300 ticks leave the timer counter
		/// at 600 and the base counter at 3.
		/// </summary>
		public AvgTimeMeasure CreateTimeMeasure(string timerCounterName, string baseCounterName)
		{
			return CreateTimeMeasure(delegate(long n)
			{
				IncrementBy(timerCounterName, n);
				Increment(baseCounterName);
			}, Disabled);
		}

		public static AvgTimeMeasure CreateTimeMeasure(Action<long> invokeOnDispose, bool disabled)
		{
			return new AvgTimeMeasure(invokeOnDispose, disabled);
		}

		/// <summary>
		/// Returns null when the key or value is absent, not a string, or not "true"/"false"
		/// (case-insensitive). Exceptions from reading the value are swallowed; those from opening
		/// the key are not.
		/// </summary>
		public static bool? IsDisabled(string tag)
		{
			string keyPath = "Software\\ValteMex\\Orion\\PerformanceCounters\\";
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath))
			{
				if (key != null)
				{
					try
					{
						bool result;
						if (bool.TryParse(key.GetValue(tag, null) as string, out result))
						{
							return result;
						}
					}
					catch (Exception)
					{
					}
				}
			}
			return null;
		}

		/// <summary>
		/// E.g. an absent value with defaultValue true returns true.
		/// </summary>
		public static bool IsDisabled(string tag, bool defaultValue)
		{
			bool? registryDisabled = IsDisabled(tag);
			if (registryDisabled.HasValue)
			{
				return registryDisabled.Value;
			}
			return defaultValue;
		}

		/// <summary>
		/// Double-checked: the unlocked test skips the lock once done, and the test inside it keeps
		/// concurrent Initialize calls from creating counters twice. The lock is the definitions
		/// collection, so instances sharing one collection also serialize.
		/// </summary>
		private void InitializeCounters(object state)
		{
			try
			{
				if (initialized)
				{
					return;
				}
				lock (definitions)
				{
					if (initialized)
					{
						return;
					}
					// Multi-instance exactly when an instance name is given, matching how
					// GetPerformanceCounter sets InstanceName.
					EnsurePerformanceCountersRegistered(categoryName, definitions, !string.IsNullOrEmpty(InstanceName));
					counters = new Dictionary<string, PerformanceCounter>();
					PerformanceCounter[] createdCounters = CreateInstancePerformanceCounters(categoryName, definitions, instanceName, lifeTime);
					foreach (PerformanceCounter performanceCounter in createdCounters)
					{
						// A duplicate counter name makes Add throw, which fails the whole
						// initialization and leaves initialized false.
						counters.Add(performanceCounter.CounterName, performanceCounter);
					}
					// Each successful initialization starts every counter at zero, replacing any
					// value the system counter held.
					ResetValues();
					initialized = true;
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("Initialization failed {0}/{1}. Error: {2}, \r\nStackTrace: {3}", CategoryName, InstanceName, ex.Message, ex.StackTrace);
			}
			finally
			{
				((EventWaitHandle)state).Set();
			}
		}

		/// <summary>
		/// Overridable for other starting values; each failure is logged and the remaining counters
		/// are still reset.
		/// </summary>
		protected virtual void ResetValues()
		{
			foreach (KeyValuePair<string, PerformanceCounter> counter in counters)
			{
				try
				{
					counter.Value.RawValue = 0L;
				}
				catch (Exception ex)
				{
					HandleError(counter.Key, ex);
				}
			}
		}

		private void HandleError(string counterName, Exception ex)
		{
			log.ErrorFormat("{0} - Error: {1}, StackTrace: {2}", counterName, ex.Message, ex.StackTrace);
		}

		/// <summary>
		/// Never returns null: every failure is logged and rethrown.
		/// </summary>
		internal static PerformanceCounter GetPerformanceCounter(string category, string counterName, string instanceName, PerformanceCounterInstanceLifetime instanceLifetime)
		{
			PerformanceCounter performanceCounter = null;
			try
			{
				performanceCounter = new PerformanceCounter();
				performanceCounter.CategoryName = category;
				performanceCounter.CounterName = counterName;
				performanceCounter.ReadOnly = false;
				if (!string.IsNullOrEmpty(instanceName))
				{
					performanceCounter.InstanceName = instanceName;
					performanceCounter.InstanceLifetime = instanceLifetime;
				}
				try
				{
					// Reading once makes a missing category, counter or instance fail here, not on
					// the first update; the value is discarded.
					long rawValue = performanceCounter.RawValue;
				}
				catch (InvalidOperationException readError)
				{
					log.Warn("Error reading counter", readError);
					performanceCounter = null;
					throw;
				}
			}
			catch (Exception createError)
			{
				log.Warn("Error creating counter", createError);
				if (performanceCounter != null && !performanceCounter.ReadOnly)
				{
					try
					{
						performanceCounter.RemoveInstance();
					}
					catch (Exception removeError)
					{
						log.Warn("RemoveInstance failed", removeError);
					}
				}
				performanceCounter = null;
				throw;
			}
			return performanceCounter;
		}

		/// <summary>
		/// Counters follow definition order; a failure propagates from GetPerformanceCounter.
		/// </summary>
		internal static PerformanceCounter[] CreateInstancePerformanceCounters(string category, CounterCreationDataCollection counterDefs, string instanceName, PerformanceCounterInstanceLifetime lifeTime)
		{
			PerformanceCounter[] createdCounters = new PerformanceCounter[counterDefs.Count];
			for (int i = 0; i < counterDefs.Count; i++)
			{
				PerformanceCounter performanceCounter = GetPerformanceCounter(category, counterDefs[i].CounterName, instanceName, lifeTime);
				if (performanceCounter == null)
				{
					break;
				}
				createdCounters[i] = performanceCounter;
			}
			return createdCounters;
		}

		internal static void EnsurePerformanceCountersRegistered(string categoryName, CounterCreationDataCollection perfCounterDefs)
		{
			EnsurePerformanceCountersRegistered(categoryName, perfCounterDefs, instanceBased: false);
		}

		/// <summary>
		/// Keeps an existing category only if every defined counter exists and its single- or
		/// multi-instance type matches; otherwise deletes and recreates it, so adding one
		/// definition rebuilds the whole category. With no definitions nothing is created.
		/// Exceptions are logged, not thrown, so the caller proceeds and fails later when opening
		/// counters.
		/// </summary>
		internal static void EnsurePerformanceCountersRegistered(string categoryName, CounterCreationDataCollection perfCounterDefs, bool instanceBased)
		{
			try
			{
				bool mustRegister = false;
				PerformanceCounterCategory performanceCounterCategory = null;
				// Exact, case-sensitive name match.
				PerformanceCounterCategory[] categories = PerformanceCounterCategory.GetCategories();
				foreach (PerformanceCounterCategory candidateCategory in categories)
				{
					if (candidateCategory.CategoryName == categoryName)
					{
						performanceCounterCategory = candidateCategory;
						break;
					}
				}
				if (performanceCounterCategory != null)
				{
					foreach (CounterCreationData perfCounterDef in perfCounterDefs)
					{
						try
						{
							if (!PerformanceCounterCategory.CounterExists(perfCounterDef.CounterName, categoryName))
							{
								mustRegister = true;
								break;
							}
						}
						catch (InvalidOperationException)
						{
							mustRegister = true;
							break;
						}
					}
					if (performanceCounterCategory.CategoryType != (instanceBased ? PerformanceCounterCategoryType.MultiInstance : PerformanceCounterCategoryType.SingleInstance))
					{
						mustRegister = true;
					}
					if (mustRegister)
					{
						PerformanceCounterCategory.Delete(categoryName);
					}
				}
				else
				{
					mustRegister = true;
				}
				if (mustRegister)
				{
					log.Debug("Registering performance counters");
					if (perfCounterDefs.Count > 0)
					{
						PerformanceCounterCategory.Create(categoryName, string.Empty, instanceBased ? PerformanceCounterCategoryType.MultiInstance : PerformanceCounterCategoryType.SingleInstance, perfCounterDefs);
					}
				}
			}
			catch (Exception ex)
			{
				log.ErrorFormat("Failed to ensure performance counters are registered. Performance counter may not be available. Error: {0}, StackTrace: {1}", ex.Message, ex.StackTrace);
			}
		}
	}
}
