/*
 * Remote-connection protocols for a host, written to XML as their numeric strings through XmlEnum
 * rather than as their names.
 */
using System;
using System.Xml.Serialization;

namespace TelneLor.Server.Common.HostListDto
{
    [Serializable]
    public enum HostProtocolType
    {
        [XmlEnum("0")]
        MRC = 0,
        [XmlEnum("1")]
        RDP = 1,
        [XmlEnum("2")]
        VNC = 2,
        [XmlEnum("3")]
        KVM = 3
    }
}
