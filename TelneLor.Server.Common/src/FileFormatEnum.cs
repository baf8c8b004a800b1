/*
 * Byte-backed, data-contract serializable file formats, with notSupported as the default zero
 * value.
 */
using System.Runtime.Serialization;

namespace TelneLor.Server.Common
{
    [DataContract]
    public enum FileFormatEnum : byte
    {
        [EnumMember]
        notSupported,

        [EnumMember]
        xml,

        [EnumMember]
        csv,

        [EnumMember]
        dwhl
    }
}
