/*
 * Exception thrown when enabled users exactly equal the licensed seats, unless the caller chooses
 * to ignore that; includes a deserialization constructor.
 */
using System;
using System.Runtime.Serialization;

namespace TelneLor.Server.Common.Licensing
{
    [Serializable]
    public class UsersCountFullLicenseException : Exception
    {
        public UsersCountFullLicenseException()
        {
        }

        protected UsersCountFullLicenseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
