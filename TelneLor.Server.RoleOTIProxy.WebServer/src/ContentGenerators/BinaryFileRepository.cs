using System.IO;

namespace TelneLor.Server.RoleOTIProxy.WebServer.Server.ContentGenerators
{
    /// <summary>
    /// Repository for accessing binary files with given name of resource.
    /// </summary>
    internal class BinaryFileRepository: IBinaryFileRepository
    {
        /// <summary>
        /// It returns binary file with its full content.
        /// </summary>
        /// <param name="resourceName">name of file. It can be src - simple name - or path with directory.</param>
        /// <returns>Binary content/bytes of requested file.</returns>
        public byte[] GetFullContent(string resourceName)
        {
            byte[] buffer;
            // FileInfo.Length throws FileNotFoundException for a missing file. ReadBytes returns
            // fewer bytes if the file ends before the recorded length.
            var fi = new FileInfo(resourceName);
            var numBytes = fi.Length;
            using (var reader = new BinaryReader(new FileStream(resourceName, FileMode.Open, FileAccess.Read)))
            {
                buffer = reader.ReadBytes((int)numBytes);
            }
            return buffer;
        }
    }
}
