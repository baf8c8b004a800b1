/*
 * Lists the page templates; each Description holds the template's file name.
 */
using System.ComponentModel;

namespace TelneLor.Server.RoleOTIProxy.WebServer.Server.TemplateEngine
{
    public enum Templates
    {
        [Description("OBVITOEngineDownloadPage.html")]
        OBVITOEngineDownloadPage,
    }
}
