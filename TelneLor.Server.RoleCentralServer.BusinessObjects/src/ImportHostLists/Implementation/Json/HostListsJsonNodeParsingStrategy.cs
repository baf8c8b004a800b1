/*
 * Validates one deserialized JSON object, a map of string keys to string values, and converts it
 * into a HostListParsedNodeInformation. IsNodeValid only checks that the node type and host name
 * keys exist. Parse then reads the optional fields, converts the ids and node type from text, and
 * checks the host name with HostEntry. Parse returns null for a rejected host name so the caller
 * can skip that node, but it throws on unparsable numbers or an unknown node type.
 */
using System;
using System.Collections.Generic;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleCentralServer.BusinessObjects.ImportHostLists.Interfaces.Json;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects.ImportHostLists.Implementation.Json
{
    internal class HostListsJsonNodeParsingStrategy : IHostListsJsonParsingStrategy
    {
        private static readonly string JsonKeyHostName = "remoteHost";
        private static readonly string JsonKeyDisplayName = "alias";
        private static readonly string JsonKeyIpAddress = "ipAddress";
        private static readonly string JsonKeyNodeType = "nodeType";
        private static readonly string JsonKeyNodeId = "nId";
        private static readonly string JsonKeyNodeParentId = "parentId";

        private readonly ISWLogger _logger;

        public HostListsJsonNodeParsingStrategy(ISWLogger logger)
        {
            _logger = logger;
        }

        public bool IsNodeValid(IDictionary<string, string> nodeInformation)
        {
            return nodeInformation != null
                    && nodeInformation.ContainsKey(JsonKeyNodeType)
                    && nodeInformation.ContainsKey(JsonKeyHostName)
                ;
        }

        public HostListParsedNodeInformation Parse(IDictionary<string, string> nodeInformation)
        {
            //mandatory fields
            string hostname = nodeInformation[JsonKeyHostName];

            string ip = string.Empty;
            string displayName = string.Empty;
            // Int32.MinValue marks an absent id. Two nodes without nId both get it as their key,
            // so the manager's Dictionary.Add throws for the second one.
            int parentId = Int32.MinValue;
            int nodeId = Int32.MinValue;

            // When the key is missing, TryGetValue sets ip to null rather than keeping the empty
            // string assigned above; the same holds for displayName.
            nodeInformation.TryGetValue(JsonKeyIpAddress, out ip);
            
            if (nodeInformation.TryGetValue(JsonKeyDisplayName, out displayName)
                && !string.IsNullOrWhiteSpace(displayName)
                && displayName.Length > HostEntry.MaxDisplayNameLength)
            {
                displayName = displayName.Substring(0, HostEntry.MaxDisplayNameLength - 1);
            }

            string temp = "";
            if (nodeInformation.TryGetValue(JsonKeyNodeParentId, out temp))
            {
                // Int32.Parse throws FormatException for a non-numeric id, which ends the whole
                // import rather than skipping just this node.
                parentId = Int32.Parse(temp);    
            }
            if (nodeInformation.TryGetValue(JsonKeyNodeId, out temp))
            {
                nodeId = Int32.Parse(temp);    
            }



            var type = Int32.Parse(nodeInformation[JsonKeyNodeType]);
            HostListNodeType typeEnumberated = HostListNodeType.Undefined;
            if (!Enum.IsDefined(typeof (HostListNodeType), type))
            {
                throw new ArgumentException("Host list node type is invalid.");
            }
            // Enum.IsDefined on the integer guards this parse; for example "7" is rejected unless
            // 7 is a defined HostListNodeType value.
            typeEnumberated = (HostListNodeType) Enum.Parse(typeof (HostListNodeType), type.ToString());

            List<string> validationInvalidReasons = new List<string>();
            validationInvalidReasons.Clear();
            //additional validation - mainly for hostnames
            if (!HostEntry.IsValidForHostNameField(hostname, validationInvalidReasons))
            {
                var formattedReason = (validationInvalidReasons.Count > 0
                    ? string.Join("; ", validationInvalidReasons)
                    : string.Empty);
                _logger.ErrorFormat("JSON Import - skipping host {0} due to invalid host name. {1}",hostname,formattedReason);
                return null;
            }
            
            return new HostListParsedNodeInformation(hostname, ip,displayName, nodeId, parentId, typeEnumberated);
        }
    }
}
