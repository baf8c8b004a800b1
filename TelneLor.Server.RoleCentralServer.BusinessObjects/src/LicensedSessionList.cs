using System;
using Csla;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.DataAccessLayer.LicensedSession;
using TelneLor.Server.Common;
using TelneLor.Server.Common.ServiceProvider;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common.EventLogger;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
    /// <summary>
    /// Represents a list of all active sessions on the Central Server.
    /// </summary>
    [Serializable]
    [LicenseCheck("DMRCC", false, false, false, needsDatabaseAccess: false)]
    [LicenseCheck("DRSC", false, false, false, needsDatabaseAccess: false)]
    public sealed class LicensedSessionList : ReadOnlyListBase<LicensedSessionList, LicensedSession>
    {
        /// <summary>
        /// Logger instance for <see cref="LicensedSessionList"/> type.
        /// </summary>
        [NonSerialized]
        static readonly ISWLogger log = new SWLogger();

        #region Type Extensions
        /// <summary>
        /// Contains criteria for selecting <see cref="LicensedSession"/>as reflection item
        /// </summary>
        [Serializable]
        private class Criteria
        {
            /// <summary>
            /// User ID
            /// </summary>
            public Guid UserId { get; private set; }
            
            /// <summary>
            /// Initializes new  instance of the <see cref="Criteria"/> class for all users.
            /// </summary>
            public Criteria()
                : this(Guid.Empty)
            {
            }

            /// <summary>
            /// Initializes a new instance of the <see cref="Criteria"/> class.
            /// </summary>
            /// <param name="userId">
            /// User ID
            /// </param>
            public Criteria(Guid userId)
            {
                // Guid.Empty stands for all users; a real user with an empty id cannot be selected
                // alone.
                this.UserId = userId;
            }
        }

        /// <summary>
        /// Represents an object annotated with statistical information about connected users.
        /// </summary>
        [Serializable]
        internal class Summary
        {
            private int connectedDrsUsersCount;
            private int connectedMrcUsersCount;
            private int connectedDrsConsolesCount;
            private int connectedMrcConsolesCount;

            /// <summary>
            /// Initializes a new instance of the <see cref="Summary"/> class.
            /// </summary>
            internal Summary()
            { 
            }

            /// <summary>
            /// Number of unique logins connected to the Central Server with DRS display mode.
            /// </summary>
            public int ConnectedDrsUsersCount
            {
                get { return this.connectedDrsUsersCount; }
                internal set { this.connectedDrsUsersCount = value; }
            }

            /// <summary>
            /// Number of unique logins connected to the Central Server with MRC display mode.
            /// </summary>
            public int ConnectedMrcUsersCount
            {
                get { return this.connectedMrcUsersCount; }
                internal set { this.connectedMrcUsersCount = value; }
            }

            /// <summary>
            /// Number of DRS Consoles running by various users login.
            /// </summary>
            public int ConnectedDrsConsolesCount
            {
                get { return this.connectedDrsConsolesCount; }
                internal set { this.connectedDrsConsolesCount = value; }
            }

            /// <summary>
            /// Number of MRC web consoles running by various users login.
            /// </summary>
            public int ConnectedMrcConsolesCount
            {
                get { return this.connectedMrcConsolesCount; }
                internal set { this.connectedMrcConsolesCount = value; }
            }
        }

        /// <summary>
        /// Represents a command that executes summary calculation.
        /// </summary>
        [Serializable]
        [LicenseCheck("DRSC", false, false, false, false, false)]
        [LicenseCheck("DMRCC", false, false, false, false, false)]
        private sealed class SummaryCalculationCommand : SecuredCommandBase<SummaryCalculationCommand>
        {
            /// <summary>
            /// Summary calculated from data of this Central Server matching query criteria.
            /// </summary>
            private Summary summary;

            /// <summary>
            /// Gets summary calculated from data of this Central Server matching query criteria.
            /// </summary>
            public new Summary Summary { get { return this.summary; } }

            /// <summary>
            /// Initializes a new instance of the <see cref="SummaryCalculationCommand"/> class.
            /// </summary>
            public SummaryCalculationCommand() : base()
            {
            }

            /// <summary>
            /// Executes the data portal command.
            /// </summary>
            protected override void DataPortal_Execute()
            {
                log.Debug("Executing 'LicensedSessionList.SummaryCalculationCommand' command");

                try
                {
                    var summaryBuilder = new Summary();

                    ILicensedSessionDAL dal =
                        ServiceProvider.GetOrRegisterObject<ILicensedSessionDAL, LicensedSessionDAL>();

                    TelneLor.Server.RoleCentralServer.DataAccessLayer.LicensedSession.CalcSummaryInput input
                        = new CalcSummaryInput();
                    // Only DRS and MRC consoles are counted; MobileGateway sessions are left out
                    // of the summary.
                    input.SessionsCountPerConsoleTypeFilter.ConsoleTypesOfInterest
                        = new[] { (int)LicensedSession.EConsoleType.DRS, (int)LicensedSession.EConsoleType.MRC };
                    // User counts are grouped by license type, not console type; DMRC licenses
                    // feed the MRC users count.
                    input.UsersCountPerLicenseTypeFilter.LicenseTypesOfInterest
                        = new[] { (int)LicensedUser.UserLicenseType.DRS, (int)LicensedUser.UserLicenseType.MRC };
                    CalcSummaryResult result = dal.CalcSummary(input);
                    // The start value is never used; TryGetValue always overwrites count.
                    int count = int.MinValue;
                    // A type absent from the result keeps its count at zero, the default of the
                    // Summary fields.
                    if (result.SessionsCountPerConsoleType.TryGetValue((int)LicensedSession.EConsoleType.DRS, out count))
                    {
                        summaryBuilder.ConnectedDrsConsolesCount = count;
                    }
                    if (result.SessionsCountPerConsoleType.TryGetValue((int)LicensedSession.EConsoleType.MRC, out count))
                    {
                        summaryBuilder.ConnectedMrcConsolesCount = count;
                    }
                    if (result.UsersCountPerLicenseType.TryGetValue((int)LicensedUser.UserLicenseType.DRS, out count))
                    {
                        summaryBuilder.ConnectedDrsUsersCount = count;
                    }
                    if (result.UsersCountPerLicenseType.TryGetValue((int)LicensedUser.UserLicenseType.MRC, out count))
                    {
                        summaryBuilder.ConnectedMrcUsersCount = count;
                    }

                    // The summary is published only once all four counts are set, so a failure
                    // leaves it null.
                    this.summary = summaryBuilder;
                }
                catch (Exception exception)
                {
                    string message = string.Format("'LicensedSessionList.SummaryCalculationCommand' command failed to execute.");
                    string logMessage = message + " Exception: " + exception.Message;
                    if (exception.InnerException != null)
                    {
                        // The inner exception is added with its full text, not just its message.
                        logMessage += " Inner Exception: " + exception.InnerException;
                    }
                    log.Error(logMessage);
                    // A failure is reported as a warning in the event log besides the error log
                    // entry.
                    EventLogger.Instance.LogWarning(logMessage, EventLogger.EventId.CalcStats_ExceptionInExecution);
                    // Database exceptions are transformed before being wrapped, so callers see the
                    // transformed exception as the inner one.
                    exception = Database.TransformException(exception);
                    // A plain Exception with a fixed message is thrown; the cause is only in
                    // InnerException.
                    throw new Exception(message, exception);
                }

                log.Debug("'LicensedSessionList.SummaryCalculationCommand' command completed successfully.");
            }
        }
        #endregion

        /// <summary>
        /// Obtains a list of all sessions hosted by this Central Server.
        /// </summary>
        /// <returns>Returns a new <see cref="LicensedSessionList"/> instance.</returns>
        public static LicensedSessionList GetLicensedSessions()
        {
            LicensedSessionList listContent = DataPortal.Fetch<LicensedSessionList>(new Criteria());
            return listContent;
        }

        /// <summary>
        /// Obtains a list of all active sessions for the Specified user.
        /// </summary>
        /// <param name="userId">
        /// The <see cref="LicensedUser.UserId"/> property.
        /// </param>
        /// <returns>Returns a new <see cref="LicensedSessionList"/> instance.</returns>
        public static LicensedSessionList GetLicensedSessions(Guid userId)
        {
            LicensedSessionList listContent = DataPortal.Fetch<LicensedSessionList>(new Criteria(userId));
            return listContent;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LicensedSessionList"/> class.
        /// </summary>
        private LicensedSessionList()
        { 
        }

        /// <summary>
        /// Gets a connection statistic summary calculated from data of this Central Server.
        /// </summary>
        /// <returns>Returns new <see cref="Summary"/> instance.</returns>
        internal static Summary GetSummary()
        {
            var command = DataPortal.Execute<SummaryCalculationCommand>(new SummaryCalculationCommand());
            // The executed command is a new instance returned by the data portal, so the summary
            // is read from it, not from the one passed in.
            return command.Summary;
        }

        /// <summary>
        /// Fetch data to thix instance
        /// </summary>
        /// <param name="criteria">
        /// List criteria
        /// </param>
        private void DataPortal_Fetch(Criteria criteria)
        {
            log.DebugFormat("Fetching list of all active sessions list from the Central Server.");

            try
            {
                // The list is unlocked only while loading; Add fails on a read-only list.
                this.IsReadOnly = false;

                ILicensedSessionDAL dal = ServiceProvider.GetOrRegisterObject<ILicensedSessionDAL, LicensedSessionDAL>();
                // Each record becomes one session in fetch order; an empty result gives an empty
                // list.
                dal.FetchForUser(criteria.UserId, reader => Add(new LicensedSession(reader)));
            }
            finally
            {
                // Restored in finally so a failing fetch still leaves the list read-only.
                this.IsReadOnly = true;
            }
        }
    }
}
