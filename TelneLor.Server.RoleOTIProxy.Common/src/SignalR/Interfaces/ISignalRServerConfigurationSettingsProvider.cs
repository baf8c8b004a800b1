/*
 * Contract exposing SignalR server endpoints: a main URI, an unattended URI, and a startup URL
 * string.
 */
using System;

namespace TelneLor.Server.RoleOTIProxy.Common.SignalR.Interfaces
{
    public interface ISignalRServerConfigurationSettingsProvider
    {
        Uri Uri { get; }
        Uri UnattendedUri { get; }

        string SignalRServerStartupUrl { get; }
    }
}
