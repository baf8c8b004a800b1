/*
 * Loads an XML host-list file, checks and tidies every host, and returns the list re-serialized as
 * XML. Execute opens the file and calls ReadFromStream. That method parses the file into an
 * XmlDocument, deserializes its outer XML into a HostListDto, and runs ValidateHosts over the list
 * and recursively over each subfolder's list. Errors here are not caught, so they reach the caller
 * as exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Common;
using System.IO;
using System.Xml;
using TelneLor.Server.Common.HostListDto;
using TelneLor.Server.Strings;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects.ImportHostLists
{
    public class HostListsXMLParseStrategy : BaseHostListParseStrategy, IImportStrategy
    {
        private static readonly ISWLogger logger = new TelneLor.Server.Common.SWLogger();

        public string Execute(string path)
        {
            logger.Info("HostLists parsing from xml file");

            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                return ReadFromStream(stream, Encoding.UTF8);
            }
        }

        protected override string ReadFromStream(Stream stream, Encoding guesedEncoding)
        {
            XmlDocument doc = new XmlDocument();
            // Setting XmlResolver to null stops the document from resolving external entities or
            // DTDs while loading.
            doc.XmlResolver = null;
            using (StreamReader sr = new StreamReader(stream, guesedEncoding))
            {
                doc.Load(sr);
            }
            HostListDto hosts = XmlHelper<HostListDto>.Deserialize(doc.OuterXml);

            ValidateHosts(hosts);
            // Checked after ValidateHosts, so a file whose top-level hosts were all dropped as
            // invalid, and that has no subfolders, also throws.
            if (hosts.Hosts.Count == 0 && hosts.Subfolders.Count == 0)
            {
                throw new HandledException(Resources.DWLIBCODE_JK0_6);
            }

            return XmlHelper<HostListDto>.Serialize(hosts);
        }

        private void ValidateHosts(HostListDto list)
        {
            if (list.Hosts != null)
            {
                List<string> reason = new List<string>();
                for (int i = 0; i < list.Hosts.Count; ++i)
                {
                    HostDto host = list.Hosts[i];
                    if (!HostEntry.IsValidForHostNameField(host.HostName, reason))
                    {
                        // The post-decrement keeps the loop on the same index, because RemoveAt
                        // shifts the next host into slot i.
                        list.Hosts.RemoveAt(i--);
                        var formattedReason = (reason.Count > 0 ? string.Join("; ", reason) : string.Empty);
                        logger.ErrorFormat("XML Import - skipping host {0} due to invalid host name. {1}",
                                           host.HostName, formattedReason);
                    }
                    else if (host.DisplayName.Length > HostEntry.MaxDisplayNameLength)
                    {
                        // Overlong display names are shortened to MaxDisplayNameLength - 1
                        // characters, the same truncation the JSON node parser applies.
                        host.DisplayName = host.DisplayName.Substring(0, HostEntry.MaxDisplayNameLength - 1);
                    }
                }
            }

            if (list.Subfolders == null)
            {
                return;
            }
            foreach (SubfolderDto subFolder in list.Subfolders)
            {
                if (subFolder.HostList != null)
                {
                    ValidateHosts(subFolder.HostList);
                }
            }
        }
    }
}
