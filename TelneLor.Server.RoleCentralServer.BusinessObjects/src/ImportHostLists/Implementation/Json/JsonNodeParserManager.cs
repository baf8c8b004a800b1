/*
 * Parses a JSON array of flat string-to-string objects into a HostListDto tree through a fixed
 * four-stage pipeline. Setup pairs each stage with a guard. TryParse resets the shared _state,
 * then runs each guard and its stage in order, returning false at the first guard that fails. The
 * stages read the stream into dictionaries, turn them into nodes keyed by source id through the
 * injected strategy, link children to parents by parent id, and build the output from the root
 * nodes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TelneLor.Server.Common.HostListDto;
using Newtonsoft.Json;
using TelneLor.Server.RoleCentralServer.BusinessObjects.ImportHostLists.Interfaces.Json;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects.ImportHostLists.Implementation.Json
{
    internal class JsonNodeParserManager : INodeParserManager, IDisposable
    {
        /// <summary>
        /// Carries data between pipeline stages during a single TryParse call; each stage reads
        /// what the previous stage stored and sets its own property.
        /// </summary>
        private class JsonNodeParserManagerState
        {
            public IDictionary<int, HostListParsedNodeInformation> ParsedNodes { get; set; }

            public Stream InputStream { get; set; }
            public Encoding GuessedEncoding { get; set; }

            public IList<IDictionary<string, string>> DeserializedJson { get; set; }

            public HostListDto Output { get; set; }
        }
        private ISWLogger _logger;
        /// <summary>
        /// Replaced at the start of each TryParse and read by every stage, so one instance must not
        /// run two parses at once.
        /// </summary>
        private JsonNodeParserManagerState _state;
        private IHostListsJsonParsingStrategy _nodeParserStrategy;
        private IList<KeyValuePair<Func<bool>, Action>> _iterationActions;

        /// <summary>
        /// Order matters, because each guard tests what the preceding action produced. For example,
        /// a blank file leaves DeserializedJson null, the second guard fails, and TryParse returns
        /// false.
        /// </summary>
        private void Setup()
        {
            _iterationActions = new List<KeyValuePair<Func<bool>, Action>>();
            _iterationActions.Add(new KeyValuePair<Func<bool>, Action>(
                () =>
                {
                    return _state.GuessedEncoding != null
                           &&
                           _state.InputStream != null;
                }, ReadFileToMemory));
            _iterationActions.Add(new KeyValuePair<Func<bool>, Action>(()=>
            {
                return _state.DeserializedJson != null && _state.DeserializedJson.Count > 0;
            }, ParseNodes));

            _iterationActions.Add(new KeyValuePair<Func<bool>, Action>(() =>
            {
                return _state.ParsedNodes != null && _state.ParsedNodes.Count > 0;
            }, ConnectChildAndParentNodes));

            _iterationActions.Add(new KeyValuePair<Func<bool>, Action>(() =>
            {
                return _state.ParsedNodes != null && _state.ParsedNodes.Count > 0;
            }, PrepareOutput));
        }

        public JsonNodeParserManager(IHostListsJsonParsingStrategy nodeParserStrategy,
                                        ISWLogger logger)
        {
            _logger = logger;
            _nodeParserStrategy = nodeParserStrategy;
            Setup();
        }

        public bool TryParse(Stream stream, Encoding guesedEncoding, out HostListDto result)
        {
            result = null;

            _state = new JsonNodeParserManagerState();
            _state.InputStream = stream;
            _state.GuessedEncoding = guesedEncoding;

            foreach (var pair in _iterationActions)
            {
                // A failing guard stops the pipeline with result null; exceptions thrown by stages
                // are not caught here.
                if(!pair.Key.Invoke())
                {
                    return false;
                }

                pair.Value.Invoke();
            }

            result = _state.Output;
            return true;
        }

        private void ReadFileToMemory()
        {
            // Disposing the StreamReader also closes the caller's stream.
            using (StreamReader sr = new StreamReader(_state.InputStream, _state.GuessedEncoding))
            {
                var app = sr.ReadToEnd();
                if (!string.IsNullOrWhiteSpace(app))
                {
                    // Expects a top-level JSON array of objects; Json.NET throws for other shapes,
                    // such as a top-level object.
                    _state.DeserializedJson = JsonConvert.DeserializeObject<IList<IDictionary<string, string>>>(app);
                }
                else
                {
                    _logger.Error("Error deserializing JSON file for Host List Import.");
                }
            }
        }

        private void ParseNodes()
        {
            _state.ParsedNodes = new Dictionary<int, HostListParsedNodeInformation>();
            HostListParsedNodeInformation newNode;
            foreach (var item in _state.DeserializedJson)
            {
                if (_nodeParserStrategy.IsNodeValid(item))
                {
                    newNode = _nodeParserStrategy.Parse(item);
                    if (newNode != null)
                    {
                        // Nodes are keyed by SourceId, and a repeated id makes Dictionary.Add
                        // throw ArgumentException. Nodes that fail IsNodeValid, or for which Parse
                        // returns null, are dropped.
                        _state.ParsedNodes.Add(newNode.SourceId, newNode);
                    }
                }
            }
        }

        private void ConnectChildAndParentNodes()
        {
            HostListParsedNodeInformation parentNode;
            foreach (var item in _state.ParsedNodes.Values)
            {
                // Parent ids of zero or below, including the Int32.MinValue default, mean top
                // level. An id with no matching node also leaves Parent null, so that node becomes
                // a root.
                if (item.SourceParentId > 0)
                {
                    parentNode = null;
                    if (_state.ParsedNodes.TryGetValue(item.SourceParentId, out parentNode))
                    {
                        if (parentNode.ChildNodes == null)
                        {
                            parentNode.ChildNodes = new List<HostListParsedNodeInformation>();
                        }
                        item.Parent = parentNode;
                        parentNode.ChildNodes.Add(item);
                    }
                }
            }
        }

        private void PrepareOutput()
        {
            _state.Output = new HostListDto();
            _state.Output.Hosts = new List<HostDto>();
            _state.Output.Subfolders = new List<SubfolderDto>();

            // Declared as null first so the lambda can call itself recursively for folder
            // children.
            Action<HostListParsedNodeInformation, HostListDto> addItem = null;
            addItem = (node, parent) => 
            {
                switch (node.HostNodeType)
                {
                    case HostListNodeType.Folder:

                        SubfolderDto subFolder = new SubfolderDto();
                        subFolder.FolderName = node.HostName;
                        subFolder.HostList = new HostListDto()
                        {
                            Hosts = new List<HostDto>(),
                            Subfolders = new List<SubfolderDto>()
                        };

                        // Folders recurse into their children; the Host case does not, so a node
                        // whose parent is a host is never emitted.
                        if (node.ChildNodes != null)
                        {
                            foreach (var item in node.ChildNodes)
                            {
                                addItem(item, subFolder.HostList);
                            }
                        }

                        if(parent != null)
                        {
                            parent.Subfolders.Add(subFolder);
                        }

                    break;
                    case HostListNodeType.Host:
                        HostDto host = new HostDto();
                        host.DisplayName = node.DisplayName;
                        host.HostName = node.HostName;
                        host.IpAddress = node.Ip;

                        if (parent != null)
                        {
                            parent.Hosts.Add(host);
                        }
                    break;
                }
            };

            // Example: {nId 1, folder "A"} and {nId 2, host "h", parentId 1} give
            // Output.Subfolders = [A] with A.HostList.Hosts = [h]. Node 2 is skipped in this loop
            // because its Parent is set.
            foreach (var item in _state.ParsedNodes.Values)
            {
                if(item.Parent == null)
                {
                    addItem(item, _state.Output);
                }
            }
        }

        public void Dispose()
        {
            _state = null;
            _nodeParserStrategy = null;
            _iterationActions = null;
        }

    }
}
