namespace TelneLor.Server.RoleOTIProxy.WebServer.Server.ContentGenerators
{
    /// <summary>
    /// Repository for accessing binary files with given name of resource.
    /// </summary>
    public interface IBinaryFileRepository
    {
        /// <summary>
        /// It returns binary file with its full content.
        /// </summary>
        /// <param name="resourceName">name of file. It can be src - simple name - or path with directory.</param>
        /// <returns>Binary content/bytes of requested file.</returns>
        byte[] GetFullContent(string resourceName);
    }
}
