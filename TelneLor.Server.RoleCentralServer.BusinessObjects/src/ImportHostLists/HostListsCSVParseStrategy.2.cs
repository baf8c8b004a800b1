/*
 * Reads a host list from a file path: opens the file read-only and passes the stream with UTF-8
 * encoding to the base class's ReadFromStream, returning the string it produces.
 */
using System.Linq;
using System.Text;
using TelneLor.Server.Interfaces;
using System.IO;
using TelneLor.Server.Common.HostListDto;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects.ImportHostLists
{
    public class HostListsCSVParseStrategy : BaseHostListParseStrategy, IImportStrategy
    {
        public string Execute(string path)
        {
            logger.Info("HostLists parsing from csv file");

            using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                return base.ReadFromStream(stream, Encoding.UTF8);                
            }
        }
    }
}
