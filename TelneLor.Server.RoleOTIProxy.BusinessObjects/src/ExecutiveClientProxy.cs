/*
 * Finds an already loaded executive assembly and creates its executive object through the current
 * AppDomain, so role status can be queried through IExecutive. ExecutiveClient is a single shared
 * instance: Initialize scans the loaded assemblies once and stores the matching full name.
 * ExecutiveClientProxy then builds the fixed class from that assembly and forwards both status
 * calls to it. Initialize must find the assembly before any proxy is constructed.
 */
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleOTIProxy.Common;
using System;
using System.Reflection;
using System.Runtime.Remoting;

namespace TelneLor.Server.RoleOTIProxy.BusinessObjects
{
    public sealed class ExecutiveClient
    {
        public const string InterfaceClassName = "TelneLor.Server.RoleOTIProxy.Executive.Executive";

        private string _assemblyFullName = string.Empty;

        private static readonly ISWLogger _log = new SWLogger();

        private static readonly ExecutiveClient _instance = new ExecutiveClient();

        private ExecutiveClient()
        {
            //nothing
        }

        public void Initialize()
        {
            AppDomain domain = AppDomain.CurrentDomain;
            foreach (Assembly assembly in domain.GetAssemblies())
            {
                // Lowercasing makes the substring match case-insensitive, and the break keeps only
                // the first matching assembly.
                string locaseName = assembly.FullName.ToLowerInvariant();
                if (locaseName.Contains("telnelor.server.roleotiproxy.executive"))
                {
                    _assemblyFullName = assembly.FullName;
                    _log.Debug("ExecutiveClientObject::Initialize() full assembly name: " + _assemblyFullName);
                    break;
                }
            }
        }

        public static ExecutiveClient Instance { get { return _instance; } }
        /// <summary>
        /// Holds its initial empty value until Initialize finds a match.
        /// </summary>
        public string InterfaceAssemblyName { get { return _assemblyFullName; } }
    }

    internal class ExecutiveClientProxy
    {
        private readonly IExecutive _executive;
        public ExecutiveClientProxy()
        {
            // Reads the name stored by Initialize, so the order of these calls matters.
            ObjectHandle handle = AppDomain.CurrentDomain.CreateInstance(ExecutiveClient.Instance.InterfaceAssemblyName, ExecutiveClient.InterfaceClassName);
            // The cast throws InvalidCastException if the created type does not implement
            // IExecutive.
            _executive = (IExecutive)handle.Unwrap();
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
