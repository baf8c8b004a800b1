/*
 * Looks up a host list folder, converts it to a DTO and returns it serialized as XML. An id of
 * Guid.Empty selects the global root, and any other id selects the folder with that id. Returns
 * null when nothing is found.
 */
using System;
using TelneLor.Server.Common;
using TelneLor.Server.Common.HostListDto;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.RoleMobileGateway.BusinessObjects
{
    public class HostList
    {
        static readonly private ISWLogger log = new SWLogger();

        public static string GetHostList(Guid hostListId)
        {
            // The using block disposes the CentralServerForwared object on every return path,
            // including the early null return.
            using (var client = new CentralServerForwared())
            {
                RoleCentralServer.BusinessObjects.HostList hostListFound = null;

                if (hostListId.Equals(Guid.Empty))
                {
                    hostListFound = RoleCentralServer.BusinessObjects.HostList.GetGlobalRoot();
                }
                else
                {
                    hostListFound = RoleCentralServer.BusinessObjects.HostList.GetFolder(hostListId);
                }

                if (hostListFound == null)
                {
                    return null;
                }

                var rootDto = RoleCentralServer.BusinessObjects.HostList.ConvertToDto(hostListFound);
                return XmlHelper<HostListDto>.Serialize(rootDto);                
            }
        }
    }
}
