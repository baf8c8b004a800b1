/*
 * Exception whose message ProvideFault sends to the client as the fault reason.
 */
using System;

namespace TelneLor.Server.Common
{
	[Serializable]
	public class HandledException : Exception
	{
        public HandledException(string message)
			: base(message)
		{}
	}
}
