namespace TelneLor.Server.RoleCentralServer.BusinessObjects.ImportHostLists
{
    /// <summary>
    /// Common interface for all Host lists import strategies.
    /// </summary>
    public interface IImportStrategy
    {
        /// <summary>
        /// Main method to run import strategy.
        /// </summary>
        /// <param name="path">Path where the file lives.</param>
        string Execute(string path);
        /// <summary>
        /// Same import, run on the file contents already held in memory instead of a path.
        /// </summary>
        string Execute(byte[] bytes);
    }
}
