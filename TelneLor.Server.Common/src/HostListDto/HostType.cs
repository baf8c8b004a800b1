/*
 * Host kinds, written to XML as the digits 0 and 1 instead of as names.
 */
using System;
using System.Xml.Serialization;

namespace TelneLor.Server.Common.HostListDto
{
    [Serializable]
    public enum HostType
    {
        [XmlEnum("0")]
        Host = 0,
        [XmlEnum("1")]
        UnattendedHost = 1
    }
}
