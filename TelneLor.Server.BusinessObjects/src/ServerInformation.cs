/*
 * Takes a snapshot of the server's memory, CPU and network use as percentages and holds it in a
 * read-only CSLA business object. GetServerInformation goes through the data portal to
 * DataPortal_Fetch, which calls the three helper methods in turn (memory, then CPU, then network)
 * and loads each result into its property. Each helper catches its own exceptions, logs them and
 * returns -1, so one failed measurement does not stop the others. A fetch blocks while sampling:
 * about one second for the CPU and about ten seconds for each network interface instance.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Management;
using Csla;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Common;

namespace TelneLor.Server.BusinessObjects
{
    [Serializable]
    public sealed class ServerInformation : BusinessBase<ServerInformation>
    {
        /// <summary>
        /// Number of samples averaged by the memory and network helpers; on the network side it
        /// also sets the wait, since each of the 10 samples follows a one-second sleep, for each
        /// interface.
        /// </summary>
        private const int NumberOfIterations = 10;
        [NonSerialized]
        private static readonly ISWLogger log = new SWLogger();
        #region Csla part

        #region Csla ObjectFactory

        public ServerInformation() { }

        /// <summary>
        /// Retrieve server information
        /// </summary>
        /// <returns>ServerInformation object.</returns>
        public static ServerInformation GetServerInformation()
        {
            // Fetch without criteria is routed to the parameterless DataPortal_Fetch below,
            // wherever the data portal is configured to run it.
            return DataPortal.Fetch<ServerInformation>();
        }

        #endregion Csla ObjectFactory


        #region Data Access

        /// <summary>
        /// Loads a <see cref="ServerInformation" /> object with the current utilization values.
        /// </summary>
        private void DataPortal_Fetch()
        {
            // LoadProperty sets the values directly, so the three properties below have no
            // setters. Each value is a percentage, or -1 when that helper failed.
            LoadProperty<float>(UsageOfMemoryProp, GetMemoryUtilization());
            LoadProperty<float>(UsageOfCPUProp, GetProcessorUtilization());
            LoadProperty<float>(UsageOfNetworkProp, GetNetworkUtilization());
        }

        #endregion Data Access

        #endregion Csla part

        /// <summary>
        /// Read-only outside this class: the value is set only by DataPortal_Fetch.
        /// </summary>
        private static readonly PropertyInfo<float> UsageOfCPUProp = RegisterProperty<float>(c => c.UsageOfCPU);
        public float UsageOfCPU
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetProperty(UsageOfCPUProp); }
        }

        private static readonly PropertyInfo<float> UsageOfMemoryProp = RegisterProperty<float>(c => c.UsageOfMemory);
        public float UsageOfMemory
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetProperty(UsageOfMemoryProp); }
        }

        private static readonly PropertyInfo<float> UsageOfNetworkProp = RegisterProperty<float>(c => c.UsageOfNetwork);
        public float UsageOfNetwork
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetProperty(UsageOfNetworkProp); }
        }



        #region Utilization helper methods

        /// <summary>
        /// Returns the highest usage percentage found across all "Network Interface" instances. It
        /// returns -1 when there are no instances, when every instance fails, or when the category
        /// itself cannot be read.
        /// </summary>
        private float GetNetworkUtilization()
        {
            try
            {
                // The -1 start means any measured value of zero or more replaces it. If nothing
                // succeeds, -1 is what the caller gets.
                float maxNetworkUsage = -1;

                PerformanceCounterCategory networkInterfaceCounterCategory = new PerformanceCounterCategory("Network Interface");
                foreach (String counterInstanceName in networkInterfaceCounterCategory.GetInstanceNames())
                {
                    float usage = -1;

                    try
                    {
                        // Wrap in using blocks so all calls to Dispose() are populated regardless of exceptions.
                        using (PerformanceCounter totalBytesPC = new PerformanceCounter("Network Interface", "Current Bandwidth", counterInstanceName))
                        {
                            using (PerformanceCounter bytesSentPC = new PerformanceCounter("Network Interface", "Bytes Sent/sec", counterInstanceName))
                            {
                                using (PerformanceCounter bytesReceivedPC = new PerformanceCounter("Network Interface", "Bytes Received/sec", counterInstanceName))
                                {
                                    // Grab the available network bandwidth.
                                    float networkBandwidth = totalBytesPC.NextValue();

                                    // Now calculate the % the interface is being used by summing the bytes received/sec and bytes sent/sec counters.
                                    float sent = 0;
                                    float received = 0;
                                    // The first read of a rate counter is always zero, so it is
                                    // taken and discarded; samples are then a second apart.
                                    bytesSentPC.NextValue();
                                    bytesReceivedPC.NextValue();
                                    // The rate counters are summed over 10 one-second samples. The
                                    // sums are divided by NumberOfIterations below to get
                                    // averages.
                                    for (int i = 0; i < NumberOfIterations; i++)
                                    {
                                        Thread.Sleep(1000);
                                        sent += bytesSentPC.NextValue();
                                        received += bytesReceivedPC.NextValue();
                                    }

                                    // Current Bandwidth is in bits per second, so the byte totals
                                    // are multiplied by 8. Example: bandwidth 100,000,000; sent
                                    // plus received totals 12,500,000 bytes over 10 samples; 8 ×
                                    // 12,500,000 / (100,000,000 × 10) × 100 = 10%.
                                    usage = (8 * (sent + received) / (networkBandwidth * NumberOfIterations)) * 100;
                                }
                            }
                        }                        
                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat("Exception occured during counting network utilization for network card '{0}'. Error: {1}, StackTrace: {2}", counterInstanceName, ex.Message, ex.StackTrace);

                        // A failed instance counts as -1, so it never beats a measured instance,
                        // and the loop moves on to the next card.
                        usage = -1;
                    }

                    // Keeps the busiest interface rather than a sum or average across cards.
                    if (maxNetworkUsage < usage)
                    {
                        maxNetworkUsage = usage;
                    }
                }

                return maxNetworkUsage;
            }
            catch (Exception ex)
            {
                // Reached only when the category or its instance list cannot be read. Failures for
                // single instances are handled inside the loop.
                log.ErrorFormat("Exception occured during counting network utilization. Error: {0}, StackTrace: {1}", ex.Message, ex.StackTrace);

                return -1;
            }
        }

        /// <summary>
        /// Returns the total CPU percentage over a one-second window, from two reads of the
        /// "_Total" instance. It returns -1 on any error.
        /// </summary>
        private float GetProcessorUtilization()
        {
            try
            {
                // The read on a processor counter often results in a gibberish value (> 100%) unless you call it more than once. 
                // Here the initial read which returns a meaningless value is called, and after a second, the second read sets a more accurate data point.
                using (PerformanceCounter cpuCounter = new PerformanceCounter("Processor", "% Processor Time", "_Total"))
                {
                    cpuCounter.NextValue();

                    Thread.Sleep(1000);

                    return cpuCounter.NextValue();
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Exception occured during counting CPU utilization. Error: {0}, StackTrace: {1}", ex.Message, ex.StackTrace);

                return -1;
            }
        }

        /// <summary>
        /// Returns used physical memory as a percentage: installed memory comes from WMI, and
        /// available memory from the "Memory\Available Bytes" counter. It returns -1 on any error.
        /// </summary>
        private float GetMemoryUtilization()
        {
            try
            {
                float physicalInstalledMemory = 0;

                //Get Physical Memory of a System
                var queryObj = new ObjectQuery("SELECT * FROM Win32_ComputerSystem");
                var searcher = new ManagementObjectSearcher(queryObj);
                // Only the first Win32_ComputerSystem result is used. TotalPhysicalMemory is a
                // byte count and is parsed into a float.
                foreach (ManagementObject item in searcher.Get())
                {
                    physicalInstalledMemory = float.Parse(item["TotalPhysicalMemory"].ToString());
                    break;
                }

                using(PerformanceCounter availableMemoryPC = new PerformanceCounter("Memory", "Available Bytes"))
                {
                    float availableMemory = 0;
                    // Unlike the rate counters, Available Bytes is an instant value, so its first
                    // read is usable. Its samples are taken back to back with no sleep.
                    for (int i = 0; i < NumberOfIterations; i++)
                    {
                        availableMemory += availableMemoryPC.NextValue();
                    }
                    
                    // Example: 16,000,000,000 bytes installed and an average of 4,000,000,000
                    // available gives (16e9 − 4e9) / 16e9 × 100 = 75%.
                    float memoryUsage = ((physicalInstalledMemory - (availableMemory / NumberOfIterations)) / physicalInstalledMemory) * 100;
                    return memoryUsage;
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Exception occured during counting memory utilization. Error: {0}, StackTrace: {1}", ex.Message, ex.StackTrace);

                return -1;
            }
        }

        #endregion
    }
}
