/*
 * Checks that global hosts survive the clipboard. A folder and a host under one shared parent are
 * round-tripped through BinaryFormatter, and every field the paste needs is compared afterwards.
 * The same list is then put into a DataObject under GlobalHostListControl's format to show it
 * comes back under that format and not as text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using TelneLor.Server.AdminConsole.RoleCentralServer;
using Xunit;

namespace TelneLor.Server.AdminConsole.Tests
{
    /// <summary>
    /// Copied and cut global hosts travel as a list of HostEntity under the host list's own
    /// clipboard format; the clipboard serializes them between programs.
    /// </summary>
    public class HostClipboardTests
    {
        /// <summary>
        /// The shared parent of both entries lets the round trip check every ParentId against one
        /// known value.
        /// </summary>
        private static readonly Guid FolderId = Guid.NewGuid();

        private static List<HostEntity> Entries()
        {
            return new List<HostEntity>
            {
                HostEntity.Create(Guid.NewGuid(), FolderId, HostEntity.NodeType.Folder, "Branch", string.Empty),
                HostEntity.Create(Guid.NewGuid(), FolderId, HostEntity.NodeType.Host, "srv01", "10.1.2.3")
            };
        }

        [Fact]
        public void EntriesSurviveSerializationWithIdParentTypeAndNames()
        {
            var entries = Entries();
            var stream = new MemoryStream();
            // Serializing throws here if HostEntity, or any type its fields hold, is not
            // serializable.
            new BinaryFormatter().Serialize(stream, entries);
            // Rewinds the stream so the second formatter reads from the start of what was just
            // written.
            stream.Position = 0;
            var copy = (List<HostEntity>)new BinaryFormatter().Deserialize(stream);

            Assert.Equal(entries.Count, copy.Count);
            for (int i = 0; i < entries.Count; i++)
            {
                Assert.Equal(entries[i].Id, copy[i].Id);
                Assert.Equal(FolderId, copy[i].ParentId);
                Assert.Equal(entries[i].Type, copy[i].Type);
                Assert.Equal(entries[i].DisplayName, copy[i].DisplayName);
                Assert.Equal(entries[i].IpAddress, copy[i].IpAddress);
            }
        }

        [Fact]
        public void PasteFindsTheEntriesOnlyUnderTheHostListFormat()
        {
            var data = new DataObject(GlobalHostListControl.GlobalHostsListClipboardFormat, Entries());

            Assert.IsType<List<HostEntity>>(data.GetData(GlobalHostListControl.GlobalHostsListClipboardFormat));
            // The as-cast turns whatever comes back under the text format, null included, into
            // null, so only a list under that format would fail this.
            Assert.Null(data.GetData(DataFormats.Text) as List<HostEntity>);
        }
    }
}
