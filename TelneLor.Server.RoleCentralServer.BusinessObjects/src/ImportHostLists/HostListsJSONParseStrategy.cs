/*
 * Turns a JSON host-list file into the XML string of a HostListDto. Execute opens the file for
 * shared reading and hands it to the overridden ReadFromStream. That method lets the injected
 * INodeParserManager build the tree, rejects a result with no hosts and no subfolders, and
 * serializes the rest with XmlHelper. Failures are logged rather than thrown, so an empty string
 * is how callers learn that the import failed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Common;
using TelneLor.Server.RoleCentralServer.BusinessObjects.ImportHostLists.Interfaces.Json;
using TelneLor.Server.Common.HostListDto;
using TelneLor.Server.Strings;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects.ImportHostLists
{
    public class HostListsJSONParseStrategy : BaseHostListParseStrategy, IImportStrategy
    {
        private static readonly ISWLogger Logger = new TelneLor.Server.Common.SWLogger();

        private readonly INodeParserManager _parserManager;

        internal HostListsJSONParseStrategy(INodeParserManager manager)
        {
            _parserManager = manager;
        }

        public string Execute(string path)
        {
            Logger.Info("HostLists parsing from json file");

            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return ReadFromStream(stream, Encoding.UTF8);
            }
        }

        /// <summary>
        /// Returns string.Empty on every failure path: a false TryParse, a serialization error, or
        /// any exception. That includes the HandledException raised for an empty list, because the
        /// outer catch logs it instead of letting it escape.
        /// </summary>
        protected override string ReadFromStream(Stream stream, Encoding guesedEncoding)
        {
            var output = string.Empty;
            try
            {
                HostListDto output_temp = null; 
                // TryParse yields false when a pipeline stage finds nothing to work on, such as a
                // blank file or a file with no usable nodes.
                if(_parserManager.TryParse(stream, guesedEncoding, out output_temp))
                {
                    if (output_temp.Hosts.Count == 0 && output_temp.Subfolders.Count == 0)
                    {
                        throw new HandledException(Resources.DWLIBCODE_JK0_5);
                    }

                    try
                    {
                        output = XmlHelper<HostListDto>.Serialize(output_temp);
                    }
                    catch (Exception ex)
                    {
                        Logger.ErrorFormat("Error serializing JSON file for Host List Import: {0}", ex.ToString());
                    }
                }
                else
                {
                    Logger.Error("Error serializing JSON file for Host List Import.");
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorFormat("Error parsing JSON file for Host List Import: {0}", ex.ToString());
            }

            return output;
        }
    }
}
