namespace TelneLor.Server.RoleOTIProxy.WebServer.Server.ContentGenerators
{
    /// <summary>
    /// Text counterpart of IBinaryFileRepository. Callers choose the output encoding of the
    /// returned string.
    /// </summary>
    public interface ITextFileRepository 
    {
        /// <summary>
        /// It returns text file with its full content.
        /// </summary>
        /// <param name="resourceName">name of file. It can be src - simple name - or path with directory.</param>
        /// <returns>Text content of requested file.</returns>
        string GetFullContent(string resourceName);
    }
}
