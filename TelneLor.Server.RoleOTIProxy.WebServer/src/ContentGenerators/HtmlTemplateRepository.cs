/*
 * Loads a template as text in the system default encoding, and returns an empty builder instead of
 * throwing when the file does not exist.
 */
using System.IO;
using System.Text;
namespace TelneLor.Server.RoleOTIProxy.WebServer.Server.ContentGenerators
{
    public class HtmlTemplateRepository : IHtmlTemplateRepository
    {
        public StringBuilder GetFullContent(string path)
        {
            if(File.Exists(path))
            {
                return new StringBuilder(File.ReadAllText(path, Encoding.Default));
            }
            return new StringBuilder(string.Empty);
        }
    }
}
