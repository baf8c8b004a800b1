using System;
using System.Diagnostics;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Common.EventLogger
{
    /// <summary>
    /// Provides common event logging attributes that can be used across all products.
    /// </summary>
    public sealed class EventLogger
    {
        /// <summary>
        /// The values equal EventLogEntryType values, so a level and an entry type map one-to-one.
        /// </summary>
        public enum LogEntryLevel 
        {
            Error = (int)System.Diagnostics.EventLogEntryType.Error,
            Warning = (int)System.Diagnostics.EventLogEntryType.Warning,
            Information = (int)System.Diagnostics.EventLogEntryType.Information
        };

        //In order to keep from duplicating Ids in the same Log by accident.
        //0-999          - Enterprise product services are responsible for generating the Ids starting at zero
        //1000-1999      - Mobile Gateway
        //2000-2999      - Central Server
        //3000-3999      - OTI Proxy
        public enum EventId
        {
            //0-999          - Enterprise product services are responsible for generating the Ids starting at zero
            //Top Level
            TopLevelServiceEvent = 0,
            TopLevelExecutiveEvent = 1,
            TopLevelAuthenticationEvent = 2,
            TopLevelBusinessEvent = 3,
            TopLevelLicensingEvent = 4,
            TopLevelSettingsEvent = 5,
            TopLevelAdministrationConsole = 6,
            TopLevelChannelEvent = 7,
            TopLevelRecoveryEvent = 8,
            RecoveryEvent = 9,
            Startup = 10,
            Setting = 11,
            SERVICE_ERROR = 12,
            InstallerGeneral = 13,
            ApiAuthentication = 14,
            OtiAuthorize = 15,
            FWD_2_CENTRAL_SERVER_SUCCESS = 16,
            FWD_2_CENTRAL_SERVER_FAILURES = 17,
            
            //1000-1999      - Mobile Gateway
            //Mobile Gateway
            MobileGatewayExecutiveEvent = 1000,
            MobileGatewayBusinessEvent = 1001,
            MobileGatewayLicensingEvent = 1002,
            MobileGatewayUsersEvent = 1003,
            MobileGatewaySessionsEvent = 1004,
            MobileGatewaySummaryEvent = 1005,
            MobileGatewayChannelEvent = 1006,
            Running = 1007,
            MobileGateway_ClientConnection = 1008,
            MobileGateway_ClientAuthentication = 1009,
            IdentityAuthenticationSuccess = 1010,
            IdentityAuthenticationFailed = 1011,
            MobileClientSessionGetFailed = 1012,
            MobileClientSessionTerminated = 1013,
            MobileClientSessionTerminationFailed = 1014,
            UserGetFailed = 1015,
            RoleAvailabilityGetFailed = 1016,
            FailedToRetrieveAppServersSummary = 1017,
            StartExecutableFailed = 1018,

            //2000-2999      - Central Server
            //Central Server
            CentralServerExecutiveEvent = 2000,
            CentralServerBusinessEvent = 2001,
            CentralServerLicensingEvent = 2002,
            CentralServerUsersEvent = 2003,
            CentralServerSessionsEvent = 2004,
            CentralServerSummaryEvent = 2005,
            CentralServerChannelEvent = 2006,
            CentralServerHostListEvent = 2007,
            CentralServerSyncSourcesEvent = 2008,
            CentralServerLdapSynchronizationEvent = 2009,
            CentralServerSyncGroupsEvent = 2010,
            CentralServerUnattendedAgentsEvent = 2011,
            CentralServerUnattendedCertificatesEvent = 2012,
            CentralServerUnattendedAgentsApprovalEvent = 2013,
            WAR2009SynchronizationStoppedUnexpectedly = 2009,
            W2010_Db_ConnectionError = 2010,
            RoleCentralServer = 2014,
            DWS_EXECUTIVE = 2015,
            DWS_COMMUNICATION_OPENED = 2016,
            DWS_COMMUNICATION_CLOSED = 2017,
            AuthSuccessful = 2018,
            DalMessage = 2019,
            CentralServer_DALError = 2020,
            CentralRoleDataAccessErrors = 2021,
            CentralRoleSQLErrors = 2022,
            SW_ERROR_DATABASE = 2023,
            RCSDbNotAvailable = 2024,
            RCSSummaryFetchError = 2025,
            CalcStats_ExceptionInExecution = 2026,
            CentralServerGenericException = 2027,
            UnhandledException = 2028,
            OperationFailed = 2029,
            LicenseManager_LicenseLoadFailure = 2030,
            SourceSynchronization = 2031,
            SyncSourceDALException = 2032,
            SyncGroupDALException = 2033,
            ERROR_FETCHING_AGENTS_LIST = 2034,
            FailedPerformingOperationInUnattendedAgentDataSource = 2035,
            UnattendedAgentApprovalTicketDALException = 2036,
            UnattendedAgentApprovalTicketSaveError = 2037,
            RemoteAgentProcessingErrorException = 2038,


            //3000-3999      - OTI Proxy
            //OTI Proxy
            OTIProxyExecutiveEvent = 3000,
            OTIProxyBusinessEvent = 3001,
            OTIProxySessionsEvent = 3002,
            OTIProxySummaryEvent = 3003,
            OTIProxyChannelEvent = 3004,
            OTIProxyLongPollEvent = 3005,
            OTIProxyPackageGeneratorEvent = 3006,
            Id3005LongPollTransferError = 3005,
            ServerStarted = 3007,
            PairingServiceStarted = 3008,
            RegularMessageId = 3009,
            OtiSessionDalProcessor = 3010,
            ProxyUnattendedGenerationError = 3011,
            UnknownWarning = 3012,
        };

        //Used to create the singleton instance if one hasn't already been created.
        public static EventLogger Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new EventLogger();
                }
                return instance;
            }
        }

        /// <summary>
        /// This is the minimum severity written; see ShouldLog.
        /// </summary>
        public LogEntryLevel LogLevel { get; set; }

        //Initializing the event logger with the writer to use.
        public void Initialize(IEventLogWriter eventLogWriter)
        {
            this.eventLogWriter = eventLogWriter;
 
        }

        //Logs only informational log messages.
        public void LogInfo(string message, EventId eventId)
        {
            // Until Initialize has been called with a writer, every log call is silently dropped.
            if (eventLogWriter == null)
            {
                //nothing to do
                return;
            }

            if (ShouldLog(LogEntryLevel.Information))
            {
                eventLogWriter.WriteEntry(message, EventLogEntryType.Information, (int) eventId);
            }
        }

        /// <summary>
        /// Logs an informational message under the executive's event id.
        /// </summary>
        public void LogInfo(string message)
        {
            LogInfo(message, EventId.TopLevelExecutiveEvent);
        }

        //Logs only warning log messages.
        public void LogWarning(string message, EventId eventId)
        {
            if (eventLogWriter == null)
            {
                //nothing to do
                return;
            }

            if (ShouldLog(LogEntryLevel.Warning))
            {
                eventLogWriter.WriteEntry(message, EventLogEntryType.Warning, (int) eventId);
            }
        }

        //Logs only error log messages.
        public void LogError(string message, EventId eventId)
        {
            if (eventLogWriter == null)
            {
                //nothing to do
                return;
            }

            if (ShouldLog(LogEntryLevel.Error))
            {
                eventLogWriter.WriteEntry(message, EventLogEntryType.Error, (int) eventId);
            }
        }

        /// <summary>
        /// Logs an error message under the executive's event id.
        /// </summary>
        public void LogError(string message)
        {
            LogError(message, EventId.TopLevelExecutiveEvent);
        }

        /// <summary>
        /// Information writes everything, Warning writes warnings and errors, and Error writes
        /// errors only. Any other LogLevel value writes nothing.
        /// </summary>
        private bool ShouldLog(LogEntryLevel desiredLevel)
        {
            switch (LogLevel)
            {
                case LogEntryLevel.Information:
                    return true;
                case LogEntryLevel.Warning:
                    return (desiredLevel == LogEntryLevel.Warning || desiredLevel == LogEntryLevel.Error);
                case LogEntryLevel.Error:
                    return (desiredLevel == LogEntryLevel.Error);
            }
            return false;
        }

        public void LogException(string message, EventId eventId, System.Exception exception)
        {
            // The message is followed directly by the appended text, e.g. "Sync failed." becomes
            // "Sync failed. Error: <message>, StackTrace: <trace>".
            string eventText = message + String.Format(" Error: {0}, StackTrace: {1}", exception.Message, exception.StackTrace);
            // Goes through LogError, so it is still subject to the writer and level checks.
            LogError(eventText, eventId);
        }

        private EventLogger()
        {
            // Defaults to Warning, so LogInfo writes nothing until LogLevel is lowered to
            // Information.
            this.LogLevel = LogEntryLevel.Warning;
        }

        // An instance of a event logger that will be obtained by all the product components to log messages.
        private static EventLogger instance;
        // An event log write that will be used by the event logger to write messages.
        private IEventLogWriter eventLogWriter;

    }
}
