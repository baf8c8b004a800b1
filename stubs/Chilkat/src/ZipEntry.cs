// Stand-in for Chilkat's ZipEntry class (ChilkatDotNet4): written from this product's callers; not the library's code.
using System;
using System.IO;
using System.Text;

namespace Chilkat
{
    /// <summary>
    /// One entry of a Zip; encrypted entries are read with the Zip's DecryptPassword.
    /// </summary>
    public class ZipEntry
    {
        private readonly Zip owner;
        private readonly Ionic.Zip.ZipEntry entry;

        internal ZipEntry(Zip owner, Ionic.Zip.ZipEntry entry)
        {
            this.owner = owner;
            this.entry = entry;
        }

        /// <summary>
        /// The entry's uncompressed bytes; empty when they cannot be read (see the Zip's
        /// LastErrorText).
        /// </summary>
        public byte[] Inflate()
        {
            try
            {
                using (var stream = new MemoryStream())
                {
                    if (entry.Source == Ionic.Zip.ZipEntrySource.ZipFile || entry.Source == Ionic.Zip.ZipEntrySource.ZipOutputStream)
                    {
                        entry.ExtractWithPassword(stream, owner.CurrentDecryptPassword);
                    }
                    else
                    {
                        entry.Extract(stream);
                    }
                    owner.Succeeded();
                    return stream.ToArray();
                }
            }
            catch (Exception ex)
            {
                owner.Failed(ex);
                return new byte[0];
            }
        }

        /// <summary>
        /// The entry's text in the named character set. lineEndingBehavior 0 leaves line endings
        /// as stored, 1 makes them LF, 2 makes them CRLF. Null when the entry cannot be read.
        /// </summary>
        public string UnzipToString(int lineEndingBehavior, string charset)
        {
            byte[] data = Inflate();
            if (owner.LastErrorText.Length > 0)
            {
                return null;
            }
            string text = Encoding.GetEncoding(charset).GetString(data);
            if (text.Length > 0 && text[0] == '\uFEFF')
            {
                text = text.Substring(1);
            }
            switch (lineEndingBehavior)
            {
                case 1:
                    return text.Replace("\r\n", "\n");
                case 2:
                    return text.Replace("\r\n", "\n").Replace("\n", "\r\n");
                default:
                    return text;
            }
        }
    }
}
