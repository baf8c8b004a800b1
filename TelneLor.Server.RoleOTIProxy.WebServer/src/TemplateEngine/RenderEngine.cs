/*
 * Fills an HTML template in place by replacing HTML-comment placeholders with model property
 * values, then returns the text.
 */
using System.Linq;
using System.Reflection;
using System.Text;
using TelneLor.Server.RoleOTIProxy.WebServer.Server.TemplateEngine.Common;
using TelneLor.Server.RoleOTIProxy.WebServer.Server.TemplateEngine.Model;

namespace TelneLor.Server.RoleOTIProxy.WebServer.Server.TemplateEngine
{
    public class RenderEngine
    {
        /// <summary>
        /// Placeholder format: the name "session_Id" yields &lt;!--##session_Id##--&gt;.
        /// </summary>
        private string templatePattern = "<!--##{0}##-->";

        public string Render<T>(T pageModel, StringBuilder template) where T : class
        {
            // A null model or template returns an empty string and leaves everything untouched.
            if (pageModel == null || template == null)
                return string.Empty;

            ApplyModel(pageModel, template);

            return template.ToString();
        }

        private void ApplyModel<T>(T model, StringBuilder fileContents)
        {
            // Properties come from OBVITOEngineDownloadPageModel whatever T is, so the model must
            // be of that type or GetValue throws TargetException.
            var propertyList = typeof(OBVITOEngineDownloadPageModel).GetProperties();
            foreach (var property in propertyList)
            {
                var tempateString = GetTemplateString(property);
                if (tempateString == string.Empty)
                    continue;

                var propValue = property.GetValue(model, null);

                // Replaces every occurrence of the placeholder.
                if (propValue != null) fileContents.Replace(tempateString, propValue.ToString());
            }
        }

        private string GetTemplateString(PropertyInfo property)
        {
            var attributeList = property.GetCustomAttributes(typeof (TemplateStringAttribute), false);
            // A property without the attribute gets the empty string, which ApplyModel skips.
            if (!attributeList.Any()) return string.Empty;
            
            var attribute = attributeList[0] as TemplateStringAttribute;
            return string.Format(templatePattern, attribute.TemplateString);
        }
    }
}
