/*
 * Groups the configuration of the three server roles; a property stays null when its role has no
 * row.
 */
namespace TelneLor.Server.Common.RoleConfiguration
{
    public class RoleConfigurationData
    {
        public ComponentConfigurationData CentralServerData { get; set; }
        public ComponentConfigurationData OtiProxyData { get; set; }
        public ComponentConfigurationData MobileGatewayData { get; set; }
    }
}
