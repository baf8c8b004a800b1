/*
 * Reports a failed credential call with its Win32 error code, written into the message and kept in
 * ErrorCode, which also survives serialization.
 */
using System;
using System.Runtime.Serialization;

namespace TelneLor.Server.Common.Credentials
{
    /// <summary>
    /// A Credential Management API call failed; ErrorCode holds the Win32 error it reported (see
    /// SysCodes).
    /// </summary>
    [Serializable]
    public class CredentialsAPIException : Exception
    {
        /// <summary>
        /// A message "Reading failed." with code 5 becomes "Reading failed. (error 5)".
        /// </summary>
        public CredentialsAPIException(string message, int errorCode)
            : base(string.Format("{0} (error {1})", message, errorCode))
        {
            ErrorCode = errorCode;
        }

        protected CredentialsAPIException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Reads the key GetObjectData writes; a missing key throws.
            ErrorCode = info.GetInt32("ErrorCode");
        }

        public int ErrorCode { get; private set; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("ErrorCode", ErrorCode);
        }
    }
}
