// Stand-in for CSLA .NET's ConnectionManager<C>: written from this product's callers; not the library's code.
namespace Csla.Data
{
    using System;
    using System.Configuration;
    using System.Data;

    /// <summary>
    /// Shares one open connection per connection string within the current
    /// <see cref="ApplicationContext.LocalContext"/>: nested GetManager calls get the same
    /// connection, which is closed when the last of them is disposed.
    /// </summary>
    /// <typeparam name="C">The connection type.</typeparam>
    public class ConnectionManager<C> : IDisposable
        where C : IDbConnection, new()
    {
        private static readonly object syncLock = new object();

        private readonly C connection;
        private readonly string contextKey;
        private int refCount;

        private ConnectionManager(string connectionString, string contextKey)
        {
            this.contextKey = contextKey;
            connection = new C();
            connection.ConnectionString = connectionString;
            connection.Open();
        }

        /// <summary>
        /// Gets the manager for a connection string named in the configuration's
        /// connectionStrings section.
        /// </summary>
        /// <param name="database">Name of the connection string.</param>
        public static ConnectionManager<C> GetManager(string database)
        {
            return GetManager(database, true);
        }

        /// <summary>
        /// Gets the manager for a database.
        /// </summary>
        /// <param name="database">Name of a configured connection string, or the connection
        /// string itself.</param>
        /// <param name="isDatabaseName">True when <paramref name="database"/> is a name in
        /// the configuration.</param>
        public static ConnectionManager<C> GetManager(string database, bool isDatabaseName)
        {
            var connectionString = database;
            if (isDatabaseName)
            {
                var setting = ConfigurationManager.ConnectionStrings[database];
                if (setting == null)
                {
                    throw new ConfigurationErrorsException("Connection string '" + database + "' is not in the configuration file.");
                }

                connectionString = setting.ConnectionString;
            }

            var key = "__db:" + typeof(C).FullName + ":" + connectionString;
            lock (syncLock)
            {
                var context = ApplicationContext.LocalContext;
                var manager = context[key] as ConnectionManager<C>;
                if (manager == null)
                {
                    manager = new ConnectionManager<C>(connectionString, key);
                    context[key] = manager;
                }

                manager.refCount++;
                return manager;
            }
        }

        /// <summary>Gets the shared open connection.</summary>
        public C Connection
        {
            get { return connection; }
        }

        /// <summary>Gets how many holders the connection has.</summary>
        public int RefCount
        {
            get { return refCount; }
        }

        /// <summary>
        /// Releases this holder; the last one closes the connection.
        /// </summary>
        public void Dispose()
        {
            lock (syncLock)
            {
                refCount--;
                if (refCount == 0)
                {
                    connection.Close();
                    connection.Dispose();
                    ApplicationContext.LocalContext.Remove(contextKey);
                }
            }
        }
    }
}
