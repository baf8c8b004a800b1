/*
 * Exception with no custom message, thrown when no valid license exists; the protected constructor
 * lets serialization rebuild it.
 */
using System;
using System.Runtime.Serialization;

namespace TelneLor.Server.Common.Licensing
{
    [Serializable]
    public class LicenseNotFoundException : Exception
    {
        public LicenseNotFoundException()
        {
            
        }

        protected LicenseNotFoundException(SerializationInfo info, StreamingContext context) 
            : base(info, context)
        {
        }
    }
}
