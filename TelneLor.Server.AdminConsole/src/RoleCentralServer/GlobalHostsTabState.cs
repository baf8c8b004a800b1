/*
 * Names the selection state of the global hosts tab, from nothing to several items.
 */
namespace TelneLor.Server.AdminConsole.RoleCentralServer
{
   public enum GlobalHostsTabState
   {
      Unselected        = 0,
      RootNodeSelected  = 1,
      FolderSelected    = 2,
      HostSelected      = 3,
      MultipleSelected  = 4,
   }
}
