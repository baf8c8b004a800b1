/*
 * Finds the first assembly loaded in the current application domain whose full name contains the
 * executive assembly name, and records that full name in one shared instance. Initialize must run
 * before InterfaceAssemblyName is read. Until then, or if no loaded assembly matches, the name
 * stays empty.
 */
using System;
using System.ServiceModel;
using TelneLor.Server.Common;
using TelneLor.Server.Common.Licensing;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleMobileGateway.Common;

namespace TelneLor.Server.RoleMobileGateway.BusinessObjects
{
	public sealed class ExecutiveClient
	{
        private static readonly ISWLogger _log = new SWLogger();

        private string _assemblyFullName = string.Empty;
        public const string InterfaceClassName = "TelneLor.Server.RoleMobileGateway.Executive.Executive";

		private static readonly ExecutiveClient _instance = new ExecutiveClient();
		private ExecutiveClient()
		{}

        public void Initialize()
        {
            var currentDomain = AppDomain.CurrentDomain;
            var asses = currentDomain.GetAssemblies();

            foreach (var a in asses)
            {
                // Lowercasing makes the match case-insensitive. The break keeps the first match in
                // the order GetAssemblies returns them.
                var name = a.FullName.ToLowerInvariant();

                if (!name.Contains("telnelor.server.rolemobilegateway.executive"))
                {
                    continue;
                }

                _assemblyFullName = a.FullName;

                _log.Debug("ExecutiveClientObject::Initialize() full assembly name: " + _assemblyFullName);

                break;
            }
        }

		public static ExecutiveClient Instance
		{
			get { return _instance; }
		}

        public string InterfaceAssemblyName
        {
            get { return _assemblyFullName; }
        }
	}
}
