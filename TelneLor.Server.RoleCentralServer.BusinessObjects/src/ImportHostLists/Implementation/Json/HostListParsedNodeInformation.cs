/*
 * Holds one node read from the JSON import: its host name, address, display name, its own and its
 * parent's source ids, and its node type, all fixed at construction. Parent and ChildNodes are the
 * only mutable members. JsonNodeParserManager fills them when it links nodes by id, and they stay
 * null for a node with no parent or no children.
 */
using System.Collections.Generic;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects.ImportHostLists.Implementation.Json
{
    internal class HostListParsedNodeInformation
    {
        private readonly string _hostName;
        private readonly string _ip;
        private readonly string _displayName;
        private readonly int _sourceId;
        /// <summary>
        /// Holds Int32.MinValue when the JSON gave no parentId; only values above zero are looked
        /// up as parents.
        /// </summary>
        private readonly int _sourceParentId;
        private readonly HostListNodeType _hostNodeType;

        public HostListParsedNodeInformation(string hostName,
                                                string ip,
                                                string displayName,
                                                int sourceId,
                                                int sourceParentId,
                                                HostListNodeType hostNodeType)
        {
            _hostName = hostName;
            _ip = ip;
            _displayName = displayName;
            _sourceId = sourceId;
            _sourceParentId = sourceParentId;
            _hostNodeType = hostNodeType;
        }

        public string HostName
        {
            get { return _hostName; }
        }

        public string Ip
        {
            get { return _ip; }
        }
        public string DisplayName
        {
            get { return _displayName; }
        }

        public int SourceId
        {
            get { return _sourceId; }
        }

        public int SourceParentId
        {
            get { return _sourceParentId; }
        }

        public HostListNodeType HostNodeType
        {
            get { return _hostNodeType; }
        }

        public HostListParsedNodeInformation Parent { get; set; }
        public IList<HostListParsedNodeInformation> ChildNodes { get; set; }
    }
}
