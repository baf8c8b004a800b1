using System;

namespace TelneLor.Server.AdminConsole
{
    /// <summary>
    /// A host or folder of the global host list as the tree and the list view hold it in their
    /// tags. Copied and cut entries travel through the clipboard as a list of these, so the class
    /// is serializable.
    /// </summary>
    [Serializable]
    public class HostEntity
    {
        /// <summary>
        /// Whether the entry is a folder or a host.
        /// </summary>
        public enum NodeType
        {
            Folder,
            Host
        }

        /// <summary>
        /// The host id or the folder (host list) id.
        /// </summary>
        public Guid Id { get; private set; }

        /// <summary>
        /// The folder the entry was listed in.
        /// </summary>
        public Guid ParentId { get; private set; }

        public NodeType Type { get; private set; }

        public string DisplayName { get; private set; }

        public string IpAddress { get; private set; }

        public static HostEntity Create(Guid id, Guid parentId, NodeType type, string displayName, string ipAddress)
        {
            return new HostEntity
            {
                Id = id,
                ParentId = parentId,
                Type = type,
                DisplayName = displayName,
                IpAddress = ipAddress
            };
        }
    }
}
