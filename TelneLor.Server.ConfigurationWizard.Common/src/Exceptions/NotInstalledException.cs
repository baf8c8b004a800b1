using System;
using System.Security.Permissions;
using System.Runtime.Serialization;

namespace TelneLor.Server.ConfigurationWizard.Common.Exceptions
{
	/// <summary>
	/// This class defines the exception thrown when server is not installed.
	/// </summary>
	[Serializable]
	public class NotInstalledException : Exception
    {
       /// <summary>
       /// Initialize a new instance of NotInstalledException class.
       /// </summary>
        public NotInstalledException() :
			base()
        {
        }

		/// <summary>
		/// Initialize a new instance of NotInstalledException class.
		/// </summary>
		/// <param name="message">Message</param>
		public NotInstalledException(string message) :
			base(message)
		{
		}

		/// <summary>
		/// Initialize a new instance of NotInstalledException class.
		/// </summary>
		/// <param name="info">Serialization info</param>
		/// <param name="context">Streaming context</param>
        protected NotInstalledException(SerializationInfo info, StreamingContext context) :
			base(info, context) 
		{
		}
    }
}
