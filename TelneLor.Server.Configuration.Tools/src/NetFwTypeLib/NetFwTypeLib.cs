using System;
using System.Diagnostics.CodeAnalysis;
using System.Security;
using System.Collections;
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
    #region Interface INetFwAuthorizedApplication

    /// <summary>
    /// Represents an application that is authorized to receive unsolicited incoming traffic. 
    /// </summary>
    [ComImport]
    [SuppressUnmanagedCodeSecurity]
    [TypeIdentifier("B5E64FFA-C2C5-444E-A301-FB5E00018050", "NetFwTypeLib.INetFwAuthorizedApplication")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("B5E64FFA-C2C5-444E-A301-FB5E00018050")]
    public interface INetFwAuthorizedApplication
    {
        /// <summary>
        ///  Retrieves or sets the friendly name of an authorized application.
        /// </summary>
        string Name
        {
            // These interfaces are IDispatch-only, so every call is late-bound by DispId. Each
            // DispId must equal the type library value; member order in the declaration does not
            // matter.
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            // The setter shares its getter's DispId, as IDispatch property get/put pairs do.
            [DispId(1)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Retrieves or sets the process image file name of an authorized application.
        /// </summary>
        string ProcessImageFileName
        {
            [DispId(2)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(2)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Retrieves or sets the IP version of an authorized application.
        /// </summary>
        NET_FW_IP_VERSION_ IpVersion
        {
            [DispId(3)]
            get;
            [DispId(3)]
            [param: In]
            set;
        }

        /// <summary>
        /// Retrieves or sets the scope of an authorized application.
        /// </summary>
        NET_FW_SCOPE_ Scope
        {
            [DispId(4)]
            get;
            [DispId(4)]
            [param: In]
            set;
        }

        /// <summary>
        /// Retrieves or sets a value indicating whether an authorized application is enabled.
        /// </summary>
        bool Enabled
        {
            // DispIds need not be contiguous. Only members declared here can be called through
            // this interface.
            [DispId(6)]
            get;
            [DispId(6)]
            [param: In]
            set;
        }
    }
    #endregion

    #region Interface INetFwAuthorizedApplications

    /// <summary>
    /// Represents a collection of applications that are authorized to receive
    /// unsolicited incoming traffic.
    /// </summary>
    [ComImport]
    [SuppressUnmanagedCodeSecurity]
    [TypeIdentifier("644EFD52-CCF9-486C-97A2-39F352570B30", "NetFwTypeLib.INetFwAuthorizedApplications")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("644EFD52-CCF9-486C-97A2-39F352570B30")]
    public interface INetFwAuthorizedApplications : IEnumerable
    {
        /// <summary>
        /// Adds an application to the collection.
        /// </summary>
        [DispId(2)]
        void Add([In][MarshalAs(UnmanagedType.Interface)] NetFwTypeLib.INetFwAuthorizedApplication app);

        /// <summary>
        /// Removes an application from the collection.
        /// </summary>
        [DispId(3)]
        void Remove([In][MarshalAs(UnmanagedType.BStr)] string imageFileName);

        /// <summary>
        /// Gets a new enumerator object to enumerate the objects of the collection.
        /// </summary>
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }
    #endregion

    #region Interface INetFwMgr
    /// <summary>
    /// Provides access to Windows Firewall settings.
    /// </summary>
    [ComImport]
    [SuppressUnmanagedCodeSecurity]
    [TypeIdentifier("F7898AF5-CAC4-4632-A2EC-DA06E5111AF2", "NetFwTypeLib.INetFwMgr")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("F7898AF5-CAC4-4632-A2EC-DA06E5111AF2")]
    public interface INetFwMgr
    {
        /// <summary>
        /// Retrieves the local firewall policy.
        /// </summary>
        INetFwPolicy LocalPolicy
        {
            // ComImport with TypeIdentifier makes these embedded, type-equivalent interfaces. The
            // Guid must equal the COM interface id.
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
    #endregion

    #region Interface INetFwOpenPort
    /// <summary>
    /// Same IDispatch binding as above; the DispIds here follow this interface's own numbering.
    /// </summary>
    [ComImport]
    [Guid("E0483BA0-47FF-4D9C-A6D6-7741D0B195F7")]
    [TypeIdentifier("E0483BA0-47FF-4D9C-A6D6-7741D0B195F7", "NetFwTypeLib.INetFwOpenPort")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [SuppressUnmanagedCodeSecurity]
    public interface INetFwOpenPort
    {
        string Name
        {
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [DispId(1)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        NET_FW_IP_VERSION_ IpVersion
        {
            [DispId(2)]
            get;
            [DispId(2)]
            [param: In]
            set;
        }

        NET_FW_IP_PROTOCOL_ Protocol
        {
            [DispId(3)]
            get;
            [DispId(3)]
            [param: In]
            set;
        }


        /// <summary>
        /// The port number is passed as an int through DispId 4.
        /// </summary>
        int Port
        {
            [DispId(4)]
            get;
            [DispId(4)]
            [param: In]
            set;
        }

        NET_FW_SCOPE_ Scope
        {
            [DispId(5)]
            get;
            [DispId(5)]
            [param: In]
            set;
        }
    }

    #endregion

    #region Interface INetFwOpenPorts
    [ComImport]
    [TypeIdentifier("C0E9D7FA-E07E-430A-B19A-090CE82D92E2", "NetFwTypeLib.INetFwOpenPorts")]
    [SuppressUnmanagedCodeSecurity]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("C0E9D7FA-E07E-430A-B19A-090CE82D92E2")]
    public interface INetFwOpenPorts : System.Collections.IEnumerable
    {
        /// <summary>
        /// Add and Remove use DispIds 2 and 3, matching INetFwAuthorizedApplications.
        /// </summary>
        [DispId(2)]
        void Add([In][MarshalAs(UnmanagedType.Interface)] NetFwTypeLib.INetFwOpenPort Port);

        /// <summary>
        /// An entry is identified by the port number and protocol pair.
        /// </summary>
        [DispId(3)]
        void Remove([In] int portNumber, [In] NET_FW_IP_PROTOCOL_ ipProtocol);
    }
    #endregion

    #region Interface INetFwPolicy
    /// <summary>
    /// Represents the local firewall policy.
    /// </summary>
    [ComImport]
    [SuppressUnmanagedCodeSecurity]
    [TypeIdentifier("D46D2478-9AC9-4008-9DC7-5563CE5536CC", "NetFwTypeLib.INetFwPolicy")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("D46D2478-9AC9-4008-9DC7-5563CE5536CC")]
    public interface INetFwPolicy
    {
        /// <summary>
        /// Retrieves profile information for the current Windows Firewall profile.
        /// </summary>
        INetFwProfile CurrentProfile
        {
            // Returns the active profile only. Changes made through it do not touch other
            // profiles.
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }
    #endregion
}
