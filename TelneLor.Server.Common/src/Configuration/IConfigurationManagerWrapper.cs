/*
 * Contract that exposes the application settings as a NameValueCollection behind an interface.
 */
using System.Collections.Specialized;

namespace TelneLor.Server.Common.Configuration
{
    public interface IConfigurationManagerWrapper
    {
        NameValueCollection AppSettings { get; }
    }
}
