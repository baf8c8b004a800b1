namespace TelneLor.Server.RoleCentralServer.BusinessObjects.ImportHostLists.Implementation.Json
{
    /// <summary>
    /// Represents node type for host list.
    /// </summary>
    internal enum HostListNodeType
    {
        /// <summary>
        /// Default value, used while the node kind is not yet known.
        /// </summary>
        Undefined,
        Folder,
        Host
    }
}
