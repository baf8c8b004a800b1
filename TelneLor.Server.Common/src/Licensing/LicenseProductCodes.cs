/*
 * String codes for the licensed products, and All, a list holding the three codes in declaration
 * order.
 */
using System.Collections.Generic;

namespace TelneLor.Server.Common.Licensing
{
    public static class LicenseProductCodes
    {
        public const string MobileGateway = "DMG";
        public const string RemoteSupport = "DRSC";
        public const string MiniRemoteConsole = "DMRCC";

        public static List<string> All = new List<string>
        {
            MobileGateway, 
            RemoteSupport, 
            MiniRemoteConsole
        };
    }
}
