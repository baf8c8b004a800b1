using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using Csla;
using TelneLor.Server.BusinessObjects;
using TelneLor.Server.Common;
using TelneLor.Server.Interfaces;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects
{
    /// <summary>
    /// Represents a file data from the server which can be send accross the network to the client
    /// </summary>
    [Serializable]
    public sealed class FileTransfer : BusinessBase<FileTransfer>
    {
        /// <summary>
        /// Represents a response to the DownloadCommand.
        /// </summary>
        [Serializable]
        public class DownloadResponse
        {
            /// <summary>
            /// Holds the gzip-compressed content; MD5Checksum is computed over the uncompressed
            /// bytes, so the two are only comparable after decompression.
            /// </summary>
            private byte[] compressedFileData;
            
            /// <summary>
            /// Checksum of the file. Used for verification of file integrity 
            /// </summary>
            public byte[] MD5Checksum { get; set; }
            
            /// <summary>
            /// State of the request (server return code)
            /// </summary>
            public ResponseState State { get; set; }

            /// <summary>
            /// Determines whether response is OK
            /// </summary>
            public bool IsStateOK
            {
                get { return State == ResponseState.OK; }
            }

            /// <summary>
            /// Gets the current MD5 checksum code
            /// </summary>
            public string MD5ChecksumString
            {
                // BitConverter.ToString throws on a null array, so this throws until SetData has
                // filled MD5Checksum.
                get { return ToMD5HashString(MD5Checksum); }
            }

            /// <summary>
            /// Gets the downloaded file data and verifies its integrity
            /// </summary>
            /// <returns>Downloaded file data</returns>
            /// <exception cref="System.InvalidOperationException">Throws when data integrity is compromised</exception>
            public byte[] GetData()
            {
                // Stays null unless SetData was called, which happens only when the server's state
                // is OK.
                if (compressedFileData == null)
                {
                    throw new InvalidOperationException("Response doesn't contain any data.");
                }

                // Must decompress first because SetData hashed the original bytes before
                // compressing them.
                byte[] uncompressedData = Decompress(compressedFileData);
                byte[] checksum;
                using (MD5 md5 = MD5.Create())
                {
                    checksum = md5.ComputeHash(uncompressedData);
                }

                if (!MD5Checksum.SequenceEqual(checksum))
                {
                    throw new InvalidOperationException(string.Format(
                        "Data appears to be corrupted. Current checksum: '{0}', Expected checksum: '{1}'.",
                        ToMD5HashString(checksum),
                        ToMD5HashString(MD5Checksum)));
                }

                return uncompressedData;
            }

            /// <summary>
            /// Sets the data and computes the checksum.
            /// </summary>
            /// <param name="data">File content</param>
            public void SetData(byte[] data)
            {
                if (data == null)
                {
                    throw new ArgumentNullException("data");
                }

                // Hash the original content, not the compressed form, so the check in GetData
                // covers decompression as well as transport.
                using (MD5 md5 = MD5.Create())
                {
                    this.MD5Checksum = md5.ComputeHash(data);
                }

                compressedFileData = Compress(data);
            }

            /// <summary>
            /// For example, bytes 0x0A 0xFF give "0A-FF" from BitConverter, which becomes "0aff".
            /// </summary>
            private static string ToMD5HashString(byte[] hash)
            {
                return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower(CultureInfo.InvariantCulture);
            }

            private static byte[] Compress(byte[] data)
            {
                using (MemoryStream outputStream = new MemoryStream())
                {
                    // leaveOpen is true so outputStream stays usable after the gzip stream is
                    // closed.
                    using (GZipStream stream = new GZipStream(outputStream, CompressionMode.Compress, true))
                    {
                        stream.Write(data, 0, data.Length);
                        // Closing writes the gzip trailer; reading outputStream before this would
                        // return a truncated archive.
                        stream.Close();
                        return outputStream.ToArray();
                    }
                }
            }

            private static byte[] Decompress(byte[] data)
            {
                using (MemoryStream outputStream = new MemoryStream())
                {
                    using (MemoryStream inputStream = new MemoryStream(data))
                    using (GZipStream stream = new GZipStream(inputStream, CompressionMode.Decompress))
                    {
                        stream.CopyTo(outputStream);
                        return outputStream.ToArray();
                    }
                }
            }
        }

        /// <summary>
        /// Downloads the file specified by path from the server.
        /// </summary>
        /// <param name="filePath">Full path to the file to download</param>
        /// <returns>Response to the download command</returns>
        public static DownloadResponse Download(string filePath)
        {
            if (filePath == null)
            {
                throw new ArgumentNullException("filePath");
            }

            // Null is rejected here, before the data portal round trip.
            return DownloadCommand.Download(filePath);
        }

        [Serializable]
        private sealed class DownloadCommand : SecuredCommandBase<DownloadCommand>
        {
            private DownloadResponse response;
            private string filePath;

            private DownloadCommand(string filePath)
            {
                this.filePath = filePath;
            }

            public static DownloadResponse Download(string filePath)
            {
                // The data portal returns the executed command, which may be a different instance
                // from the one passed in, so the response is read from the returned object.
                DownloadCommand command = DataPortal.Execute<DownloadCommand>(new DownloadCommand(filePath));
                return command.response;
            }

            /// <summary>
            /// Executes the command
            /// </summary>
            protected override void DataPortal_Execute()
            {
                // Created before the try so every exit path returns a non-null response carrying a
                // state.
                response = new DownloadResponse();
                log.DebugFormat("Executing FileTransfer.Download command for file '{0}'", filePath);
                try
                {
                    if (!File.Exists(filePath))
                    {
                        log.WarnFormat("Can't download file '{0}'. File does not exist.", filePath);
                        response.State = ResponseState.FileNotFound;
                        return;
                    }

                    // For example, "app.log" gives ".log", then ".LOG", then "LOG"; a path with no
                    // extension gives an empty string, which never matches. Invariant casing keeps
                    // the result independent of the server culture.
                    string extension = Path.GetExtension(filePath).ToUpper(CultureInfo.InvariantCulture).Replace(".", string.Empty);
                    // Matching is exact and case-sensitive, so entries in allowedExtensions must
                    // be uppercase without a dot.
                    if (!allowedExtensions.Contains(extension))
                    {
                        log.WarnFormat("Can't download file '{0}'. File extension '{1}' is not allowed for transfer.", filePath, extension);
                        response.State = ResponseState.FileExtensionNotAllowed;
                        return;
                    }

                    // The whole file is read into memory and compressed in one piece.
                    response.SetData(File.ReadAllBytes(filePath));

                    response.State = ResponseState.OK;
                }
                catch (Exception ex)
                {
                    // Any failure, such as denied access, is reported only as InternalError; the
                    // exception stays in the server log.
                    log.Error("Exception occured during downloading file. ", ex);
                    response.State = ResponseState.InternalError;
                }
            }
        }

        /// <summary>
        /// Represent server response to a Download command
        /// </summary>
        [Serializable]
        public enum ResponseState
        {
            /// <summary>
            /// Operation succeeded
            /// </summary>
            OK,
            
            /// <summary>
            /// Operation failed because file was not found on the server.
            /// </summary>
            FileNotFound,

            /// <summary>
            /// Operation failed because file type is not allowed for transfer
            /// </summary>
            FileExtensionNotAllowed,

            /// <summary>
            /// Operation failed due to internal server error
            /// </summary>
            InternalError
        }

        /// <summary>
        /// Allowed extensions for transfer
        /// </summary>
        private static readonly List<string> allowedExtensions = new List<string> { "XML", "LOG", "TXT" };

        [NonSerialized]
        private static readonly ISWLogger log = new SWLogger();
    }
}
