using System.IO;

namespace TelneLor.Server.RoleOTIProxy.WebServer.Server.ContentGenerators
{
    /// <summary>
    /// Repository for accessing text files with given name of resource.
    /// </summary>
    internal class TextFileRepository: ITextFileRepository
    {
        /// <summary>
        /// It returns text file with its full content.
        /// </summary>
        /// <param name="resourceName">name of file. It can be src - simple name - or path with directory.</param>
        /// <returns>Text content of requested file.</returns>
        public string GetFullContent(string resourceName)
        {
            string content;
            // Encoding.Default applies unless the file starts with a byte order mark, which
            // StreamReader detects. A missing file throws, unlike HtmlTemplateRepository.
            using (var reader = new StreamReader(resourceName, System.Text.Encoding.Default))
            {
                content = reader.ReadToEnd();
            }
            return content;
        }
    }
}
