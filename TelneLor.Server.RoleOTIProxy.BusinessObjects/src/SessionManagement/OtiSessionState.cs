/*
 * Serializable byte enum naming the states an OTI session can be in.
 */
using System;
using Csla;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.DataAccess.Interfaces;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.SessionEngine;
using TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement.SessionGeneration;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common.ServiceProvider;
using System.Linq;
using ISWLogger = TelneLor.Server.Interfaces.ISWLogger;

namespace TelneLor.Server.RoleOTIProxy.BusinessObjects.SessionManagement
{
    [Serializable]
    public enum OtiSessionState : byte
    {
        SessionCreated = 1, //state value starts with 1 as 0 is derived from default value in client.
        /// <summary>
        /// Implicit values follow on: MrcConsoleConnected is 2 and LiveSession is 3.
        /// </summary>
        MrcConsoleConnected,
        LiveSession
    }
}
