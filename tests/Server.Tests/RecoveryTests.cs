/*
 * Exercises Recovery.BackupPrepare and RestorePrepare against the fixture's database. Setting rows
 * are read and written directly through ServerFixture to see what a restore changes and what it
 * keeps. Both tests share one database, so each test sets the values it checks before it acts.
 */
using System.IO;

using Xunit;

namespace TelneLor.Server.Executive.Tests
{
    /// <summary>
    /// The -backup and -restore start arguments: DWService.Backup and Restore hand the password
    /// and archive path to Recovery.BackupPrepare and RestorePrepare.
    /// </summary>
    [Collection("Server")]
    public class RecoveryTests
    {
        /// <summary>
        /// An ordinary setting, which a restore should roll back.
        /// </summary>
        private const string Data = "MobileGateway_MaxThreadPoolSize";
        /// <summary>
        /// A setting for this machine's host, which a restore should leave alone.
        /// </summary>
        private const string MachineSetting = "CentralServer_TcpServerIpAddress";
        private readonly ServerFixture fixture;

        public RecoveryTests(ServerFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void RestoreBringsBackTheBackedUpDatabase()
        {
            string archive = Path.Combine(fixture.TempFolder, "backups", "server.zip");
            ServerFixture.SetSetting(Data, "150");
            Recovery.BackupPrepare("backup password", archive);
            Assert.True(Recovery.BackupActive);
            Assert.True(File.Exists(archive));

            ServerFixture.SetSetting(Data, "200");
            ServerFixture.SetSetting(MachineSetting, "host-after-backup");

            // A wrong password leaves the database as it is.
            Recovery.RestorePrepare("wrong password", archive);
            // A refused restore clears RestoreActive and keeps "200", the value written after the
            // backup.
            Assert.False(Recovery.RestoreActive);
            Assert.Equal("200", ServerFixture.GetSetting(Data));

            Recovery.RestorePrepare("backup password", archive);
            Assert.True(Recovery.RestoreActive);
            // "150" is the value the setting held when the backup was taken.
            Assert.Equal("150", ServerFixture.GetSetting(Data));
            // This machine's own host settings outlive the restore.
            Assert.Equal("host-after-backup", ServerFixture.GetSetting(MachineSetting));
        }

        [Fact]
        public void RestoreFromAnArchiveWithoutTheDatabaseKeepsTheDatabase()
        {
            string archive = Path.Combine(fixture.TempFolder, "other.zip");
            // The archive holds only readme.txt and no database entry.
            using (var zip = new Chilkat.Zip())
            {
                zip.NewZip(archive);
                zip.AppendData("readme.txt", new byte[] { 1 });
                Assert.True(zip.WriteZipAndClose());
            }
            ServerFixture.SetSetting(Data, "300");

            Recovery.RestorePrepare("backup password", archive);

            // The database file still exists and still holds "300", so the restore neither removed
            // nor replaced it.
            Assert.True(File.Exists(ServerFixture.DatabaseFile));
            Assert.Equal("300", ServerFixture.GetSetting(Data));
        }
    }
}
