/*
 * Parses a CSV host list into XML for a HostListDto. Each data row after the header gives a host
 * name, then an optional IP address and display name. Rows with an invalid host name or that fail
 * to parse are logged and skipped, and an empty result throws HandledException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TelneLor.Server.Common;
using TelneLor.Server.Common.HostListDto;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Strings;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects.ImportHostLists
{
    public class HostListsCSVParseStrategy : BaseHostListParseStrategy, IImportStrategy
    {
        static readonly ISWLogger logger = new SWLogger();

        public string Execute(string path)
        {
            logger.Info("HostLists parsing from csv file");
            // File reads use UTF-8 unless a byte order mark says otherwise, as Execute(byte[])
            // does.
            using (var fr = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                return ReadFromStream(fr, Encoding.UTF8);
            }
        }

        protected override string ReadFromStream(Stream stream, Encoding guesedEncoding)
        {
            string returnString = string.Empty;
            HostListDto _hostList = new HostListDto();
            _hostList.Hosts = new List<HostDto>();
            var errors = new List<string>();
            using (var stReader = new StreamReader(stream, guesedEncoding))
            {
                if (!stReader.EndOfStream)
                {//skip header
                    stReader.ReadLine();
                }
                // i is the file row number used in error messages. The header is row 1, so the
                // first data row is 2.
                int i = 1;
                while (!stReader.EndOfStream)
                {
                    i++;
                    try
                    {
                        var line = stReader.ReadLine();
                        var columns = line.Replace("\"", string.Empty).Split(',');
                        var fields = columns.SelectMany(x => x.Split('/')).ToList();

                        var hostName = fields[0];
                        var ipAddress = fields.Count > 1 ? fields[1] : string.Empty;
                        var displayName = fields.Count > 2 ? fields[2] : string.Empty;
                        if (displayName.Length > HostEntry.MaxDisplayNameLength)
                        {
                            // An over-long display name is cut to one character less than
                            // MaxDisplayNameLength.
                            displayName = displayName.Substring(0, HostEntry.MaxDisplayNameLength - 1);
                        }

                        // Cleared for each row so that the logged messages belong only to the
                        // current host name.
                        errors.Clear();
                        //allow : in hostname
                        if (HostEntry.IsValidForHostNameField(hostName, errors))
                        {
                            var newHost = new TelneLor.Server.Common.HostListDto.HostDto() { HostName = hostName, IpAddress = ipAddress, DisplayName = displayName };
                            _hostList.Hosts.Add(newHost);
                        }
                        else
                        {
                            var errorsString = errors.Count > 0 ? String.Join("; ", errors) : string.Empty;
                            logger.ErrorFormat("CSV Import - skipping host {0} due to invalid host name. {1}", hostName, errorsString);
                        }
                    }
                    catch (Exception)
                    {
                        logger.ErrorFormat("CSV Import - Unable to import HostList information with row line: {0}.", i);
                    }
                }
            }

            // Reached for a file with only a header, with no lines, or where every row was
            // skipped.
            if (_hostList.Hosts.Count == 0 && _hostList.Subfolders.Count == 0)
                throw new HandledException(Resources.DWLIBCODE_JK0_4);

           // The collected hosts are returned as XML text rather than as objects.
           returnString = XmlHelper<HostListDto>.Serialize(_hostList);
            return returnString;
        }
    }
}
