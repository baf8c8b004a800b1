/*
 * Declares part of the Windows Firewall COM type library so managed code can toggle a firewall
 * profile, reach its globally open ports and authorized applications, and pass protocol, IP
 * version and scope codes. TypeIdentifier matches each type to the library's definition by GUID or
 * scoped name rather than by assembly.
 */
namespace NetFwTypeLib
{
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("174A0DDA-E9F9-449D-993B-21AB667CA456")]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIDispatch)]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public interface INetFwProfile
    {

        bool FirewallEnabled
        {
            // Calls go through IDispatch by dispatch id, so these ids, not member order, must
            // match the type library; getter and setter share id 2, as an IDispatch property does.
            [System.Runtime.InteropServices.DispIdAttribute(2)]
            get;

            [System.Runtime.InteropServices.DispIdAttribute(2)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }

        INetFwOpenPorts GloballyOpenPorts
        {
            [System.Runtime.InteropServices.DispIdAttribute(8)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }

        INetFwAuthorizedApplications AuthorizedApplications
        {
            [System.Runtime.InteropServices.DispIdAttribute(10)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
    }

    [System.Runtime.InteropServices.TypeIdentifierAttribute("58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_IP_PROTOCOL_")]
    public enum NET_FW_IP_PROTOCOL_
    {

        /// <summary>
        /// These are the IP protocol numbers carried in IP headers: 6 for TCP, 17 for UDP.
        /// </summary>
        NET_FW_IP_PROTOCOL_TCP = 6,

        NET_FW_IP_PROTOCOL_UDP = 17,
    }

    [System.Runtime.InteropServices.TypeIdentifierAttribute("58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_IP_VERSION_")]
    public enum NET_FW_IP_VERSION_
    {

        NET_FW_IP_VERSION_V4 = 0,

        NET_FW_IP_VERSION_V6 = 1,

        NET_FW_IP_VERSION_ANY = 2,

        /// <summary>
        /// MAX sits one past ANY as a bound rather than a selectable version, like
        /// NET_FW_SCOPE_MAX.
        /// </summary>
        NET_FW_IP_VERSION_MAX = 3,
    }

    [System.Runtime.InteropServices.TypeIdentifierAttribute("58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_SCOPE_")]
    public enum NET_FW_SCOPE_
    {

        NET_FW_SCOPE_ALL = 0,

        NET_FW_SCOPE_LOCAL_SUBNET = 1,

        NET_FW_SCOPE_CUSTOM = 2,

        NET_FW_SCOPE_MAX = 3,
    }
}
