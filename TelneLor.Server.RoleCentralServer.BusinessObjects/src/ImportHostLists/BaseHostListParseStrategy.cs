/*
 * Turns raw host list bytes into a string by choosing an encoding and passing a stream over the
 * bytes to the subclass's ReadFromStream.
 */
using System.IO;
using System.Text;
using TelneLor.Server.Common;
using System.Xml.Serialization;
using TelneLor.Server.Common.HostListDto;

namespace TelneLor.Server.RoleCentralServer.BusinessObjects.ImportHostLists
{
    public abstract class BaseHostListParseStrategy
    {
        protected abstract string ReadFromStream(Stream stream, Encoding guessedEncoding);

        public string Execute(byte[] bytes)
        {
            int bytesToSkip;
            var guessedEncoding = EncodingDeterminer.DetermineEncoding(bytes, out bytesToSkip);
            // UTF-8 is the fallback when no encoding is determined.
            if (guessedEncoding == null) guessedEncoding = Encoding.UTF8;

            using (var mem = new MemoryStream(bytes))
            {
                return ReadFromStream(mem, guessedEncoding);
            }
        }
    }
}
