/*
 * Creates the executive object in the current application domain from the assembly name that
 * ExecutiveClient found and the fixed class name. Each method then forwards its call to that
 * object through IExecutive and hands the result back as is. ExecutiveClient.Initialize must have
 * found the assembly before a proxy is constructed.
 */
using System;
using System.ServiceModel;
using System.Security.Cryptography;
using TelneLor.Server;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Common;
using TelneLor.Server.Common.Licensing;
using TelneLor.Server.RoleMobileGateway.Common;

namespace TelneLor.Server.RoleMobileGateway.BusinessObjects
{
	internal class ExecutiveClientProxy
	{
		private readonly IExecutive _executive;

		public ExecutiveClientProxy()
		{
			// CreateInstance returns a handle, and Unwrap yields the object. The cast throws if
			// that object does not implement IExecutive.
			var oh = AppDomain.CurrentDomain.CreateInstance(
				ExecutiveClient.Instance.InterfaceAssemblyName, 
				ExecutiveClient.InterfaceClassName);
		
			_executive = (IExecutive)oh.Unwrap();
		}

        public System.Collections.Generic.ICollection<SessionInfo> GetSessionInfoList()
        {
            return _executive.GetSessionInfoList();
        }

		public SessionInfo GetSessionInfo(Guid sessionid)
		{
			return _executive.GetSessionInfo(sessionid);
		}

        public SessionInfo GetSessionInfoCloned(Guid sessionid)
        {
            return _executive.GetSessionInfoCloned(sessionid);
        }

		/// <summary>
		/// Termination goes through the executive's CloseSession, and its result is returned
		/// directly.
		/// </summary>
		public bool TerminateSession(Guid sessionid)
		{
			var result = _executive.CloseSession(sessionid);
			return result;
		}

		public LicenseInformation GetLicenseInformation(string productCode)
		{
			return _executive.GetLicenseInformation(productCode);
		}

		public LicenseStatus GetLicenseStatus()
		{
			var result = _executive.GetLicenseStatus();
			return result;
		}

		public SummaryInfo GetSummaryInfo()
		{
			return _executive.GetSummaryInfo();
		}

        public bool IsRoleEnabled()
        {
            return _executive.IsRoleEnabled();
        }

        public bool IsRoleRunning()
        {
            return _executive.IsRoleRunning();
        }
    }
}
