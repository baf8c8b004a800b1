using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Threading;
using TelneLor.Server.Common.RoleConfiguration;
using Xunit;

namespace TelneLor.Server.Common.Tests
{
    [Collection("Database")]
    public class DatabaseTests
    {
        private static IDbCommand Command(IDbConnection connection, string query, params IDbDataParameter[] parameters)
        {
            IDbCommand command = Database.CreateCommand(query, connection);
            foreach (IDbDataParameter parameter in parameters)
            {
                command.Parameters.Add(parameter);
            }
            return command;
        }

        private static void InsertProbe(IDbConnection connection, IDbTransaction transaction, int value)
        {
            using (IDbCommand command = Database.CreateCommand("INSERT INTO [Probe] ([Value]) VALUES (@Value)", connection, transaction))
            {
                command.Parameters.Add(Database.CreateParameterWithValue("Value", SqlDbType.Int, value));
                command.ExecuteNonQuery();
            }
        }

        [Fact]
        public void SharedConnection_NestedScopesShareOneConnectionThatClosesWithTheLastScope()
        {
            DatabaseFixture.Execute("DELETE FROM [Probe]");
            IDbConnection shared;
            using (Database.UseSharedDBConnection)
            {
                shared = Database.CreateConnection();
                Assert.Equal(ConnectionState.Open, shared.State);
                IDbTransaction transaction = shared.BeginTransaction();
                InsertProbe(shared, transaction, 1);
                using (Database.UseSharedDBConnection)
                {
                    IDbConnection inner = Database.CreateConnection();
                    Assert.Same(shared, inner);
                    // A DAL's own using block and Close must leave the shared connection open.
                    using (inner)
                    {
                        inner.Close();
                    }
                    InsertProbe(inner, transaction, 2);
                }
                // The scope belongs to its thread; another thread gets a connection of its own.
                IDbConnection other = null;
                var thread = new Thread(() => other = Database.CreateConnection());
                thread.Start();
                thread.Join();
                Assert.NotSame(shared, other);
                other.Dispose();
                InsertProbe(shared, transaction, 3);
                transaction.Commit();
                // Left uncommitted: ending the last scope must close the connection, which rolls it back.
                InsertProbe(shared, shared.BeginTransaction(), 4);
            }

            // A write lock still held by an unclosed connection would make this time out.
            using (IDbConnection connection = Database.CreateConnection(DatabaseFixture.ConnectionString + ";Default Lock Timeout=500"))
            {
                connection.Open();
                IDbTransaction transaction = connection.BeginTransaction();
                InsertProbe(connection, transaction, 5);
                transaction.Commit();
            }
            Assert.Equal(11L, Convert.ToInt64(DatabaseFixture.Scalar("SELECT SUM([Value]) FROM [Probe]")));

            IDbConnection first = Database.CreateConnection();
            IDbConnection second = Database.CreateConnection();
            Assert.NotSame(first, second);
            Assert.NotSame(shared, first);
            Assert.Equal(ConnectionState.Closed, first.State);
        }

        [Fact]
        public void TransactionManager_AfterCommitThatThrows_TheNextManagerStillCommits()
        {
            DatabaseFixture.Execute("DELETE FROM [Probe]");
            var failing = new CslaTransactionManager(() => { throw new InvalidOperationException("after commit"); });
            InsertProbe(failing.Connection, failing.Transaction, 1);
            failing.Commit();
            Assert.Throws<InvalidOperationException>(() => failing.Dispose());

            using (var manager = new CslaTransactionManager())
            {
                InsertProbe(manager.Connection, manager.Transaction, 2);
                manager.Commit();
            }
            Assert.Equal(3L, Convert.ToInt64(DatabaseFixture.Scalar("SELECT SUM([Value]) FROM [Probe]")));
        }

        [Fact]
        public void CreateParameter_RequiresName()
        {
            Assert.Throws<ArgumentException>(() => Database.CreateParameter("", SqlDbType.Int));
            Assert.Throws<ArgumentException>(() => Database.CreateParameter(null, SqlDbType.NVarChar, 10, "x"));
        }

        [Fact]
        public void FormatParameters_ListsEachNameAndValue()
        {
            using (IDbConnection connection = Database.CreateConnection(DatabaseFixture.ConnectionString))
            using (IDbCommand command = Command(connection, "SELECT 1",
                Database.CreateParameter("A", SqlDbType.BigInt, 5L),
                Database.CreateParameter<string>("B", SqlDbType.NVarChar, 10, null),
                Database.CreateParameterWithValue<string>("C", SqlDbType.NVarChar, null)))
            {
                // CreateParameter turns null into DBNull (printed empty); CreateParameterWithValue keeps null.
                Assert.Equal("A: 5, B: , C: NULL", Database.FormatParameters(command.Parameters));
                command.Parameters.Clear();
                Assert.Equal("No parameters", Database.FormatParameters(command.Parameters));
            }
        }

