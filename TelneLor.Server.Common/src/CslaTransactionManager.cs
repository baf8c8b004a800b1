using Csla;
using Csla.Data;
using System;
using System.Data;
using System.Data.SqlServerCe;

namespace TelneLor.Server.Common
{
    /// <summary>
    /// Transaction manager that is aware of the CSLA transaction and handles managing the nesting of transactions.
    /// </summary>
    public class CslaTransactionManager : IDisposable
    {
        /// <summary>
        /// The key includes the connection string, so each database gets one shared transaction
        /// within the CSLA local context.
        /// </summary>
        private const string KEY_TRANSACTIONFORMAT = "__transaction:TelneLorDefault-{0}";

        private static object syncLock = new object();

        /// <summary>
        /// Gets or sets the transaction.
        /// </summary>
        /// <value>The transaction.</value>
        public IDbTransaction Transaction { get; private set; }

        /// <summary>
        /// Gets the connection.
        /// </summary>
        /// <value>The connection.</value>
        public IDbConnection Connection
        {
            get { return this.connection.Connection; }
        }

        /// <summary>
        /// Commits the transaction.
        /// </summary>
        public void Commit()
        {
            // This only sets a flag. Nothing is committed until the outermost instance is
            // disposed, and only that instance's flag counts. An inner instance calling Commit
            // does not stop a rollback if the outer one never calls it.
            this.commit = true;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CslaTransactionManager"/> class.
        /// </summary>
        public CslaTransactionManager(Action afterCommit) : this()
        {
            this.onAfterCommit = afterCommit;
        }
        public CslaTransactionManager()
        {
            // The lock makes checking for the stored transaction and creating it one step, so two
            // managers cannot both begin a transaction.
            lock (syncLock)
            {
                // Each call adds one to the shared manager's reference count, and each Dispose
                // below takes one away. That count is how the outermost instance is recognised.
                this.connection = ConnectionManager<SqlCeConnection>.GetManager(Database.ConnectionString, false);
                var transactionKey = string.Format(KEY_TRANSACTIONFORMAT, this.connection.Connection.ConnectionString);

                // Nested managers reuse the outer transaction; only the first one on this
                // connection begins a new one.
                if (ApplicationContext.LocalContext.Contains(transactionKey))
                {
                    Transaction = (IDbTransaction)ApplicationContext.LocalContext[transactionKey];
                }
                else
                {
                    Transaction = connection.Connection.BeginTransaction();
                    ApplicationContext.LocalContext[transactionKey] = Transaction;
                }
            }
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="CslaTransactionManager"/> class.
        /// </summary>
        ~CslaTransactionManager()
        {
            // Passes false, so a finalized instance neither commits, rolls back nor releases its
            // connection reference.
            Dispose(false);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls do nothing, so the reference count is never taken away twice
            // by one instance.
            if (!this.disposed) // not already disposed
            {
                if (disposing) // looks like Dispose was called, not finalize.  Ok to work with other objects
                {
                    lock (syncLock)
                    {
                        try
                        {
                        // A count of 1 means this is the outermost instance. Inner instances only
                        // release their reference.
                        if (this.connection.RefCount == 1) // this is the last item in the nest
                        {
                            try
                            {
                                if (this.commit)
                                {
                                    this.Transaction.Commit();
                                    // The callback runs only after a successful commit by the
                                    // outermost instance. A callback given to an inner instance
                                    // never runs.
                                    if (this.onAfterCommit != null)
                                    {
                                        this.onAfterCommit();
                                    }
                                }
                                else
                                {
                                    this.Transaction.Rollback();
                                }
                            }
                            finally
                            {
                                // Running in finally clears the stored transaction even when
                                // commit or rollback throws. The next manager then begins a new
                                // transaction instead of reusing a finished one.
                                this.Transaction.Dispose();

                                var transactionKey = string.Format(KEY_TRANSACTIONFORMAT, this.connection.Connection.ConnectionString);
                                ApplicationContext.LocalContext.Remove(transactionKey);
                            }
                        }

                        }
                        finally
                        {
                            // Released even when commit, rollback or the callback throws.
                            this.connection.Dispose();
                        }
                    }
                }

                this.disposed = true;
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool disposed = false;        // used by Dispose(bool); marks that the object has already been disposed
        private bool commit = false;        // used by Dispose(bool); marks that the transaction should be comitted
        private Csla.Data.ConnectionManager<SqlCeConnection> connection;        // used by Dispose(bool); reference to CSLA connection
        private Action onAfterCommit;


    }
}
