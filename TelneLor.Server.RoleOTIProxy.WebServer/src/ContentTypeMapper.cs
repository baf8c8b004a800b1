using System;
using System.Collections.Generic;

namespace TelneLor.Server.RoleOTIProxy.WebServer.Server
{
    /// <summary>
    /// We use method GetContentType() to get valid MIME contet type for http response.
    /// Based on wide usage.
    /// </summary>
    internal class ContentTypeMapper
    {
        // ReSharper disable InconsistentNaming
        /// <summary>
        /// Lowercase of extension is used to properly work with IIS server, too.
        /// </summary>
        internal enum WebServerFileExtension
        {
            //jpg and jpeg extension are the same, so we use only jpg.
            notFound = 0,
            /// <summary>
            /// Member names are the extension text matched by Enum.TryParse, which is
            /// case-sensitive here. ".HTML" and ".jpeg" therefore fall back to
            /// application/octet-stream.
            /// </summary>
            html = 1,
            css = 2,
            jpg = 3,
            png = 4,
            js = 5
        }

        //generic dictionary
        private static readonly IDictionary<WebServerFileExtension, string> ContentTypeMap
            = new Dictionary<WebServerFileExtension, string>
                  {
                      { WebServerFileExtension.html, "text/html" },
                      { WebServerFileExtension.css, "text/css" },
                      // jpg and jpeg extension are the same, so we use only jpg
                      { WebServerFileExtension.jpg, "image/jpeg" },
                      { WebServerFileExtension.png, "image/png" },
                      { WebServerFileExtension.js, "text/javascript" },
                      { WebServerFileExtension.notFound, "application/octet-stream" } //Binary data and unknown file type http://www.w3.org/Protocols/rfc1341/4_Content-Type.html                      
                  };

        /// <summary>
        /// It returns relevant content type for requested extension.
        /// </summary>
        /// <param name="extension"></param>
        /// <returns></returns>
        public string GetContentType(string extension)
        {
            // Used as-is for a missing or empty extension.
            string responseContentType = ContentTypeMap[WebServerFileExtension.notFound];
            if (string.IsNullOrEmpty(extension) == false)
            {
                WebServerFileExtension ext;
                // A failed parse leaves ext at 0, notFound. Every member needs a map entry,
                // because TryGetValue sets null when the key is missing.
                Enum.TryParse(extension.Substring(1), out ext);
                ContentTypeMap.TryGetValue(ext, out responseContentType);
            }
            return responseContentType;
        }
        // ReSharper restore InconsistentNaming
    }
}
