/*
 * Holds one server role's enabled and initialized flags together with its role name, as read from
 * one configuration row.
 */
namespace TelneLor.Server.Common.RoleConfiguration
{
    public class ComponentConfigurationData
    {
        public bool IsEnabled { get; set; }
        public bool IsInitialized { get; set; }
        public string TypeName { get; set; }

        public ComponentConfigurationData(bool isEnabled, bool isInitialized, string typeName)
        {
            IsEnabled = isEnabled;
            IsInitialized = isInitialized;
            TypeName = typeName;
        }
    }
}
