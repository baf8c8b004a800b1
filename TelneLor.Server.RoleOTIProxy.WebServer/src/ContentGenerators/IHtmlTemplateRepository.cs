/*
 * Supplies template text as a mutable builder that rendering fills in place.
 */
using System.Text;

namespace TelneLor.Server.RoleOTIProxy.WebServer.Server.ContentGenerators
{
    public interface IHtmlTemplateRepository 
    {
        StringBuilder GetFullContent(string path);
    }
}
