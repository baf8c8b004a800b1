/*
 * Exception thrown when enabled users outnumber the licensed seats; the protected constructor
 * supports deserialization of this serializable type.
 */
using System;
using System.Runtime.Serialization;

namespace TelneLor.Server.Common.Licensing
{
    [Serializable]
    public class UsersCountExceededLicenseException : Exception
    {
        public UsersCountExceededLicenseException()
        {
        }

        protected UsersCountExceededLicenseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
