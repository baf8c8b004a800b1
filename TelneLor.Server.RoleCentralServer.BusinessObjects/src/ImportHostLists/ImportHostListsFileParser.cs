/*
 * Picks an import strategy by file format and returns its XML output. Parse with a path derives
 * the format from the file extension through ValidateFileFormat, while the byte-array overload
 * takes the format directly. An unmapped format yields an empty string, and exceptions from a
 * strategy propagate to the caller.
 */
using System.Collections.Generic;
using System.IO;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using System;
using TelneLor.Server.RoleCentralServer.BusinessObjects.ImportHostLists.Implementation.Json;
using TelneLor.Server.Common.HostListDto;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects.ImportHostLists
{
    public class ImportHostListsFileParser
    {
        private static readonly ISWLogger logger = new TelneLor.Server.Common.SWLogger();

        /// <summary>
        /// Built once per parser instance, so the JSON strategy and its parser manager, which keeps
        /// per-call state, are shared by every Parse call on that instance.
        /// </summary>
        private Dictionary<FileFormatEnum, IImportStrategy> strategyMap = new Dictionary<FileFormatEnum, IImportStrategy>()
                {
                    {FileFormatEnum.xml, new HostListsXMLParseStrategy()},
                    {FileFormatEnum.csv, new HostListsCSVParseStrategy()},
                    {FileFormatEnum.dwhl, new HostListsJSONParseStrategy(
                                                new JsonNodeParserManager(
                                                                            new HostListsJsonNodeParsingStrategy(logger)
                                                                            , logger
                                                                         )
                     )}
                };

        public string Parse(string filePath)
        {
            FileFormatEnum format = ValidateFileFormat(filePath);

            IImportStrategy strategy;
            this.strategyMap.TryGetValue(format, out strategy);

            string xml = string.Empty;
            if (strategy != null)
            {
                xml = strategy.Execute(filePath);
            }
            return xml;
        }

        public string Parse(byte[] streamBytes, TelneLor.Server.Common.FileFormatEnum fileFormat)
        {
            IImportStrategy strategy;
            this.strategyMap.TryGetValue(fileFormat, out strategy);

            string xml = string.Empty;
            if (strategy != null)
            {
                xml = strategy.Execute(streamBytes);
            }
            return xml;
        }

        public static FileFormatEnum ValidateFileFormat(string filePath)
        {
            string ext = Path.GetExtension(filePath);
            // Drops the leading dot. For example, "hosts.XML" gives "XML", which the
            // case-insensitive TryParse maps to FileFormatEnum.xml.
            ext = string.IsNullOrEmpty(ext) ? string.Empty : ext.Substring(1);

            FileFormatEnum format;
            // On failure, for example with an empty extension, TryParse sets format to the enum's
            // default value.
            Enum.TryParse<FileFormatEnum>(ext, true, out format);

            if (format == FileFormatEnum.notSupported)
            {
                logger.WarnFormat("[{0}] file format is not supported by HostList import functionality", ext);
            }
            return format;
        }
    }
}