        [Fact]
        public void TransformException_TurnsDatabaseErrorsIntoPlainExceptions()
        {
            Exception databaseError = Assert.ThrowsAny<Exception>(() => DatabaseFixture.Execute("SELECT * FROM [NoSuchTable]"));
            Exception transformed = Database.TransformException(databaseError);
            Assert.Equal(typeof(Exception), transformed.GetType());
            Assert.Equal(databaseError.Message, transformed.Message);

            var other = new InvalidOperationException("x");
            Assert.Same(other, Database.TransformException(other));
        }

        /// <summary>
        /// Statements as 011's HostListsDAL and LicensedUserDAL and 019's OtiSessionDAL send them.
        /// </summary>
        [Fact]
        public void DalStatements_RunThroughTheDatabaseHelpers()
        {
            Guid owner = Guid.NewGuid(), root = Guid.NewGuid(), child = Guid.NewGuid(), source = Guid.NewGuid();
            using (IDbConnection connection = Database.CreateConnection())
            {
                connection.Open();

                const string insertList = "INSERT INTO [CentralServer_HostLists]([ID], [Name], [ParentId], [ListType], [Owner]) \r\n                                 VALUES(@Id, @Name, @ParentId, @ListType, @Owner)";
                foreach (var list in new[] { new { Id = root, Parent = (Guid?)null, Name = "Root" }, new { Id = child, Parent = (Guid?)root, Name = "Child" } })
                {
                    using (IDbCommand command = Command(connection, insertList,
                        Database.CreateParameter("Id", SqlDbType.UniqueIdentifier, list.Id),
                        Database.CreateParameter("Name", SqlDbType.NVarChar, list.Name),
                        Database.CreateParameter("ParentId", SqlDbType.UniqueIdentifier, list.Parent),
                        // HostListsDAL passes an int here, which binds to the size overload and leaves
                        // the value unset (see the report); the sized overload below sets it.
                        Database.CreateParameter("ListType", SqlDbType.Int, 4, 1),
                        Database.CreateParameter("Owner", SqlDbType.UniqueIdentifier, owner)))
                    {
                        Assert.Equal(1, command.ExecuteNonQuery());
                    }
                }
                using (IDbCommand command = Command(connection, "SELECT COUNT(*) FROM [CentralServer_HostLists] WHERE [ListType] = @ListType AND [Owner] = @Owner AND [ParentId] IS NULL",
                    Database.CreateParameter("ListType", SqlDbType.Int, 4, 1),
                    Database.CreateParameter("Owner", SqlDbType.UniqueIdentifier, owner)))
                {
                    Assert.Equal(1, Convert.ToInt32(command.ExecuteScalar()));
                }

                DatabaseFixture.Execute(
                    "INSERT INTO [CentralServer_LicensedUsers] ([ID], [LoginName], [SyncSource_ID]) VALUES ('" + Guid.NewGuid() + "', N'in', N'A;" + source + ";')",
                    "INSERT INTO [CentralServer_LicensedUsers] ([ID], [LoginName], [SyncSource_ID], [MarkedAsDeleted]) VALUES ('" + Guid.NewGuid() + "', N'deleted', N'" + source + ";', 1)",
                    "INSERT INTO [CentralServer_LicensedUsers] ([ID], [LoginName], [SyncSource_ID]) VALUES ('" + Guid.NewGuid() + "', N'other', N'B;')");
                var logins = new List<string>();
                using (IDbCommand command = Command(connection, "SELECT * FROM CentralServer_LicensedUsers WHERE ((MarkedAsDeleted = 0) OR (MarkedAsDeleted IS NULL)) AND (SyncSource_ID LIKE '%' + @SyncSource_ID + ';%')",
                    Database.CreateParameter("SyncSource_ID", SqlDbType.NVarChar, source.ToString())))
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        logins.Add(reader.GetString(reader.GetOrdinal("LoginName")));
                    }
                }
                Assert.Equal(new[] { "in" }, logins);

