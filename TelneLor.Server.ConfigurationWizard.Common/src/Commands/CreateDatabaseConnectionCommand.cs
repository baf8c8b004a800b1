/*
 * Opens the SQL Server Compact connection that later wizard commands share through
 * ConfigurationWizardState.DbConnection, and optionally begins a read-committed transaction stored
 * in state.Transaction. The expected order is Execute, then either SaveState to commit or Rollback
 * to undo, then Dispose to release both. Every step checks the same _openTransaction flag, so
 * without a transaction SaveState and Rollback only log. Execute reports failure through
 * ExecutionSuccess and LastException, SaveState logs and rethrows, and Rollback and Dispose only
 * log.
 */
using TelneLor.Server.Interfaces;
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Data;
using TelneLor.Server.ConfigurationWizard.Common.WizardComponents.StateManagement;
using TelneLor.Server.Common;

namespace TelneLor.Server.ConfigurationWizard.Common.Commands
{
    /// <summary>
    /// Class used to create connection to database.
    /// </summary>
    sealed internal class CreateDatabaseConnectionCommand : BaseCommand
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="openTransaction"></param>
        /// <param name="state"></param>
        /// <param name="logger"></param>
        internal CreateDatabaseConnectionCommand(bool openTransaction, ConfigurationWizardState state, ISWLogger logger): base(state, logger)
        {
            _openTransaction = openTransaction;
        }

        /// <summary>
        /// This field is declared after the constructor, but its initializer still runs before the
        /// constructor body, so the constructor's value is the one kept.
        /// </summary>
        private bool _openTransaction = false;
        
        /// <summary>
        /// Execute action
        /// </summary>
        public override void Execute()
        {
            _log.Info(nameof(CreateDatabaseConnectionCommand) + ": " + "Execute method called.");
            ExecutionSuccess = false;

            try
            {
                // The connection is stored in the state before Open is called, so a connection
                // that fails to open is still reachable by Dispose.
                _state.DbConnection = new SqlCeConnection(_state.ConnectionString);
                _state.DbConnection.Open();

                if (_openTransaction)
                {
                    // Other commands pick this transaction up from the state; for example,
                    // ManageComponentsCommand passes it to RoleConfiguration.SaveRoleConfiguration
                    // along with the connection.
                    _state.Transaction = _state.DbConnection.BeginTransaction(IsolationLevel.ReadCommitted);
                }

                base.Execute();
            }
            catch (Exception ex)
            {
                _log.ErrorFormat(nameof(CreateDatabaseConnectionCommand) + ": " +
                    "Exception caught during method execute. Exception message: {0}, Stack trace: {1}.", ex.Message, ex.StackTrace);
                ExecutionSuccess = false;
                LastException = ex;
                return;
            }

            ExecutionSuccess = true;
            _log.Info(nameof(CreateDatabaseConnectionCommand) + ": " + "Execute method executed sucessfully.");
        }

        /// <summary>
        /// Save state action. 
        /// </summary>
        public override void SaveState()
        {
            _log.Info(nameof(CreateDatabaseConnectionCommand) + ": " + "Save state method called.");
            try
            {
                if (_openTransaction)
                {
                    // Errors from the commit are logged and rethrown, so the caller learns of a
                    // failed commit and the success message is not logged.
                    _state.Transaction.Commit();
                }

                // BaseCommand.SaveState is empty, so this method's only effect is the commit.
                base.SaveState();
            }
            catch (Exception ex)
            {
                _log.ErrorFormat(nameof(CreateDatabaseConnectionCommand) + ": " +
                    "Exception caught during method save state. Exception message: {0}, Stack trace: {1}.", ex.Message, ex.StackTrace);
                throw;
            }
            
            _log.Info(nameof(CreateDatabaseConnectionCommand) + ": " + "Save state method called successfully.");
        }

        /// <summary>
        /// Rollback action.
        /// </summary>
        public override void Rollback()
        {
            _log.Info(nameof(CreateDatabaseConnectionCommand) + ": " + "Rollback method called.");
            try
            {
                if (_openTransaction)
                {
                    _state.Transaction.Rollback();
                }

                base.Rollback();
            }
            catch (Exception ex)
            {
                // The error is logged and not rethrown, and the closing info message is written in
                // either case.
                _log.ErrorFormat(nameof(CreateDatabaseConnectionCommand) + ": " +
                    "Exception caught during method rollback. Exception message: {0}, Stack trace: {1}.", ex.Message, ex.StackTrace);
            }
            _log.Info(nameof(CreateDatabaseConnectionCommand) + ": " + "Rollback method called successfully.");

        }

        /// <summary>
        /// Dispoes resources.
        /// </summary>
        public override void Dispose()
        {
            _log.Info(nameof(CreateDatabaseConnectionCommand) + ": " + "Dispose method called.");
            try
            {
                // The transaction is disposed only if this command was asked to open one, while
                // the connection below is closed whenever the state holds one. Both state fields
                // are then set to null, so later code sees no connection.
                if (_openTransaction && _state.Transaction != null)
                {
                    _state.Transaction.Dispose();
                    _state.Transaction = null;
                }

                if (_state.DbConnection != null)
                {
                    _state.DbConnection.Close();
                    _state.DbConnection.Dispose();
                    _state.DbConnection = null;
                }

                // Forces a full collection, waits for the finalizers of collected objects to run,
                // then collects again to reclaim what those finalizers released.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();

                base.Dispose();
                _log.Info(nameof(CreateDatabaseConnectionCommand) + ": " + "Dispose method called successfully.");
            }
            catch (Exception ex)
            {
                // The error is only logged, and the success message inside the try is skipped.
                _log.ErrorFormat(nameof(CreateDatabaseConnectionCommand) + ": " +
                    "Exception caught during method dispose. Exception message: {0}, Stack trace: {1}.", ex.Message, ex.StackTrace);
            }
        }
    }
}
