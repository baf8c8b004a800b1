/*
 * Uses the Chilkat Zip component to pack a string into an in-memory zip with one UTF-8 entry, and
 * to read the first entry back as a string or as raw bytes. Every call builds a new Zip through
 * CreateZip, so calls share no archive state. Any failure is logged with its stack trace and
 * rethrown as a HandledException that carries a resource message, one for encoding and one for
 * decoding.
 */
using System;
using TelneLor.Server.Interfaces;
using TelneLor.Server.Strings;
using Chilkat;

namespace TelneLor.Server.Common
{
    public class ZipHelper
    {
        static readonly ISWLogger log = new SWLogger();
        /// <summary>
        /// The same encoding name is passed to Chilkat for writing and for reading entry text, so
        /// Encode and Decode round-trip.
        /// </summary>
        static readonly string encodigString = "utf-8";

        static Chilkat.Zip CreateZip()
        {
            Zip zip = new Chilkat.Zip();
            // Each new Zip instance is unlocked before any archive operation.
            zip.UnlockComponent("CHILKAT_ZIP_UNLOCK_CODE_PLACEHOLDER");

            return zip;
        }

        public static Byte[] Encode(String source)
        {
            try
            {
                // Null or empty input returns null, not an archive, so Decode(Encode("")) gives
                // null rather than an empty string.
                if (String.IsNullOrEmpty(source))
                {
                    return null;
                }

                Zip zip = CreateZip();

                // The archive and entry names are fixed; the decode methods ignore names and read
                // only the first entry.
                zip.NewZip("xml_zip");
                ZipEntry entry = zip.AppendString2("xml_data", source, encodigString);
                // A null entry signals failure; LastErrorText is thrown so the catch below logs
                // Chilkat's reason.
                if (entry == null)
                {
                    throw new Exception(zip.LastErrorText);
                }

                Byte[] result = zip.WriteToMemory();

                return result;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Exception occured during zip encoding. Error: {0}, StackTrace: {1}", ex.Message, ex.StackTrace);
                // Callers see only HandledException; the original exception is logged and not
                // passed on.
                throw new HandledException(Resources.DWLIBCODE_LK0_18);
            }
        }

        public static String Decode(Byte[] zippedBytes)
        {
            try
            {
                // Only null is special-cased; an empty array goes on to OpenFromMemory.
                if (zippedBytes == null)
                {
                    return null;
                }

                Zip zip = CreateZip();

                if (!zip.OpenFromMemory(zippedBytes))
                {
                    throw new Exception(zip.LastErrorText);
                }

                // Only the first entry is read, and any further entries are ignored.
                ZipEntry entry = zip.FirstEntry();
                if (entry == null)
                {
                    throw new Exception(zip.LastErrorText);
                }

                String result = entry.UnzipToString(0, encodigString);

                return result;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Exception occured during zip decoding. Error: {0}, StackTrace: {1}", ex.Message, ex.StackTrace);
                throw new HandledException(Resources.DWLIBCODE_LK0_19);
            }
        }

        public static Byte[] DecodeToByteArray(Byte[] zippedBytes)
        {
            try
            {
                if (zippedBytes == null)
                {
                    return null;
                }

                Zip zip = CreateZip();

                if (!zip.OpenFromMemory(zippedBytes))
                {
                    throw new Exception(zip.LastErrorText);
                }

                ZipEntry entry = zip.FirstEntry();
                if (entry == null)
                {
                    throw new Exception(zip.LastErrorText);
                }

                // Inflate returns the uncompressed bytes with no text decoding, so this works for
                // entries that are not text.
                Byte[] result = entry.Inflate();

                return result;
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Exception occured during zip decoding. Error: {0}, StackTrace: {1}", ex.Message, ex.StackTrace);
                // Reuses the decode message, so both decode paths report failure the same way to
                // callers.
                throw new HandledException(Resources.DWLIBCODE_LK0_19);
            }
        }
    }
}