                DateTime created = new DateTime(2020, 5, 6, 7, 8, 9, DateTimeKind.Utc);
                using (IDbCommand command = Command(connection, "INSERT INTO OTIProxy_Session (SessionId, CreationDate, LastModified, IpAddress, SessionState, Traffic, UserId) VALUES (@SessionId, @CreationDate, @LastModified, @IpAddress, @SessionState, @Traffic, @UserId)",
                    Database.CreateParameter("SessionId", SqlDbType.NVarChar, "s1"),
                    Database.CreateParameter("CreationDate", SqlDbType.DateTime, created),
                    Database.CreateParameter("LastModified", SqlDbType.DateTime, created),
                    Database.CreateParameter("IpAddress", SqlDbType.NVarChar, "::1"),
                    Database.CreateParameterWithValue("SessionState", SqlDbType.Int, 2),
                    Database.CreateParameterWithValue("Traffic", SqlDbType.BigInt, 0L),
                    Database.CreateParameter("UserId", SqlDbType.UniqueIdentifier, owner)))
                {
                    Assert.Equal(1, command.ExecuteNonQuery());
                }
                foreach (var update in new[] { new { Id = "s1", Rows = 1 }, new { Id = "unknown", Rows = 0 } })
                {
                    using (IDbCommand command = Command(connection, "UPDATE OTIProxy_Session SET LastModified=@LastModified, Traffic=@Traffic WHERE SessionId = @SessionId",
                        Database.CreateParameter("LastModified", SqlDbType.DateTime, created.AddHours(1)),
                        Database.CreateParameterWithValue("Traffic", SqlDbType.BigInt, 1234L),
                        Database.CreateParameter("SessionId", SqlDbType.NVarChar, update.Id)))
                    {
                        Assert.Equal(update.Rows, command.ExecuteNonQuery());
                    }
                }
                using (IDbCommand command = Command(connection, "SELECT Traffic, SessionState, LastModified, UserId FROM OTIProxy_Session WHERE SessionId = @SessionId",
                    Database.CreateParameter("SessionId", SqlDbType.NVarChar, "s1")))
                using (IDataReader reader = command.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.Equal(1234L, reader.GetInt64(0));
                    Assert.Equal(2, reader.GetInt32(1));
                    Assert.Equal(created.AddHours(1), reader.GetDateTime(2));
                    Assert.Equal(owner, reader.GetGuid(3));
                }

                // TryDeleteSessionsBulked: a transaction begun on the connection, commands not given it.
                var transaction = (SqlCeTransaction)connection.BeginTransaction(IsolationLevel.ReadCommitted);
                using (IDbCommand command = Command(connection, "DELETE FROM OTIProxy_Session WHERE SessionId = @SessionId",
                    Database.CreateParameter("SessionId", SqlDbType.NVarChar, "s1")))
                {
                    Assert.Equal(1, command.ExecuteNonQuery());
                }
                transaction.Commit();
            }
            Assert.Equal(0, Convert.ToInt32(DatabaseFixture.Scalar("SELECT COUNT(*) FROM OTIProxy_Session")));
        }
    }

    [Collection("Database")]
    public class RoleConfigurationReaderTests
    {
        private readonly DatabaseFixture database;

        public RoleConfigurationReaderTests(DatabaseFixture database)
        {
            this.database = database;
            DatabaseFixture.Execute(
                "DELETE FROM [RoleConfiguration]",
                "INSERT INTO [RoleConfiguration] ([Role], [Status], [IsInitialized]) VALUES (N'" + CommonConstants.CentralServerTypeName + "', 1, 0)",
                "INSERT INTO [RoleConfiguration] ([Role], [Status], [IsInitialized]) VALUES (N'" + CommonConstants.OtiProxyTypeName + "', NULL, 1)",
                "INSERT INTO [RoleConfiguration] ([Role], [Status], [IsInitialized]) VALUES (N'Some.Other.Role', 1, 1)");
        }

        [Fact]
        public void GetComponentConfigurationData_FillsEachKnownRoleAndReadsNullAsFalse()
        {
            RoleConfigurationData data;
            using (IDbConnection connection = Database.CreateConnection())
            {
                data = RoleConfigurationReader.GetComponentConfigurationData(connection);
            }
            Assert.True(data.CentralServerData.IsEnabled);
            Assert.False(data.CentralServerData.IsInitialized);
            Assert.Equal(CommonConstants.CentralServerTypeName, data.CentralServerData.TypeName);
            Assert.False(data.OtiProxyData.IsEnabled);
            Assert.True(data.OtiProxyData.IsInitialized);
            Assert.Null(data.MobileGatewayData);
        }

        [Theory]
        [InlineData(CommonConstants.CentralServerTypeName, true)]
        [InlineData(CommonConstants.OtiProxyTypeName, false)]
        [InlineData(CommonConstants.MobileGateWayTypeName, false)]
        public void GetRoleState_ReadsTheRoleStatus(string typeName, bool expected)
        {
            using (IDbConnection connection = Database.CreateConnection())
            {
                Assert.Equal(expected, RoleConfigurationReader.GetRoleState(typeName, connection));
            }
        }

        [Fact]
        public void RoleReading_WithoutTheTable_GivesFalseAndEmptyData()
        {
            string connectionString = "Data Source=" + Path.Combine(database.Folder, "empty.sdf");
            using (var engine = new SqlCeEngine(connectionString))
            {
                engine.CreateDatabase();
            }
            using (IDbConnection connection = Database.CreateConnection(connectionString))
            {
                Assert.False(RoleConfigurationReader.GetRoleState(CommonConstants.CentralServerTypeName, connection));
                RoleConfigurationData data = RoleConfigurationReader.GetComponentConfigurationData(connection);
                Assert.Null(data.CentralServerData);
                Assert.Null(data.OtiProxyData);
            }
        }
    }
}
