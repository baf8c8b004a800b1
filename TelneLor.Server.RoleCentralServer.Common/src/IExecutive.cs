/*
 * Contract for signalling or stopping synchronization, checking whether the role is enabled or
 * running, and reading license information or status for a product code.
 */
using System;
using TelneLor.Server.Common.Licensing;

namespace TelneLor.Server.RoleCentralServer.Common
{
    public interface IExecutive
	{
		void SetSyncSchedulerEvent();
		void StopSynchronization(Guid sourceId);
		bool IsRoleEnabled();
        bool IsRoleRunning();

        LicenseInformation GetLicenseInformation(string productCode);
        LicenseStatus GetLicenseStatus(string productCode);
       
	}
}
