/*
 * Holds the values for the download page template. Each property's attribute names the placeholder
 * it fills, so TemplateString("protocol") replaces <!--##protocol##-->. RenderEngine reads the
 * properties of this type whatever model it is given, and a null property leaves its placeholder
 * in the output.
 */
using TelneLor.Server.RoleOTIProxy.WebServer.Server.TemplateEngine.Common;

namespace TelneLor.Server.RoleOTIProxy.WebServer.Server.TemplateEngine.Model
{
    public class OBVITOEngineDownloadPageModel
    {
        [TemplateString("pref_lang")]
        public string Language { get; set; }

        [TemplateString("session_Id")]
        public string SessionId { get; set; }

        [TemplateString("query_string")]
        public string QueryString { get; set; }

        [TemplateString("connect_url")]
        public string AgentConnectionURL { get; set; }

        [TemplateString("protocol")]
        public string Protocol { get; set; }

        [TemplateString("valtemex_id")]
        public string ValtemexId { get; set; }

        [TemplateString("marketing_start")]
        public string MarketingBacklinkStart { get; set; }

        [TemplateString("marketing_end")]
        public string MarketingBacklinkEnd { get; set; }
    }
}
