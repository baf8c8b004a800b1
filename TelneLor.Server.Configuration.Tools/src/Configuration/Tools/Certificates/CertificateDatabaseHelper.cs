/*
 * Stores and reads the server certificate's thumbprint through Settings, using the caller's
 * connection and optional transaction. Adding writes the certificate's thumbprint, and removing
 * writes an empty string through the same setter. Both write methods log before writing, and they
 * report any exception as a false result with an error log, so callers check the return value
 * instead of catching.
 */
using System;
using System.Data;
using System.Security.Cryptography.X509Certificates;
using TelneLor.Server.Configuration.Tools.Configuration;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.Configuration.Tools.Certificates
{
    public static class CertificateDatabaseHelper
    {
        public static bool CheckCertificateExistance(IDbConnection connection, out string existingCertThumbprint, IDbTransaction transaction = null)
        {
            // The result and the out value both come straight from Settings; this method adds no
            // logging and no exception handling.
            return Settings.TryGetServerCertificateThumbprint(connection, out existingCertThumbprint, transaction);
        }

        public static bool RemoveCertificate(IDbConnection connection, ISWLogger logger, IDbTransaction transaction = null)
        {
            var result = false;

            try
            {
                logger.InfoFormat("CertificateDatabaseHelper: removing certificate.");

                // An empty string stands for "no certificate".
                result = Settings.SetServerCertificateThumbprint(connection, string.Empty, transaction);
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("CertificateDatabaseHelper: Exception caught during certificate removal. Exception message: {0}, Stack trace: {1}", ex.Message, ex.StackTrace);
            }

            return result;
        }

        public static bool AddCertificate(IDbConnection connection, X509Certificate2 cert, ISWLogger logger, IDbTransaction transaction = null)
        {
            var result = false;

            try
            {
                logger.InfoFormat("CertificateDatabaseHelper: Adding new certificate.");

                // A null cert throws here inside the try, so the catch logs it and the method
                // returns false.
                result = Settings.SetServerCertificateThumbprint(connection, cert.Thumbprint, transaction);
            }
            catch (Exception ex)
            {
                logger.ErrorFormat("CertificateDatabaseHelper: Exception caught during check adding certificate. Exception message: {0}, Stack trace: {1}", ex.Message, ex.StackTrace);
            }

            return result;
        }
    }
}
